/*
 * Runs a control remapping screen on top of Rewired. For the selected player, 1 or 2, it finds the
 * keyboard and joystick maps and binds each child SelectControlButton to its action and action
 * element map. It then paints each button's sprite and text through ControlImageSelector. Clicking
 * a bound row starts InputMapper listening to replace that binding, and each completed mapping
 * repaints the rows. Controller connect or disconnect, a player change and a config reset all
 * rebuild the rows through ResetAndSetupButtonsAgain. It also keeps the selected player's
 * vibration flag in step between ControlShakeConfiguration and CurrentShakeEnable.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using Rewired.Data.Mapping;
using Steamworks;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ControlScreenManager : MonoBehaviour
{
	private string _category = "Default";

	/// <summary>
	/// Only player 2's keyboard map uses this category; joystick maps always use _category.
	/// </summary>
	private string _p2KeyboardCategory = "P2Map";

	private string _layout = "Default";

	private InputMapper _inputMapper = InputMapper.Default;

	/// <summary>
	/// 1-based. _selectedPlayerIndex subtracts one, so player 1 reads Rewired player 0 and
	/// vibration slot 0.
	/// </summary>
	private int _selectedPlayer = 1;

	[SerializeField]
	private List<Selectable> _gamepadSelectables = new List<Selectable>();

	[SerializeField]
	private List<Selectable> _keyboardSelectables = new List<Selectable>();

	/// <summary>
	/// Keys refused while listening for a new binding; see OnIsElementAllowed.
	/// </summary>
	[SerializeField]
	private List<KeyCode> _dontAllowedKeyboardKeys = new List<KeyCode>();

	private ControllerType _selectedControllerType;

	public ControlImageSelector images;

	private List<SelectControlButton> _buttons = new List<SelectControlButton>();

	private CompositeDisposable _disposable = new CompositeDisposable();

	/// <summary>
	/// Shared buffer for GetElementTargets, cleared after each use so stale targets never carry
	/// over.
	/// </summary>
	private List<ControllerTemplateElementTarget> _tempTemplateElementsTargetList = new List<ControllerTemplateElementTarget>();

	public ControlShakeConfiguration controlShakeConfiguration;

	public VoidGameEvent OnShowListening;

	public VoidGameEvent OnHideListening;

	public IntGameEvent OnCurrentPlayerChange;

	public BoolReactiveScriptable CurrentShakeEnable;

	public ControlShakeGameEvent testShake;

	private ActionElementMap _actionElementMapToReplace;

	private Player _playerInput => ReInput.players.GetPlayer(_selectedPlayerIndex);

	private Controller _controller => _playerInput.controllers.GetController(_selectedControllerType, (_playerInput.controllers.joystickCount > 0) ? _playerInput.controllers.Joysticks[0].id : (-1));

	private int _selectedPlayerIndex => _selectedPlayer - 1;

	private void Awake()
	{
		// Passing true includes inactive children, so hidden rows are wired too. Each listener
		// captures its own row through the foreach variable.
		_buttons = GetComponentsInChildren<SelectControlButton>(true).ToList();
		foreach (SelectControlButton item in _buttons)
		{
			item.Button.onClick.AddListener(delegate
			{
				OnInputFieldClicked(item);
			});
		}
	}

	private void OnEnable()
	{
		// If Rewired is not ready yet, neither Rewired nor UI events are hooked on this enable.
		// Rows are only built later, by SetSelectedPlayer, ResetConfigs or a controller event.
		if (ReInput.isReady)
		{
			SetupRewiredEvents();
			SetupUiEvents();
		}
	}

	private void SetupRewiredEvents()
	{
		// Listening gives up after 5 seconds, and mouse X and Y movement can never be bound.
		_inputMapper.options.timeout = 5f;
		_inputMapper.options.ignoreMouseXAxis = true;
		_inputMapper.options.ignoreMouseYAxis = true;
		ReInput.ControllerConnectedEvent += OnControllerConnectAndDisconnectEvent;
		ReInput.ControllerDisconnectedEvent += OnControllerConnectAndDisconnectEvent;
		_inputMapper.ConflictFoundEvent += OnConflictFound;
		_inputMapper.InputMappedEvent += OnInputMapped;
		_inputMapper.StoppedEvent += OnStopped;
		// Combines delegates instead of assigning, so callbacks already set stay in place.
		// OnDisable removes this one the same way.
		_inputMapper.options.isElementAllowedCallback = (_inputMapper.options.isElementAllowedCallback + OnIsElementAllowed);
	}

	private void SetupUiEvents()
	{
		// Loads the selected player's stored flag before subscribing. The subscription lives in
		// _disposable.
		CurrentShakeEnable.SetValue(controlShakeConfiguration.GetOnIndex(_selectedPlayerIndex));
		_disposable.Add(CurrentShakeEnable.Subscribe(WhenCurrentSelectedShakeValueChange));
	}

	/// <summary>
	/// Order matters. Actions must be loaded first because element maps are looked up by ActionID,
	/// and element maps must exist before indications read elementIdentifierName.
	/// </summary>
	private void ResetAndSetupButtonsAgain()
	{
		ResetButtons();
		SetupRewiredButtonsActions();
		SetupRewiredButtonsActionElementMap();
		UpdateButtonsIndications();
		UpdateControlShake();
	}

	private void ResetButtons()
	{
		foreach (SelectControlButton button in _buttons)
		{
			button.Reset();
		}
	}

	/// <summary>
	/// Axis rows match the action's positive or negative descriptive name, chosen by AxisPositive,
	/// so one axis action can feed two rows. Other rows match by action name.
	/// </summary>
	private void SetupRewiredButtonsActions()
	{
		foreach (InputAction action in ReInput.mapping.Actions)
		{
			foreach (SelectControlButton button in _buttons)
			{
				if (button.InputActionType == InputActionType.Axis)
				{
					if (button.AxisPositive && action.positiveDescriptiveName == button.ActionName)
					{
						button.LoadActionData(action);
					}
					else if (!button.AxisPositive && action.negativeDescriptiveName == button.ActionName)
					{
						button.LoadActionData(action);
					}
				}
				else if (action.name == button.ActionName)
				{
					button.LoadActionData(action);
				}
			}
		}
	}

	private void SetupRewiredButtonsActionElementMap()
	{
		foreach (SelectControlButton button in _buttons)
		{
			Controller controller = buttonController(button);
			if (controller == null)
			{
				continue;
			}
			// Player 2 reads the keyboard map from the P2Map category, while the joystick map
			// always comes from the default category.
			string category = _category;
			if (_selectedPlayer == 2)
			{
				category = _p2KeyboardCategory;
			}
			TryGetControllerMap(ControllerType.Keyboard, category, out var controllerMap);
			TryGetControllerMap(ControllerType.Joystick, _category, out var controllerMap2);
			ControllerMap map = null;
			if (controllerMap != null && controller.type == ControllerType.Keyboard)
			{
				map = controllerMap;
			}
			else if (controllerMap2 != null && controller.type == ControllerType.Joystick)
			{
				map = controllerMap2;
			}
			// Without a map for the row's live controller type, the row keeps the empty state
			// ResetButtons left, including a null ActionElementMap.
			if (map == null)
			{
				continue;
			}
			UpdateButtonActionElementByControllerMap(map, button);
		}
	}

	private void UpdateButtonActionElementByControllerMap(ControllerMap map, SelectControlButton button)
	{
		foreach (ActionElementMap item in map.ElementMapsWithAction(button.ActionID))
		{
			// Takes the first mapping that passes three checks. It must not be a full Normal axis.
			// Its element must not be a stick axis, so names with "Stick" pass only if they also
			// contain "Button". When InputActionType is 0, axisContribution as an int must be 0
			// for AxisPositive rows and 1 for the others. For example, "Left Stick X" is skipped
			// and "Left Stick Button" can be chosen.
			if (item.axisType != Rewired.AxisType.Normal && (!item.elementIdentifierName.Contains("Stick") || item.elementIdentifierName.Contains("Button")) && (button.InputActionType != 0 || (int)item.axisContribution == (button.AxisPositive ? 0 : 1)))
			{
				button.ActionElementMap = item;
				break;
			}
		}
	}

	public void UpdateButtonsIndications()
	{
		// Rows for a device the player lacks are disabled: gamepad selectables follow the joystick
		// map and keyboard ones follow the keyboard map.
		string category = _category;
		if (_selectedPlayer == 2)
		{
			category = _p2KeyboardCategory;
		}
		TryGetControllerMap(ControllerType.Keyboard, category, out var controllerMap);
		TryGetControllerMap(ControllerType.Joystick, _category, out var controllerMap2);
		for (int i = 0; i < _gamepadSelectables.Count; i++)
		{
			Selectable selectable = _gamepadSelectables[i];
			selectable.interactable = controllerMap2 != null;
			selectable.enabled = controllerMap2 != null;
		}
		for (int j = 0; j < _keyboardSelectables.Count; j++)
		{
			Selectable selectable2 = _keyboardSelectables[j];
			selectable2.interactable = controllerMap != null;
			selectable2.enabled = controllerMap != null;
		}
		foreach (SelectControlButton button in _buttons)
		{
			Controller controller = buttonController(button);
			if (controller == null)
			{
				// Rows whose controller or map is missing are blanked, though their action data
				// from setup is cleared too.
				button.Reset();
				continue;
			}
			IGamepadTemplate gamepadTemplate = null;
			ControllerMap map = null;
			if (controllerMap != null && controller.type == ControllerType.Keyboard)
			{
				map = controllerMap;
			}
			else if (controllerMap2 != null && controller.type == ControllerType.Joystick)
			{
				map = controllerMap2;
				// A gamepad template lets physical elements be shown under generic gamepad element
				// names.
				gamepadTemplate = controllerMap2.controller.GetTemplate<IGamepadTemplate>();
			}
			if (map == null)
			{
				button.Reset();
				continue;
			}
			string text = controller.name;
			// With Steam running, joystick names may be replaced by "Xbox" or "Sony" before the
			// image lookup.
			text = UpdateControlNameWithSteamApi(controller, text);
			if (controllerMap2 != null && controller.type == ControllerType.Joystick)
			{
				// A joystick with no template falls back to its raw element names, like the
				// keyboard.
				if (gamepadTemplate == null)
				{
					UpdateButtonTextAndImageByMap(button, text, controller);
					continue;
				}
				UpdateButtonTextAndImageByTemplateMap(gamepadTemplate, button, text, controller);
			}
			else
			{
				UpdateButtonTextAndImageByMap(button, text, controller);
			}
		}
	}

	private void UpdateControlShake()
	{
		// Pushes the stored flag to CurrentShakeEnable with a forced notify, then writes it back
		// through the enable or disable call.
		bool flag = controlShakeConfiguration.GetOnIndex(_selectedPlayerIndex);
		EditVibration(flag);
		if (flag)
		{
			EnableVibration();
		}
		else
		{
			DisableVibration();
		}
	}

	private Controller buttonController(SelectControlButton button)
	{
		// Uses the id of the player's first joystick, or -1 when none is assigned, whatever type
		// the row asks for.
		return _playerInput.controllers.GetController(button.ControllerType, (_playerInput.controllers.joystickCount > 0) ? _playerInput.controllers.Joysticks[0].id : (-1));
	}

	private bool TryGetControllerMap(ControllerType controllerType, string category, out ControllerMap controllerMap)
	{
		// Only the first controller of the requested type is used; later ones are never consulted.
		// The result is false with a null map when there is no such controller or no map for this
		// category and _layout.
		controllerMap = null;
		foreach (Controller controller in _playerInput.controllers.Controllers)
		{
			if (!controller.type.Equals(controllerType))
			{
				continue;
			}
			controllerMap = _playerInput.controllers.maps.GetMap(controller.type, controller.id, category, _layout);
			return controllerMap != null;
		}
		return false;
	}

	private string UpdateControlNameWithSteamApi(Controller controller, string controlName)
	{
		if (SteamManager.Initialized && controller.type == ControllerType.Joystick)
		{
			// Steam fills up to 16 handles. Player 1 reads slot 0 and any other player reads slot
			// 1, so pairing follows Steam's order. Input types not listed below leave the Rewired
			// name unchanged.
			InputHandle_t[] array = new InputHandle_t[16];
			SteamInput.GetConnectedControllers(array);
			switch (SteamInput.GetInputTypeForHandle(array[(_selectedPlayer == 1) ? 0 : 1]))
			{
			case ESteamInputType.k_ESteamInputType_SteamController:
			case ESteamInputType.k_ESteamInputType_XBox360Controller:
			case ESteamInputType.k_ESteamInputType_XBoxOneController:
			case ESteamInputType.k_ESteamInputType_GenericGamepad:
			case ESteamInputType.k_ESteamInputType_AndroidController:
				controlName = "Xbox";
				break;
			case ESteamInputType.k_ESteamInputType_PS4Controller:
			case ESteamInputType.k_ESteamInputType_PS3Controller:
				controlName = "Sony";
				break;
			}
		}
		return controlName;
	}

	private void UpdateButtonTextAndImageByMap(SelectControlButton button, string controlName, Controller controller)
	{
		ButtonImageMapping controlButtonsImageMapping = images.GetControlButtonsImageMapping(controlName, button.ActionElementMap.elementIdentifierName);
		if (controlButtonsImageMapping == null)
		{
			// With no mapping, keyboard keys get the default key background and the raw element
			// name. Other controllers show text only, with no image.
			if (controller.type == ControllerType.Keyboard)
			{
				button.UpdateImage(images.getDefaultKeyBoardKeyBackground(bigSprite: false));
				button.UpdateText(showText: true, button.ActionElementMap.elementIdentifierName);
			}
			else
			{
				button.UpdateImage(null);
				button.UpdateText(showText: true, button.ActionElementMap.elementIdentifierName);
			}
			return;
		}
		// A non-empty TextToShow overrides the element name, and EnableText decides whether the
		// label shows. The image is always Sprite, never BigSprite.
		if (!string.IsNullOrEmpty(controlButtonsImageMapping.TextToShow))
		{
			button.UpdateText(controlButtonsImageMapping.EnableText, controlButtonsImageMapping.TextToShow);
		}
		else
		{
			button.UpdateText(controlButtonsImageMapping.EnableText, button.ActionElementMap.elementIdentifierName);
		}
		button.UpdateImage(controlButtonsImageMapping.Sprite);
	}

	private void UpdateButtonTextAndImageByTemplateMap(IGamepadTemplate gamepadTemplate, SelectControlButton button, string controlName, Controller controller)
	{
		// Zero template targets leave the row showing whatever it showed before.
		if (gamepadTemplate.GetElementTargets(button.ActionElementMap, _tempTemplateElementsTargetList) == 0)
		{
			_tempTemplateElementsTargetList.Clear();
			return;
		}
		// Only the first target is used. Its descriptiveName is the lookup key, and an empty name
		// leaves the row unchanged.
		string text = _tempTemplateElementsTargetList[0].element.descriptiveName;
		_tempTemplateElementsTargetList.Clear();
		if (!(text == ""))
		{
			ButtonImageMapping controlButtonsImageMapping = images.GetControlButtonsImageMapping(controlName, text);
			if (controlButtonsImageMapping == null)
			{
				if (controller.type == ControllerType.Keyboard)
				{
					button.UpdateImage(images.getDefaultKeyBoardKeyBackground(bigSprite: false));
					button.UpdateText(showText: true, text);
				}
				else
				{
					button.UpdateImage(null);
					button.UpdateText(showText: true, text);
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(controlButtonsImageMapping.TextToShow))
				{
					button.UpdateText(controlButtonsImageMapping.EnableText, controlButtonsImageMapping.TextToShow);
				}
				else
				{
					button.UpdateText(controlButtonsImageMapping.EnableText, text);
				}
				button.UpdateImage(controlButtonsImageMapping.Sprite);
			}
		}
	}

	private void OnDisable()
	{
		// Stops any listening in progress before the handlers are unhooked.
		_inputMapper.Stop();
		_inputMapper.RemoveAllEventListeners();
		_inputMapper.ConflictFoundEvent -= OnConflictFound;
		_inputMapper.InputMappedEvent -= OnInputMapped;
		_inputMapper.StoppedEvent -= OnStopped;
		_inputMapper.options.isElementAllowedCallback = (_inputMapper.options.isElementAllowedCallback - OnIsElementAllowed);
		ReInput.ControllerConnectedEvent -= OnControllerConnectAndDisconnectEvent;
		ReInput.ControllerDisconnectedEvent -= OnControllerConnectAndDisconnectEvent;
	}

	/// <summary>
	/// Filters what InputMapper may bind. A joystick element is first translated to its gamepad
	/// template name, and is refused if no template button targets it. Stick axes and the "Center
	/// 1" to "Center 3" elements are refused, while stick buttons pass. Keys in
	/// _dontAllowedKeyboardKeys are refused, and everything else is allowed.
	/// </summary>
	private bool OnIsElementAllowed(ControllerPollingInfo info)
	{
		if (info.controllerType == ControllerType.Joystick)
		{
			string text = info.elementIdentifierName;
			IGamepadTemplate template = info.controller.GetTemplate<IGamepadTemplate>();
			if (template != null)
			{
				IControllerTemplateElement controllerTemplateElement = null;
				foreach (IControllerTemplateElement item in template.elements.ToList())
				{
					// Only button sources count, so an element reached only through another kind
					// of template source is refused.
					if (item.source is IControllerTemplateButtonSource controllerTemplateButtonSource && controllerTemplateButtonSource.target.elementIdentifierId == info.elementIdentifierId)
					{
						controllerTemplateElement = item;
						break;
					}
				}
				if (controllerTemplateElement == null)
				{
					return false;
				}
				text = controllerTemplateElement.descriptiveName;
			}
			if ((text.Contains("Stick") && !text.Contains("Button")) || text.Equals("Center 1") || text.Equals("Center 2") || text.Equals("Center 3"))
			{
				return false;
			}
		}
		if (info.controllerType == ControllerType.Keyboard && _dontAllowedKeyboardKeys.Contains(info.keyboardKey))
		{
			return false;
		}
		return true;
	}

	private void OnControllerConnectAndDisconnectEvent(ControllerStatusChangedEventArgs args)
	{
		ResetAndSetupButtonsAgain();
	}

	private void OnConflictFound(InputMapper.ConflictFoundEventData obj)
	{
		// Every conflict is resolved with Replace, with no prompt to the user.
		obj.responseCallback(InputMapper.ConflictResponse.Replace);
	}

	public void EditVibration(bool condition)
	{
		CurrentShakeEnable.SetValueAndForceNotify(condition);
	}

	public void EditVibration(float value)
	{
		// Any non-zero value, such as 0.5 or -1, counts as on.
		EditVibration(value != 0f);
	}

	public void EnableVibration()
	{
		controlShakeConfiguration.EnableOnIndex(_selectedPlayerIndex);
	}

	public void DisableVibration()
	{
		controlShakeConfiguration.DisableOnIndex(_selectedPlayerIndex);
	}

	public void NextPlayer()
	{
		int num = _selectedPlayer + 1;
		// Clamps to the last player instead of wrapping: allPlayerCount also counts the system
		// player, so with two players a press from 2 stays on 2.
		num = ((num == ReInput.players.allPlayerCount) ? (ReInput.players.allPlayerCount - 1) : num);
		SetSelectedPlayer(num);
	}

	public void PreviousPlayer()
	{
		int num = _selectedPlayer - 1;
		// Stops at player 1 instead of wrapping.
		num = ((num == 0) ? 1 : num);
		SetSelectedPlayer(num);
	}

	private void WhenCurrentSelectedShakeValueChange(bool currentValue)
	{
		// Values that already match the stored flag are ignored, so the forced notify in
		// SetSelectedPlayer neither saves nor shakes. A real change saves the flag and plays a
		// test shake on that player.
		if (currentValue == controlShakeConfiguration.playerShakeCondition[_selectedPlayerIndex].Value)
		{
			return;
		}
		if (currentValue)
		{
			EnableVibration();
		}
		else
		{
			DisableVibration();
		}
		testShake.SetPlayerAndTrigger(_selectedPlayerIndex);
	}

	/// <summary>
	/// playerNumber is 1-based and is not range-checked here. The vibration toggle is synced before
	/// listeners hear of the change, and the rows are rebuilt last.
	/// </summary>
	public void SetSelectedPlayer(int playerNumber)
	{
		_selectedPlayer = playerNumber;
		CurrentShakeEnable.SetValueAndForceNotify(controlShakeConfiguration.playerShakeCondition[_selectedPlayerIndex].Value);
		OnCurrentPlayerChange.Setup(_selectedPlayer);
		OnCurrentPlayerChange.Trigger();
		ResetAndSetupButtonsAgain();
	}

	private void OnStopped(InputMapper.StoppedEventData obj)
	{
		// Started by name, so this string must match the coroutine's method name. OnHideListening
		// fires at the end of the frame.
		StartCoroutine("WaitAndTriggerOnHideListening");
	}

	private IEnumerator WaitAndTriggerOnHideListening()
	{
		yield return new WaitForEndOfFrame();
		OnHideListening.Trigger();
	}

	private void OnInputMapped(InputMapper.InputMappedEventData obj)
	{
		// Only repaints; action ids and element maps are not reloaded here.
		UpdateButtonsIndications();
	}

	private void OnInputFieldClicked(SelectControlButton button)
	{
		string category = _category;
		if (_selectedPlayer == 2)
		{
			category = _p2KeyboardCategory;
		}
		TryGetControllerMap(ControllerType.Keyboard, category, out var controllerMap);
		TryGetControllerMap(ControllerType.Joystick, _category, out var controllerMap2);
		ControllerMap controllerMap3 = null;
		// Picks the map by the row's configured ControllerType, not by the live controller as
		// setup does. With no map, the row is blanked.
		if (controllerMap != null && button.ControllerType == ControllerType.Keyboard)
		{
			controllerMap3 = controllerMap;
		}
		else if (controllerMap2 != null && button.ControllerType == ControllerType.Joystick)
		{
			controllerMap3 = controllerMap2;
		}
		if (controllerMap3 == null)
		{
			button.UpdateImage(null);
			button.UpdateText(showText: false);
		}
		else
		{
			// Rows with no bound element, null or id -1, ignore the click.
			if (button.ActionElementMap == null || button.ActionElementMap.id == -1)
			{
				return;
			}
			AxisRange actionRange = AxisRange.Positive;
			// Axis rows listen on the half given by AxisPositive, and all other rows use Positive.
			if (button.InputActionType == InputActionType.Axis && !button.AxisPositive)
			{
				actionRange = AxisRange.Negative;
			}
			_actionElementMapToReplace = button.ActionElementMap;
			// The next allowed input replaces the stored element map, unless the 5 second timeout
			// stops listening first.
			_inputMapper.Start(new InputMapper.Context
			{
				actionId = button.ActionID,
				controllerMap = controllerMap3,
				actionRange = actionRange,
				actionElementMapToReplace = _actionElementMapToReplace
			});
			ShowListeningStatus();
		}
	}

	private void ShowListeningStatus()
	{
		OnShowListening.Trigger();
	}

	public void Save()
	{
		// Saves only when a UserDataStore_PlayerPrefs is present in the scene; otherwise nothing
		// happens.
		Object.FindObjectOfType<Rewired.Data.UserDataStore_PlayerPrefs>()?.Save();
	}

	public void ResetConfigs()
	{
		GameInput.ResetRewired();
		// After the Rewired reset, the handlers are added again and the rows rebuilt against the
		// reset data.
		SetupRewiredEvents();
		ResetAndSetupButtonsAgain();
	}
}
