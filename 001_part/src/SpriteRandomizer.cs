/*
 * Picks a random sprite from _possibleSprites each time the object is enabled. If the list is
 * empty, Awake adds the renderer's current sprite, so that sprite stays.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof(SpriteRenderer))]
public class SpriteRandomizer : MonoBehaviour
{
	[SerializeField]
	protected List<Sprite>	_possibleSprites = new List<Sprite>();
	
	private SpriteRenderer	_render;
	
	public void Awake()
	{
		_render = GetComponent<SpriteRenderer>();
		if(_possibleSprites.Count == 0 && _render.sprite != null)
		{
			_possibleSprites.Add(_render.sprite);
		}
	}

	public void OnEnable()
	{
		if(_possibleSprites.Count > 0)
		{
			// The int overload of Random.Range excludes its maximum, so three sprites give index
			// 0, 1 or 2.
			_render.sprite = _possibleSprites[Random.Range(0, _possibleSprites.Count)];
		}
	}

}
