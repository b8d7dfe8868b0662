/*
 * One rebindable control row. It names a Rewired action, by action name or, for axes, by a
 * positive or negative descriptive name, and a controller type. ControlScreenManager fills in its
 * action id and current ActionElementMap and calls it to show a sprite and label.
 */
using System;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class SelectControlButton : MonoBehaviour
{
	public string ActionName;

	public InputActionType InputActionType;

	public bool AxisPositive;

	[NonSerialized]
	public ActionElementMap ActionElementMap;

	[ReadOnly]
	private InputAction _action;

	[ReadOnly]
	public int ActionID;

	private Button _button;

	[SerializeField]
	private Text _text;

	[SerializeField]
	private Image _image;

	public ControllerType ControllerType;

	public Button Button
	{
		get
		{
			// Cached on first access; RequireComponent ensures a Button is present.
			if (_button == null)
			{
				_button = GetComponent<Button>();
			}
			return _button;
		}
	}

	public void LoadActionData(InputAction action)
	{
		_action = action;
		ActionID = _action.id;
	}

	public void UpdateText(bool showText, string text = "")
	{
		if (_text != null)
		{
			_text.gameObject.SetActive(showText);
			// The text is set even when the label is hidden.
			_text.text = text;
		}
	}

	public void UpdateImage(Sprite sprite)
	{
		if (_image != null)
		{
			_image.sprite = sprite;
			// The image is resized to the sprite's native size and hidden whenever the sprite is
			// null.
			_image.SetNativeSize();
			_image.gameObject.SetActive(_image.sprite != null);
		}
	}

	public void Reset()
	{
		UpdateImage(null);
		UpdateText(showText: false);
		_action = null;
		ActionID = 0;
		// With a null ActionElementMap, clicks on this row are ignored until setup binds it again.
		ActionElementMap = null;
	}
}
