/*
 * Serializable group of button image mappings for every controller whose name matches the type
 * pattern.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ControlButtonsImages
{
	public string type;

	public List<ButtonImageMapping> buttons;
}
