/*
 * Switches rendering of the Canvas on the same GameObject. Awake caches that Canvas, so the
 * setters need Awake to have run first.
 */
using UnityEngine;

public class GameCanvas : MonoBehaviour
{
	protected Canvas _canvas;

	protected virtual void Awake()
	{
		_canvas = GetComponent<Canvas>();
	}

	public void SetCanvasRender(bool renderEnable)
	{
		_canvas.enabled = renderEnable;
		
		Debug.Log("CanvasEnable: " + _canvas.enabled);
	}

	public void InvertCanvasRender()
	{
		SetCanvasRender(!_canvas.enabled);
	}
}
