/*
 * Drives the player manager with simulated input and checks pause, drop-in join, revive, joystick
 * disconnect, and input handling after the manager is re-enabled. Press holds an action for one
 * engine step and releases it for the next, and Listen records the Player name of each pause
 * command in _paused.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using Xunit;
using static Loader;

public class PlayerManagerTests : Host
{
    private readonly List<string> _paused = new List<string>();

    private static void Press(int player, string action)
    {
        // Pressing and releasing on separate steps makes a repeated Press register as a new press.
        HostDevice.PressAction(ReInput.players.GetPlayer(player), action);
        EngineLoop.Step();
        HostDevice.ReleaseAction(ReInput.players.GetPlayer(player), action);
        EngineLoop.Step();
    }

    private PlayerManager Listen(PlayerManager players)
    {
        players.OnPauseCommand.Register(hero => _paused.Add(hero.Player));
        return players;
    }

    [Fact]
    public void InALevel_PauseJoinReviveAndDisconnect_DriveThePlayers()
    {
        var game = LevelLayout.Build();
        LevelMediator.CreateLevel(game.Level);
        EngineLoop.Run(0.5f);
        var players = Listen(Object.FindObjectOfType<PlayerManager>());
        var p1 = players.GetHeroControllerByPlayer(0);

        // Pausing with the first player's input reports the hero named "P1".
        Press(0, "Pause");
        Assert.Equal(new[] { "P1" }, _paused);

        // A join on player index 1 is expected to add the RacketGirl hero as "P2" at (-3, -1, 0)
        // and to mark the story save as two-player.
        Press(1, "Join");
        var p2 = players.GetHeroControllerByPlayer(1);
        Assert.Equal(PlayerManager.Hero.RacketGirl, p2.Hero);
        Assert.Equal("P2", p2.Player);
        Assert.Equal(new Vector3(-3f, -1f, 0f), p2.transform.position);
        game.Save.Value.TryGetCurrentStorySave(out var story);
        Assert.True(story.HaveTwoPlayer);

        // P2 is killed and its visual destroyed, and one step later the manager is expected to
        // allow a revive.
        p2.GetDamageableBehaviour().ForceDie();
        p2.Visual.DestroyHero();
        EngineLoop.Step();
        Assert.True(players.CanRevive.Value);
        Press(1, "Join");
        Assert.True(p2.gameObject.activeSelf);
        // After the second join P2 is active again with 2 HP, while P1 is expected to have 1.
        Assert.Equal(2, p2.GetDamageableBehaviour().Hp);
        Assert.Equal(1, p1.GetDamageableBehaviour().Hp);

        HostDevice.DisconnectJoystick(HostDevice.ConnectJoystick());
        // Connecting and then disconnecting a joystick adds a second pause from "P1".
        Assert.Equal(new[] { "P1", "P1" }, _paused);
    }

    [Fact]
    public void WithoutAStorySave_Player2CanStillJoin()
    {
        var save = LevelLayout.StorySave(Asset<GameLevelInformation>());
        // There is no current save, so the join below runs without a story save to update.
        save.Value.SetCurrentSave(null);
        var go = new GameObject("PlayerManager");
        // The object stays inactive while the fields are filled, so the manager's Awake only runs
        // once they are set, at SetActive(true).
        go.SetActive(false);
        var players = go.AddComponent<PlayerManager>();
        Set(players, "_racketBoyPrefab", LevelLayout.HeroPrefab("P1", save));
        Set(players, "_racketGirlPrefab", LevelLayout.HeroPrefab("P2", save));
        Set(players, "_save", save);
        foreach (var flag in new[] { "AnyPlayerAlive", "P1IsRacketBoy", "OnGameFinish", "CanDropIn", "CanRevive" })
            Set(players, flag, Asset<BoolReactiveScriptable>());
        players.PlayerThatCanRevive = Asset<IntReactiveScriptable>();
        // One drop-in position per player, indexed 0 and 1.
        players._playersDropInPosition = new List<Vector3> { Vector3.zero, Vector3.down };
        go.SetActive(true);
        players.CreateHeroPlayer(PlayerManager.Hero.RacketBoy);
        EngineLoop.Step();

        Press(1, "Join");

        Assert.Equal(PlayerManager.Hero.RacketGirl, players.GetHeroControllerByPlayer(1).Hero);
    }

    [Fact]
    public void DisabledAndEnabledAgain_TheManagerStillStopsInputWhenNoPlayerIsAlive()
    {
        LevelMediator.CreateLevel(LevelLayout.Build().Level);
        EngineLoop.Run(0.5f);
        var players = Listen(Object.FindObjectOfType<PlayerManager>());
        players.enabled = false;
        // Disabling and enabling again runs OnDisable and OnEnable before the check below.
        players.enabled = true;

        players.AnyPlayerAlive.SetValue(false);
        Press(0, "Pause");

        // With no player alive, the pause press must not produce a pause command.
        Assert.Empty(_paused);
    }
}
