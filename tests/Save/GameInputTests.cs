/*
 * Drives the input singleton through one booted engine loop and checks four behaviours in order.
 * Simulated pad and keypad presses reach player one and player two. Saving and then resetting
 * Rewired clears its entry from the prefs file and fires the reset event once. The UI input module
 * gains and then loses player id 1. A Steam overlay callback suspends player one's held button
 * until the overlay closes.
 */
using System.IO;
using Rewired;
using Rewired.Integration.UnityUI;
using Steamworks;
using UnityEngine;
using Xunit;

public class GameInputTests : Host
{
    [Fact]
    public void GameInputGivesThePlayersResetsRewiredSharesTheUiAndPausesControllersUnderTheSteamOverlay()
    {
        SteamManager.HostSetInitialized(true);
        ContextLayout.Services("127.0.0.1", 9);
        EngineLoop.Boot();
        EngineLoop.Step();
        var input = GameInput.Instance;
        var pad = HostDevice.ConnectJoystick();
        HostDevice.Press(pad, HostDevice.Pad.A);
        HostDevice.PressKey(KeyCode.KeypadEnter);
        // One step lets the held pad button and key register, and GetButtonDown is true only on
        // the frame the press is first seen.
        EngineLoop.Step();
        Assert.True(input.InputP1.GetButtonDown("MenuConfirm"));
        Assert.True(input.InputP2.GetButton("Join"));

        // The reset is counted through the event, so the check below proves exactly one call per
        // ResetRewired.
        int resets = 0;
        input.OnRewiredReset.Register(() => resets++);
        input.UserDataStorePlayerPrefs.Save();
        string prefs = Path.Combine(DataPath, "PlayerPrefs.json");
        Assert.Contains("RewiredSaveData|playerName=P2", File.ReadAllText(prefs));
        GameInput.ResetRewired();
        Assert.DoesNotContain("RewiredSaveData", File.ReadAllText(prefs));
        Assert.Equal(1, resets);

        var module = Object.FindObjectOfType<RewiredStandaloneInputModule>();
        input.AddP2OnRewiredModule();
        Assert.Equal(new[] { 0, 1 }, module.RewiredPlayerIds);
        input.RemoveP2FromRewiredModule();
        Assert.Equal(new[] { 0 }, module.RewiredPlayerIds);

        // The overlay state takes effect only after the next step; while it is open, the
        // still-held confirm button reads as up.
        Callback<GameOverlayActivated_t>.HostRaise(new GameOverlayActivated_t { m_bActive = 1 });
        EngineLoop.Step();
        Assert.True(GameInput.SteamOverlayIsOpen);
        Assert.False(input.InputP1.GetButton("MenuConfirm"));
        Callback<GameOverlayActivated_t>.HostRaise(new GameOverlayActivated_t { m_bActive = 0 });
        EngineLoop.Step();
        Assert.True(input.InputP1.GetButton("MenuConfirm"));
    }
}
