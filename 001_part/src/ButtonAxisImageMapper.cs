/*
 * Chooses the sprite and optional label that show which key or gamepad button is bound to
 * `ActionName` for player "P1" or "P2". Each frame `Update` picks the active device: the first
 * joystick if `mapping` knows its name, otherwise the keyboard. The display is redrawn only when
 * that device's type changes. For the keyboard it reads the bound key code from the Rewired map
 * and looks it up in `mapping`. For a joystick it resolves the bound element through the gamepad
 * template when there is one, and by element name otherwise. While Steam is running, joystick
 * names are replaced by "Xbox" or "Sony" before lookup, so mapping entries are keyed by those
 * names.
 */
using System.Collections.Generic;

using Rewired;

using Steamworks;

using UnityEngine;
using UnityEngine.UI;

public class ButtonAxisImageMapper : MonoBehaviour
{
    [SerializeField]
    private string _playerToGetInput = "P1";
    // maintain a temporary list of controller template elements
    // so we can reuse it and avoid allocating memory each time
    // we use this.
    readonly List<ControllerTemplateElementTarget> _tempTemplateElementsTargetList =
            new List<ControllerTemplateElementTarget>();

    public ControlImageSelector mapping;
    [SerializeField]
    private Image _imageRenderer;
    [SerializeField]
    private Text _text;
    [SerializeField]
    private SpriteRenderer _spriteRenderer;
    [SerializeField]
    private TextMesh _textMesh;
    [SerializeField]
    private bool _bigSprite;
    public AxisRange ActionRange;
    public string ActionName;

    private const string category = "Default";
    private const string layout = "Default";
    /// <summary>
    /// Player 2's keyboard bindings live in a separate map category, while joysticks always use
    /// "Default".
    /// </summary>
    private const string p2KeyBoardCategory = "P2Map";

    /// <summary>
    /// `_lastControlUsed` keeps the device drawn last, so `Update` can skip redraws while the
    /// device type stays the same.
    /// </summary>
    private Controller _lastControlUsed;
    private Controller _activedControl;

    private Controller _keyboardController
    {
        get
        {
            return _playerInput.controllers.Keyboard;
        }
    }

    private ControllerMap _keyboardControllerMap
    {
        get
        {
            return _playerInput.controllers.maps.GetMap(_keyboardController.type,
                _keyboardController.id, _playerToGetInput.Equals("P2") ? p2KeyBoardCategory : category, layout);
        }
    }

    private bool _hasKeyboard
    {
        get
        {
            // Any exception while resolving the keyboard is reported as having no keyboard.
            try
            {
                return _keyboardController != null;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }

    private Controller _joystickController
    {
        get
        {
            // With no joystick connected, id -1 is requested.
            return _playerInput.controllers.GetController(ControllerType.Joystick, _playerInput.controllers.joystickCount > 0 ? _playerInput.controllers.Joysticks[0].id : -1);
        }
    }

    private string _joystickName
    {
        get
        {
            var joystickName = _joystickController.name;
            joystickName = UpdateControlNameWithSteamApi(joystickName);
            return joystickName;
        }
    }

    /// <summary>
    /// Asks Steam Input for the type of the first connected controller for "P1", or the second for
    /// any other player. Xbox-like and generic pads map to "Xbox", PlayStation pads map to "Sony",
    /// and other types keep the Rewired name.
    /// </summary>
    private string UpdateControlNameWithSteamApi(string controlName)
    {
        if (SteamManager.Initialized)
        {
            InputHandle_t[] controllers = new InputHandle_t[Constants.STEAM_INPUT_MAX_COUNT];
            SteamInput.GetConnectedControllers(controllers);


            switch (SteamInput.GetInputTypeForHandle(controllers[_playerToGetInput == "P1" ? 0 : 1]))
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
                default:
                    break;
            }
        }
        return controlName;
    }

    private ControllerMap _joystickControllerMap
    {
        get
        {
            return _playerInput.controllers.maps.GetMap(_joystickController.type,
                _joystickController.id, category, layout);
        }
    }

    private bool _hasJoystick
    {
        get
        {
            // Any exception while resolving the joystick is reported as having no joystick.
            try
            {
                return _joystickController != null;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }

    private Player _playerInput
    {
        get
        {
            //Player id começa em 0. Porém é usado o id 2 do enum (P2) para o player 2
            if (_playerToGetInput.Equals("P2"))
            {
                return GameInput.Instance.InputP2;
            }
            else
            {
                return GameInput.Instance.InputP1;
            }
        }
    }

    void OnEnable()
    {
        _activedControl = null;
        _lastControlUsed = null;
        UpdateActiveControl();
        UpdateButtonDisplayInfo();

        // After a Rewired reset, a connected joystick becomes the active device, otherwise the
        // keyboard does. The second delegate is true once this component is destroyed or disabled.
        GameInput.Instance.OnRewiredReset.Register(() =>
                {
                    if (_hasJoystick)
                    {
                        _activedControl = _joystickController;
                    }
                    else
                    {
                        _activedControl = _keyboardController;
                    }

                    _lastControlUsed = _activedControl;
                }, () => this == null || !isActiveAndEnabled);
    }
    void Update()
    {
        // A device that has become disabled clears both fields and skips this frame, so the next
        // frame picks a device again and redraws.
        if (_activedControl != null && !_activedControl.enabled)
        {
            _activedControl = null;
            _lastControlUsed = null;
            return;
        }

        UpdateActiveControl();
        // Only the device type is compared, so switching between two joysticks does not redraw.
        if (_activedControl != null && _lastControlUsed != null && _activedControl.type.Equals(_lastControlUsed.type))
        {
            return;
        }
        _lastControlUsed = _activedControl;
        UpdateButtonDisplayInfo();
    }

    private void UpdateActiveControl()
    {
        if (_hasJoystick)
        {
            // The joystick is only picked again when none is active or its name differs from the
            // active device's name.
            if (_activedControl == null || _activedControl.name != _joystickController.name)
            {
                if (_joystickController != null)
                {
                    // A joystick whose name (after the Steam rename) has no entry in `mapping`
                    // falls back to the keyboard.
                    if (mapping.ControlMapped(_joystickName))
                    {
                        _activedControl = _joystickController;
                    }
                    else
                    {
                        _activedControl = _keyboardController;
                    }
                }
                else
                {
                    _activedControl = _keyboardController;
                }
            }
        }
        else
        {
            _activedControl = _keyboardController;
        }
    }

    private void UpdateButtonDisplayInfo()
    {
        // Devices are told apart by type only: any non-keyboard device takes the joystick branch.
        if (_activedControl.type.Equals(_keyboardController.type))
        {
            var buttonName = TryGetKeyboardActionKey();

            //Retorna keypad 1 como 1  no sprite mapping, pois são imagens iguais
            if (buttonName.Contains("KEYPAD"))
                buttonName = buttonName.Replace("KEYPAD", ""); ;

            // A mapping entry can show its own text or the key name, or hide the text. The sprite
            // still comes from `getImageFor` in each case.
            var textToUse = mapping.GetControlButtonsImageMapping(_keyboardController.name, buttonName);
            if (textToUse != null)
            {
                if (textToUse.EnableText)
                {
                    ActiveTextElement();
                    if (!string.IsNullOrEmpty(textToUse.TextToShow))
                    {
                        UpdateTextElement(textToUse.TextToShow);
                    }
                    else
                    {
                        UpdateTextElement(buttonName);
                    }
                }
                else
                {
                    DesactiveTextElement();
                }

                UpdateButtonImage(mapping.getImageFor(_keyboardController.name, buttonName, _bigSprite));
            }
            else
            {
                // With no mapping entry, the key name is drawn as text over the generic key
                // background.
                ActiveTextElement();
                UpdateButtonImage(mapping.getDefaultKeyBoardKeyBackground(_bigSprite));
                UpdateTextElement(buttonName);
            }
        }
        else
        {
            DesactiveTextElement();
            UpdateButtonImage(TryGetJoystickActionImage());
        }
    }

    private void ActiveTextElement()
    {
        if (_text != null)
        {
            _text.gameObject.SetActive(true);
        }

        if (_textMesh != null)
        {
            _textMesh.gameObject.SetActive(true);
        }
    }

    private void DesactiveTextElement()
    {
        if (_text != null)
        {
            _text.gameObject.SetActive(false);
        }

        if (_textMesh != null)
        {
            _textMesh.gameObject.SetActive(false);
        }
    }

    private void UpdateTextElement(string text)
    {
        if (_text != null)
        {
            _text.text = text;
        }

        if (_textMesh != null)
        {
            _textMesh.text = text;
        }
    }

    private void UpdateButtonImage(Sprite sprite)
    {
        if (_imageRenderer != null)
        {
            _imageRenderer.sprite = sprite;
        }

        if (_spriteRenderer != null)
        {
            _spriteRenderer.sprite = sprite;
        }
    }

    private string TryGetKeyboardActionKey()
    {
        string key = "";
        // "AllMoves" is passed through as a lookup name instead of being read from the bindings.
        if (ActionName.Equals("AllMoves"))
        {
            key = ActionName;
        }
        else
        {
            // A missing keyboard map gives an empty list, and the result stays "".
            var maps = _keyboardControllerMap?.ElementMapsWithAction(ActionName) ?? new ActionElementMap[0];
            foreach (var map in maps)
            {
                // Keeps the first binding whose key code gives a non-empty upper-case name, such
                // as "SPACE" or "KEYPAD1".
                key = map.keyCode.ToString().ToUpper();
                if (!string.IsNullOrEmpty(key))
                    break;
            }
        }

        return key;
    }
    private Sprite TryGetJoystickActionImage()
    {
        Sprite textureToUse = null;

        if (ActionName.Equals("AllMoves"))
        {
            textureToUse = mapping.getImageFor(_joystickName, ActionName, _bigSprite);
        }
        else
        {
            var gamepadTemplate = _joystickControllerMap?.controller.GetTemplate<IGamepadTemplate>();
            var maps = _joystickControllerMap?.ElementMapsWithAction(ActionName) ?? new ActionElementMap[0];
            // Tries each binding of the action in order and keeps the first sprite found; the
            // result stays null if none matches.
            foreach (var map in maps)
            {
                // Without a gamepad template, the hardware element's own name is the lookup key;
                // with one, the template element's descriptive name is used.
                if (gamepadTemplate == null)
                {
                    textureToUse = GetImageByMap(map, _joystickController, _joystickName);
                }
                else
                {
                    textureToUse = GetImageByTemplateMap(gamepadTemplate, map);
                }
                if (textureToUse != null)
                {
                    break;
                }
            }
        }

        return textureToUse;
    }


    private Sprite GetImageByMap(ActionElementMap actionElementMap, Controller controller, string controlName)
    {
        var textToUse = mapping.GetControlButtonsImageMapping(controlName, actionElementMap.elementIdentifierName);
        if (textToUse == null)
        {
            // Only keyboards fall back to the generic key background; joysticks get null.
            if (controller.type == ControllerType.Keyboard)
            {
                return mapping.getDefaultKeyBoardKeyBackground(_bigSprite);
            }
            else
            {
                return null;
            }
        }

        return !_bigSprite ? textToUse.Sprite : textToUse.BigSprite;
    }

    private Sprite GetImageByTemplateMap(IGamepadTemplate gamepadTemplate, ActionElementMap actionElementMap)
    {
        Sprite textureToUse = null;

        // Only the first template target is used. The shared list is cleared on both paths so no
        // target is left over for the next call.
        if (gamepadTemplate.GetElementTargets((ControllerElementTarget)actionElementMap, _tempTemplateElementsTargetList) > 0)
        {
            var buttonName = _tempTemplateElementsTargetList[0].element.descriptiveName;

            _tempTemplateElementsTargetList.Clear();

            if (buttonName != "")
            {
                var textToUse = mapping.GetControlButtonsImageMapping(_joystickName, buttonName);
                if (textToUse != null)
                {
                    textureToUse = !_bigSprite ? textToUse.Sprite : textToUse.BigSprite;
                }
            }
        }
        else
        {
            _tempTemplateElementsTargetList.Clear();
        }

        return textureToUse;
    }

    public void UpdateAction(string action)
    {
        ActionName = action;
        UpdateButtonDisplayInfo();
    }

    [InspectorButton]
    public void Refresh()
    {
        UpdateButtonDisplayInfo();
    }

    public void UpdatePlayerToGetInput(string player)
    {
        _playerToGetInput = player;
        // Runs `Update` to pick the device for the new player, then `Refresh` redraws even when
        // `Update` returned early.
        Update();
        Refresh();
    }
}
