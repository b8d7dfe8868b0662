/*
 * Tests the character-select screen and the controls screen. Selector builds a CharacterSelector
 * under an inactive object with two hero buttons and their animators, a Player1IsRB flag
 * defaulting to true, and finish and cancel listeners writing into _heard; it then activates the
 * object and steps once. Screen builds a ControlScreenManager with one keyboard Attack remap
 * button, key sprites, two players' rumble flags and a test shake, then selects player 1. Tests
 * drive these through key taps, button clicks and the engine clock, and check the save, the
 * sprites shown, the Rewired maps and pad vibration.
 */
using System.Collections.Generic;
using System.Linq;
using Rewired;
using Rewired.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Loader;
using static MapLayout;

public class ControlsTests : Host
{
    private readonly List<string> _heard = new List<string>();

    /// <summary>
    /// Press and release happen a frame apart so the input sees both a down and an up.
    /// </summary>
    private static void Tap(params KeyCode[] keys)
    {
        foreach (var key in keys)
            HostDevice.PressKey(key);
        EngineLoop.Step();
        foreach (var key in keys)
            HostDevice.ReleaseKey(key);
        EngineLoop.Step();
    }

    private static Button HeroButton(Transform parent, string name)
    {
        var go = Obj(name, parent);
        go.AddComponent<Animator>();
        go.AddComponent<ButtonSelectionController>();
        // Each hero button carries its own Animator, which Selector also assigns as that hero's
        // selection animator.
        return go.AddComponent<Button>();
    }

    private CharacterSelector Selector(ReactiveSavedGame save)
    {
        // An EventSystem is needed for Button.Select to change the selection.
        Make<EventSystem>();
        var go = new GameObject("CharacterSelect");
        go.SetActive(false);
        var selector = go.AddComponent<CharacterSelector>();
        Set(selector, "_currentSave", save);
        selector.RBButton = HeroButton(go.transform, "RB");
        selector.RGButton = HeroButton(go.transform, "RG");
        selector.RBSelectionAnimator = selector.RBButton.GetComponent<Animator>();
        selector.RGSelectionAnimator = selector.RGButton.GetComponent<Animator>();
        Set(selector, "BackgroundSelectionAnimator", go.AddComponent<Animator>());
        Set(selector, "RBBigSelectionAnimator", Obj("RBBig", go.transform).AddComponent<Animator>());
        Set(selector, "RGBigSelectionAnimator", Obj("RGBig", go.transform).AddComponent<Animator>());
        selector.Player1IsRB = Asset<BoolReactiveScriptable>(("_defaultValue", true));
        selector.OnSelectCharacterFinish.Register(() => _heard.Add("Finish"));
        selector.OnCancelButton.Register(() => _heard.Add("Cancel"));
        go.SetActive(true);
        EngineLoop.Step();
        return selector;
    }

    [Fact]
    public void CharacterSelect_PickingRacketGirl_WritesBothPlayersIntoTheSave_ThenFinishes()
    {
        var save = LevelLayout.StorySave(Asset<GameLevelInformation>());
        var selector = Selector(save);

        // Selecting the RG button clears RBSelected.
        selector.RGButton.Select();
        Assert.False(selector.RBSelected);
        // Choosing hero 1 writes 1 for player 1 and 0 for player 2 into the story save, and turns
        // Player1IsRB off.
        selector.OnSelectHero(1);
        save.Value.TryGetCurrentStorySave(out var story);
        Assert.Equal(1, story.Player1Infos.CurrentCharacter);
        Assert.Equal(0, story.Player2Infos.CurrentCharacter);
        Assert.False(selector.Player1IsRB.Value);
        Assert.True(selector.RGSelectionAnimator.GetBool("OnSelect"));
        EngineLoop.Run(1f);
        Assert.Empty(_heard);
        // Finish arrives after more than one second but within two.
        EngineLoop.Run(1f);
        Assert.Equal(new[] { "Finish" }, _heard);
    }

    [Fact]
    public void CharacterSelect_CancelRaisesOnce_AndLocksTheChoice()
    {
        var save = LevelLayout.StorySave(Asset<GameLevelInformation>());
        var selector = Selector(save);

        Tap(KeyCode.Backspace);
        // The second Backspace does not raise another cancel.
        Tap(KeyCode.Backspace);
        // After a cancel this choice is ignored, so player 1 keeps character 0.
        selector.OnSelectHero(1);
        EngineLoop.Run(2f);

        Assert.Equal(new[] { "Cancel" }, _heard);
        save.Value.TryGetCurrentStorySave(out var story);
        Assert.Equal(0, story.Player1Infos.CurrentCharacter);
    }

    // The controls screen: one keyboard button for Attack (Escape may not be bound), sprites for some keys, and the
    // rumble setting of two players; opening it selects player 1, as its inspector wiring does.
    private ControlScreenManager Screen(out Image attackImage)
    {
        var input = Make<GameInput>();
        input.UserDataStorePlayerPrefs = input.gameObject.AddComponent<UserDataStore_PlayerPrefs>();
        var go = new GameObject("Controls");
        go.SetActive(false);
        var screen = go.AddComponent<ControlScreenManager>();
        var button = Obj("Attack", go.transform);
        button.AddComponent<Button>();
        var attack = button.AddComponent<SelectControlButton>();
        attack.ActionName = "Attack";
        attack.InputActionType = InputActionType.Button;
        attack.ControllerType = ControllerType.Keyboard;
        Set(attack, "_image", attackImage = Obj("Image", button.transform).AddComponent<Image>());
        Set(attack, "_text", Obj("Text", button.transform).AddComponent<Text>());
        // Escape is on the disallowed list, so it can never be taken as a binding.
        Set(screen, "_dontAllowedKeyboardKeys", new List<KeyCode> { KeyCode.Escape });
        var keys = new[] { "J", "K", "Keypad 1", "DefaultKeyboardKeyBackground" }
            .Select(k => new ButtonImageMapping { ElementIdentifierName = k, Sprite = new Sprite { name = k } }).ToList();
        screen.images = Asset<ControlImageSelector>(("controlButtons", new List<ControlButtonsImages> { new ControlButtonsImages { type = "Keyboard", buttons = keys } }));
        var rumble = Asset<ControlShakeConfiguration>(("playerShakeCondition", new List<BoolReactiveScriptable> { Asset<BoolReactiveScriptable>(), Asset<BoolReactiveScriptable>() }));
        screen.controlShakeConfiguration = rumble;
        screen.CurrentShakeEnable = Asset<BoolReactiveScriptable>();
        screen.testShake = Asset<ControlShakeGameEvent>(("configuration", rumble),
            ("Data", new List<ControlShakeData> { new ControlShakeData { MotorIndex = 0, MotorLevel = 0.8f, duration = 0.5f } }));
        screen.OnShowListening.Register(() => _heard.Add("Listening"));
        screen.OnHideListening.Register(() => _heard.Add("Stopped"));
        screen.OnCurrentPlayerChange.Register(player => _heard.Add("P" + player));
        go.SetActive(true);
        // Selecting player 1 raises the "P1" that opens every _heard list below.
        screen.SetSelectedPlayer(1);
        return screen;
    }

    [Fact]
    public void Remap_ClickTakesTheNextAllowedKey_ShowsItsSprite_SaveKeepsIt_ResetRestoresTheDefault()
    {
        var screen = Screen(out var image);
        var attack = screen.GetComponentInChildren<SelectControlButton>();
        // Player 1's default Attack key on the keyboard is J.
        Assert.Equal("J", image.sprite.name);

        attack.Button.onClick.Invoke();
        Tap(KeyCode.Escape);
        // The disallowed Escape is skipped while listening and K is taken instead.
        Tap(KeyCode.K);
        Assert.Equal("K", image.sprite.name);
        Assert.Equal(new[] { "P1", "Listening", "Stopped" }, _heard);

        screen.Save();
        ReInput.Reset();
        HostDevice.PressKey(KeyCode.K);
        EngineLoop.Step();
        // K still fires Attack after Rewired is reset, so Save kept the new map.
        Assert.True(ReInput.players.GetPlayer(0).GetButton("Attack"));
        HostDevice.ReleaseKey(KeyCode.K);

        screen.ResetConfigs();
        Assert.Equal("J", image.sprite.name);
        HostDevice.PressKey(KeyCode.J);
        EngineLoop.Step();
        // Resetting restores J on the screen and in player 1's input.
        Assert.True(GameInput.Instance.InputP1.GetButton("Attack"));
    }

    [Fact]
    public void Remap_ListeningTimesOut_PlayersStayWithin1And2_AReopenedScreenListensOnce()
    {
        var screen = Screen(out var image);
        var attack = screen.GetComponentInChildren<SelectControlButton>();
        attack.Button.onClick.Invoke();
        // After six seconds with no key, listening times out, so the later K leaves the binding on
        // J.
        EngineLoop.Run(6f);
        Tap(KeyCode.K);
        Assert.Equal("J", image.sprite.name);

        screen.NextPlayer();
        // Player 2's keyboard Attack defaults to Keypad 1.
        Assert.Equal("Keypad 1", image.sprite.name);
        screen.NextPlayer();
        screen.PreviousPlayer();
        screen.PreviousPlayer();
        // NextPlayer while on player 2 stays on 2 and PreviousPlayer while on player 1 stays on 1,
        // but each still raises the change event.
        Assert.Equal(new[] { "P1", "Listening", "Stopped", "P2", "P2", "P1", "P1" }, _heard);

        _heard.Clear();
        screen.gameObject.SetActive(false);
        screen.gameObject.SetActive(true);
        attack.Button.onClick.Invoke();
        // A deactivated and reactivated screen raises Listening once per click, with no duplicate.
        Assert.Equal(new[] { "Listening" }, _heard);
    }

    [Fact]
    public void Rumble_ShakesThePlayersPadOnlyWhileItsSettingAllowsIt()
    {
        var screen = Screen(out _);
        var pad = HostDevice.ConnectJoystick(playerId: 0);

        // Enabling rumble turns on player 0's setting and plays the test shake: 0.8 on motor 0 for
        // 0.5 s.
        screen.EditVibration(true);
        Assert.Equal(0.8f, pad.GetVibration(0));
        Assert.True(screen.controlShakeConfiguration.GetOnIndex(0));
        EngineLoop.Run(0.6f);
        // After 0.6 s the 0.5 s shake has ended and the motor is back at 0.
        Assert.Equal(0f, pad.GetVibration(0));

        screen.EditVibration(false);
        screen.testShake.SetPlayerAndTrigger(0);
        // With the setting off, triggering the shake leaves the pad still.
        Assert.Equal(0f, pad.GetVibration(0));
        Assert.False(screen.controlShakeConfiguration.GetOnIndex(0));
    }
}
