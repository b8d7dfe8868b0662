/*
 * Looks up button artwork for a controller name and an input element key. Each
 * ControlButtonsImages type is used as a regular expression against the controller name. Inside
 * entries that match, the first mapping whose ElementIdentifierName equals the key wins, and
 * entries are searched in list order. ControlScreenManager uses it to choose sprites and labels
 * for rebinding rows, with a keyboard background as fallback.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class ControlImageSelector : CustomScriptableObject
{
	[SerializeField]
	private string _defaultKeyboardKeyBackground = "DefaultKeyboardKeyBackground";

	[SerializeField]
	private string _keyboardControlName = "(Keyboard)";

	public List<ControlButtonsImages> controlButtons;

	public ButtonImageMapping GetControlButtonsImageMapping(string control, string key)
	{
		foreach (ControlButtonsImages controlButton in controlButtons)
		{
			// Regex.IsMatch finds the pattern anywhere in control, so a type of "Xbox" matches a
			// control named "Xbox One". Regex metacharacters in type act as syntax, not as
			// literals.
			if (Regex.IsMatch(control, controlButton.type))
			{
				foreach (ButtonImageMapping button in controlButton.buttons)
				{
					if (button.ElementIdentifierName == key)
					{
						return button;
					}
				}
			}
		}
		// Null means no mapping, and callers then fall back to plain text.
		return null;
	}

	public bool ControlMapped(string control)
	{
		bool result = false;
		// Scans every entry without stopping early, so the result is true if any pattern matches.
		foreach (ControlButtonsImages controlButton in controlButtons)
		{
			if (Regex.IsMatch(control, controlButton.type))
			{
				result = true;
			}
		}
		return result;
	}

	public Sprite getImageFor(string control, string key, bool bigSprite)
	{
		foreach (ControlButtonsImages controlButton in controlButtons)
		{
			if (Regex.IsMatch(control, controlButton.type))
			{
				foreach (ButtonImageMapping button in controlButton.buttons)
				{
					if (button.ElementIdentifierName == key)
					{
						// BigSprite is used only when it is requested and assigned; otherwise
						// Sprite is returned.
						if (bigSprite && button.BigSprite != null)
						{
							return button.BigSprite;
						}
						return button.Sprite;
					}
				}
			}
		}
		return null;
	}

	public Sprite getDefaultKeyBoardKeyBackground(bool bigSprite)
	{
		// The background must itself exist as a mapping under an entry whose pattern matches
		// _keyboardControlName.
		return getImageFor(_keyboardControlName, _defaultKeyboardKeyBackground, bigSprite);
	}
}
