/*
 * Drives the world map that MapLayout builds, using simulated Rewired input: moving between way
 * points, swapping heroes and letting a second player join, talking to buddies, level popups and
 * unlocks, and a full arcade run. Open builds the map, lets a test edit the story save before the
 * root is activated, then runs 0.5 s. Press holds one action for a frame and releases it the next.
 * At compares positions within a thousandth of a unit, and Dots counts the markers on one track.
 */
using System;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Loader;

public class MapTests : Host
{
    /// <summary>
    /// Set by each call to Open.
    /// </summary>
    private MapLayout.Map _map;

    // The map scene opened on the given save changes (the party starts on level 2, the last opened level).
    private MapLayout.Map Open(Action<StorySave> change = null)
    {
        _map = MapLayout.Build();
        // The edit is applied before activation, so the save is already changed when the map
        // objects start.
        change?.Invoke(_map.Story);
        _map.Root.SetActive(true);
        EngineLoop.Run(0.5f);
        return _map;
    }

    // One press of an action by a player (value -1 for a negative direction), read during one frame.
    private static void Press(string action, float value = 1f, int player = 0)
    {
        // Pressing, stepping, releasing and stepping again gives exactly one frame with the action
        // held.
        var p = ReInput.players.GetPlayer(player);
        HostDevice.PressAction(p, action, value);
        EngineLoop.Step();
        HostDevice.ReleaseAction(p, action);
        EngineLoop.Step();
    }

    private static Text WalkToTheBuddyAndTalk(MapLayout.Map map)
    {
        // This goes left from level 2 to level 1, then down, and Confirm opens the talk; the
        // returned value is the talk's "Line" text.
        Press("MoveHorizontal", -1f);
        EngineLoop.Run(1.5f);
        Press("MoveVertical", -1f);
        EngineLoop.Run(1.5f);
        Press("MenuConfirm");
        EngineLoop.Run(0.5f);
        return map.Talk.transform.Find("Line").GetComponent<Text>();
    }

    private static void At(Vector3 expected, Component c)
        => Assert.True((expected - c.transform.position).magnitude < 1e-3f, c.name + " at " + c.transform.position + ", expected " + expected);

    /// <summary>
    /// The track object is a child of the start point named "Track" + from + to, and each of its
    /// children is one dot.
    /// </summary>
    private static int Dots(BaseMapWayPoint from, BaseMapWayPoint to) => from.transform.Find("Track" + from.name + to.name).childCount;

    [Fact]
    public void Direction_WalksTheLeaderAlongTheTrackToTheNextWayPoint_ThePartnerFollows_InputWaitsForTheMove()
    {
        var map = Open(s => s.HaveTwoPlayer = true);
        Assert.Equal(5, Dots(map.W1, map.W2));
        At(map.W2.PlayerPivot.position, map.Rb);

        // The right press arrives while the leftward move is still running. The party still ends
        // at W1, so that press is not acted on.
        Press("MoveHorizontal", -1f);
        Press("MoveHorizontal", 1f);
        EngineLoop.Run(0.3f);
        // Mid-move, at 0.3 s, the leader is between the two way points.
        Assert.InRange(map.Rb.transform.position.x, 0.5f, 3.5f);
        EngineLoop.Run(2f);

        At(map.W1.PlayerPivot.position, map.Rb);
        // With two players, the partner waits at the leader's other-player pivot and is visible.
        At(map.Rb.OtherPlayerPivor.position, map.Rg);
        Assert.True(map.Rg.AnimatorManager.gameObject.activeSelf);
    }

    [Fact]
    public void Party_OnePlayerShowsTheLeader_ChangeCharacterSwapsHeroes_Player2DropsInAndOut()
    {
        var map = Open();
        GameObject rb = map.Rb.AnimatorManager.gameObject, rg = map.Rg.AnimatorManager.gameObject;
        Assert.True(rb.activeSelf);
        Assert.False(rg.activeSelf);

        // The swap makes Rg the leader at W2 with Buddy1, and the save records character 1 and no
        // longer Rb.
        Press("MenuChangeCharacter");
        EngineLoop.Run(1f);
        Assert.False(rb.activeSelf);
        Assert.True(rg.activeSelf);
        At(map.W2.PlayerPivot.position, map.Rg);
        Assert.Equal(MapLayout.Buddy1, map.Rg.MapBuddy.BuddyUID);
        Assert.Equal(1, map.Story.Player1Infos.CurrentCharacter);
        Assert.False(map.Save.Player1WithRb.Value);

        // Player index 1 joins, which brings Rb back next to the leader.
        Press("Join", 1f, 1);
        EngineLoop.Run(1f);
        Assert.True(rb.activeSelf);
        Assert.True(map.Story.HaveTwoPlayer);
        At(map.Rg.OtherPlayerPivor.position, map.Rb);

        Press("MenuChangeCharacter");
        EngineLoop.Run(1f);
        At(map.W2.PlayerPivot.position, map.Rb);
        At(map.Rb.OtherPlayerPivor.position, map.Rg);
        Assert.True(rg.activeSelf);

        // Player 2 cancelling drops out: Rg is hidden again and the two-player flag is cleared.
        Press("MenuCancel", 1f, 1);
        EngineLoop.Run(1f);
        Assert.False(rg.activeSelf);
        Assert.False(map.Story.HaveTwoPlayer);
    }

    [Fact]
    public void Buddies_SavedBuddyStandsBesideItsOwner_TalkTypesTheDialogue_ChosenBuddyIsSaved()
    {
        var map = Open();
        var first = map.Rb.MapBuddy;
        Assert.Equal(MapLayout.Buddy1, first.BuddyUID);
        At(map.Rb.BuddyPivor.position, first);

        var line = WalkToTheBuddyAndTalk(map);
        // On a first visit the talk greets first, and Confirm then moves on to the question, whose
        // Confirm button is usable.
        Assert.Equal("Hi! I am Bolt.", line.text);
        Press("MenuConfirm");
        EngineLoop.Run(0.5f);
        Assert.Equal("Shall I come along?", line.text);
        Assert.True(map.Talk.transform.Find("Confirm").GetComponent<CanvasGroup>().interactable);
        Press("MenuConfirm");
        EngineLoop.Run(0.5f);

        Assert.Equal(MapLayout.Buddy2, map.Story.Player1Infos.Buddy.BuddyUID);
        Assert.Equal(MapLayout.Buddy2, map.Rb.MapBuddy.BuddyUID);
        // Unity's equality reports a destroyed object as null, so the old buddy has been removed.
        Assert.True(first == null);
    }

    [Fact]
    public void LevelPopups_ShowStateScoreMissionsAndOrbGate_UnlockThenOpenTheBigPopup()
    {
        // With level 1 at platinum, W1 shows Completed, W2 shows Available and the arcade point
        // shows Locked.
        var map = Open(s => s.SavedLevels[0].Platinum = true);
        Assert.True(map.W1.AnimatorManager.IsPlaying("Completed"));
        Assert.True(map.W2.AnimatorManager.IsPlaying("Avaliable"));
        Assert.True(map.ArcadePoint.AnimatorManager.IsPlaying("Locked"));
        var blocked = map.W2.LevelBlockedPopupInstance;
        Assert.Equal("7/10", blocked.GetComponentInChildren<TextMesh>().text);

        // Confirming with too few orbs does not unlock. With 10 orbs the unlock animation plays,
        // and once it has finished a third Confirm opens the big popup.
        Press("MenuConfirm");
        Assert.False(blocked.AnimatorManager.IsPlaying("Unlock"));
        map.Orbs.SetValue(10);
        Press("MenuConfirm");
        Assert.True(blocked.AnimatorManager.IsPlaying("Unlock"));
        blocked.FinishUnlockLevelAnimation();
        Press("MenuConfirm");
        EngineLoop.Run(0.2f);
        Assert.True(map.BigPopup.UIGroup.CanvasGroup.interactable);
        Assert.Equal("Set2Banner", map.BigPopup.GetComponentInChildren<Image>().sprite.name);
        Assert.False(map.BigPopup.GetComponent<Animator>().GetBool("Gold"));

        // Cancel closes the popup. Moving to W1 then shows its small popup with score 1200 and the
        // gold state.
        Press("MenuCancel");
        EngineLoop.Run(0.2f);
        Press("MoveHorizontal", -1f);
        EngineLoop.Run(1.5f);
        var small = map.W1.SmallLevelPopupInstance;
        Assert.Equal("1200", small.GetComponentInChildren<TextMesh>().text);
        Assert.True(small.AnimatorManager.Animator.GetBool("Gold"));
        var icons = small.GetComponentsInChildren<LevelMissionBannerIcon>();
        Assert.False(icons[0].GetComponent<Animator>().GetBool("Hide"));
        // The first mission icon is shown and the second is hidden.
        Assert.True(icons[1].GetComponent<Animator>().GetBool("Hide"));
    }

    [Fact]
    public void Moves_WithoutALinkOrToALockedWayPoint_AreRefused()
    {
        var map = Open();
        // There is no link going right from W2.
        Press("MoveHorizontal", 1f);
        EngineLoop.Run(1f);
        At(map.W2.PlayerPivot.position, map.Rb);

        Press("MoveHorizontal", -1f);
        EngineLoop.Run(1.5f);
        // Up from W1 leads to the arcade point, which is locked here, so the party stays at W1.
        Press("MoveVertical", 1f);
        EngineLoop.Run(1f);
        At(map.W1.PlayerPivot.position, map.Rb);
    }

    [Fact]
    public void BuddyTalk_LaterVisitSkipsTheGreeting_CancelSaysGoodbyeAndKeepsTheBuddy()
    {
        // Because the player has already interacted, the talk opens at the question without the
        // greeting.
        var map = Open(s => s.OpenBuddies[0].MapInformation.PlayerHasInteracted = true);
        var line = WalkToTheBuddyAndTalk(map);
        Assert.Equal("Shall I come along?", line.text);

        // Cancelling answers with the goodbye line, Confirm closes the talk, and Buddy1 stays in
        // the save and beside Rb.
        Press("MenuCancel");
        EngineLoop.Run(0.5f);
        Assert.Equal("See you around.", line.text);
        Press("MenuConfirm");
        EngineLoop.Run(0.5f);

        Assert.False(map.Talk.UIGroup.CanvasGroup.interactable);
        Assert.Equal(MapLayout.Buddy1, map.Story.Player1Infos.Buddy.BuddyUID);
        Assert.Equal(MapLayout.Buddy1, map.Rb.MapBuddy.BuddyUID);
    }

    [Fact]
    public void LevelSelect_StartLevel_OpensTheChosenLevelThroughLevelMediator()
    {
        var game = LevelLayout.Build();
        var select = Make<LevelSelect>();
        Set(select, "_stage", game.BossLevel);

        select.StartLevel();
        EngineLoop.Run(0.5f);

        Assert.Equal(LevelBuilderDefinitions.GameScene, SceneManager.GetActiveScene().name);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<BossLevelEnvironment>());
    }

    [Fact]
    public void Unlocks_OpenLevelActionOpensTheNextLevel_OpenArcadeModeActionUnlocksArcade_TheMapRevealsThem()
    {
        var map = MapLayout.Build();
        // A blank last-opened level shows that the action writes the opened level into it.
        map.Story.LastOpenedLevel = new SaveOpenLevel();
        Asset<OpenLevelAction>(("_saveGame", map.Save), ("_levelToOpen", map.Level2)).SelfTrigger();
        Asset<OpenArcadeModeAction>(("_saveGame", map.Save)).SelfTrigger();
        Assert.Equal(map.Level2.UID, map.Story.LastOpenedLevel.LevelUID);
        Assert.True(map.Story.ArcadeModeInfo.Unlocked);

        map.Root.SetActive(true);
        EngineLoop.Step();
        Assert.True(map.W2.AnimatorManager.IsPlaying("Avaliable"));
        Assert.True(map.ArcadePoint.AnimatorManager.IsPlaying("Avaliable"));
        // Right after activation the arcade track has 1 dot, and after 0.5 s it has 4, so the
        // track is revealed over time.
        Assert.Equal(1, Dots(map.W1, map.ArcadePoint));
        EngineLoop.Run(0.5f);
        Assert.Equal(5, Dots(map.W1, map.W2));
        Assert.Equal(4, Dots(map.W1, map.ArcadePoint));
        // The reveal clears the flag, so it is not shown again.
        Assert.False(map.Story.ArcadeModeInfo.MapInformation.FirstShowLevelOnMap);
    }

    [Fact]
    public void ArcadeRun_StartsAtLevel1FromTheMap_NextLevelKeepsScoreAndHp_TheLastCompletesTheRun_MiniMapShowsIt()
    {
        var map = Open(s => s.ArcadeModeInfo.Unlocked = true);
        var game = LevelLayout.Build(map.Save);
        Set(map.Arcade, "_arcadeModeLevels", new System.Collections.Generic.List<GameLevelInformation> { game.Level, game.BossLevel });
        int completed = 0;
        map.Arcade.OnCompleteArcadeMode.Register(() => completed++);
        // Registering "Map" lets the end of the run load the map scene.
        EngineLoop.RegisterScene("Map", () => new GameObject("MapScene"));
        var session = map.Story.ArcadeModeInfo.SessionInfo;

        // The route is left to W1, then up to the now-unlocked arcade point; Confirm opens the
        // arcade banner, and Confirm again starts level 1.
        Press("MoveHorizontal", -1f);
        EngineLoop.Run(1.5f);
        Press("MoveVertical", 1f);
        EngineLoop.Run(1.5f);
        Press("MenuConfirm");
        EngineLoop.Run(0.2f);
        Assert.Equal("ArcadeBanner", map.BigPopup.GetComponentInChildren<Image>().sprite.name);
        Press("MenuConfirm");
        EngineLoop.Run(0.5f);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameLevelEnvironment>());
        Assert.True(session.InArcadeMode);
        Assert.Equal(1, session.CurrentLevel);

        // The score of 500 and the 2 HP set here are carried into the boss level that
        // EndGameAction loads.
        session.CurrentScore = 500;
        session.P1HP = 2;
        var endGame = Asset<EndGameAction>(("_saveGame", map.Save), ("_arcadeModeData", map.Arcade));
        endGame.SelfTrigger();
        EngineLoop.Run(0.5f);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<BossLevelEnvironment>());
        Assert.Equal(2, UnityEngine.Object.FindObjectOfType<HeroController>().GetDamageableBehaviour().Hp);
        Assert.Equal(500, game.Info.CurrentScore.Value);

        var miniMap = MiniMap(map.Save);
        miniMap.Setup();
        Assert.True(Get(miniMap, "_charactersAnimatorManager") is AnimatorManager characters && characters.IsPlaying("Completed"));
        Assert.True(((GameObject)Get(miniMap, "_rbGameObject")).activeSelf);
        Assert.False(((GameObject)Get(miniMap, "_rgGameObject")).activeSelf);
        // Skip(1) leaves out the party animator, which is the first child. Worlds 1 and 2 are
        // expected to be colored and world 3 is not.
        Assert.Equal(new[] { true, true, false }, miniMap.GetComponentsInChildren<AnimatorManager>().Skip(1).Select(w => w.IsPlaying("Colored")));

        // Ending the last level completes the run once, returns to the Map scene and leaves arcade
        // mode.
        endGame.SelfTrigger();
        EngineLoop.Run(0.2f);
        Assert.Equal(1, completed);
        Assert.Equal("Map", SceneManager.GetActiveScene().name);
        Assert.False(session.InArcadeMode);
    }

    // The arcade HUD's mini map: a world per level and the party's marker.
    private static ArcadeModeMiniMap MiniMap(ReactiveSavedGame save)
    {
        var root = new GameObject("MiniMap");
        var miniMap = root.AddComponent<ArcadeModeMiniMap>();
        Set(miniMap, "_save", save);
        Set(miniMap, "_charactersAnimatorManager", MapLayout.Animated(MapLayout.Obj("Party", root.transform), "Idle", "Level2", "Level3", "Completed"));
        Set(miniMap, "_rbGameObject", MapLayout.Obj("Rb", root.transform));
        Set(miniMap, "_rgGameObject", MapLayout.Obj("Rg", root.transform));
        // The world config type is taken from the list's generic argument and created with
        // non-public constructors allowed. One world is added for each of the levels 1 to 3.
        var worlds = (System.Collections.IList)Get(miniMap, "_miniWorldConfigs");
        foreach (var level in new[] { 1, 2, 3 })
        {
            var world = Activator.CreateInstance(worlds.GetType().GetGenericArguments()[0], true);
            Set(world, "LevelNumberToEnable", level);
            Set(world, "MiniWorldAC", MapLayout.Animated(MapLayout.Obj("World" + level, root.transform), "Gray", "Colored", "GameOver"));
            worlds.Add(world);
        }
        return miniMap;
    }
}
