/*
 * Serializable entry pairing an input element name with its small and big sprites and optional
 * label text.
 */
using System;
using UnityEngine;

[Serializable]
public class ButtonImageMapping
{
	public string ElementIdentifierName;

	public Sprite Sprite;

	public Sprite BigSprite;

	public bool EnableText;

	public string TextToShow;
}
