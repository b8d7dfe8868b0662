/*
 * Builds small scenes for the combo meter, the score manager and its HUD, the score pop-up, and
 * level missions with their banners. Components are connected through global events the way the
 * inspector would connect them. Each test makes fresh assets, fires contributions, kills or
 * condition changes, advances the engine loop, and reads private fields by name to check what the
 * player would see. The combo and mission helpers return holder objects, so a test can reach every
 * asset they made.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static Loader;

public class ScoreComboMissionTests : Host
{
    /// <summary>
    /// Each call makes a distinct event asset, so two events with the same name are still separate.
    /// </summary>
    private static GlobalEvent Ev(string name) => EngineLoop.NewAsset<GlobalEvent>(e => e.name = name);

    /// <summary>Inspector wiring: a listener behaviour that routes each global event to a handler.</summary>
    private static void Wire(params (GlobalEvent ev, UnityAction<GlobalEventInfo> response)[] routes)
    {
        // The host starts inactive, so the listener list is set before the behaviour is enabled;
        // switching it on then puts the listeners in effect.
        var host = new GameObject("Listeners");
        host.SetActive(false);
        var listeners = routes.Select(r =>
        {
            var l = new GlobalEventListener { Event = r.ev };
            l.Response.AddListener(r.response);
            return l;
        }).ToList();
        Set(host.AddComponent<GlobalEventListenerBehaviour>(), "_listeners", listeners);
        host.SetActive(true);
    }


    /// <summary>
    /// Each tier needs 10 points to go up and carries a sprite named after its multiplier, such as
    /// x2, so the shown image identifies the active tier.
    /// </summary>
    private static ComboMultiplier Tier(int multiplier) => Asset<ComboMultiplier>(
        ("Multiplier", multiplier), ("PointsToUpgrade", 10), ("MultiplierAmountSprite", new Sprite { name = "x" + multiplier }));

    /// <summary>
    /// Holds every object of one combo scene. Its field initializers create the tiers, the events
    /// and the max-combo value before ComboScene wires them.
    /// </summary>
    private class Combo
    {
        public ComboManager Manager;
        public ComboPointsCounter Counter;
        public HUDCombo Hud;
        public ComboMultiplier X1 = Tier(1), X2 = Tier(2);
        public GlobalEvent Contribution = Ev("contribution"), Up = Ev("up"), Down = Ev("down"), Hit = Ev("hit"),
            Finish = Ev("finish"), Points = Ev("points"), Max = Ev("max");
        public IntReactiveScriptable MaxCombo = Asset<IntReactiveScriptable>();
        /// <summary>
        /// A streak of 2 to 5 hits rates as good and is worth 30 points.
        /// </summary>
        public ComboHitMessage Good = new ComboHitMessage { Range = new RangeValue(2, 5), ScorePoints = 30, MessageSprite = new Sprite { name = "good" } };
    }

    private static Combo ComboScene()
    {
        var c = new Combo();
        // The manager gets x1 then x2 and raises a separate event for each kind of change the HUD
        // reacts to.
        c.Manager = Scene<ComboManager>(("_comboMultipliers", new List<ComboMultiplier> { c.X1, c.X2 }),
            ("_comboHitMessage", new List<ComboHitMessage> { c.Good }), ("_onComboMultiplayerUpgrade", c.Up),
            ("_onComboMultiplayerDowngrade", c.Down), ("_onComboHitChange", c.Hit), ("_onComboHitFinish", c.Finish),
            ("_onCurrentPointsInMultiplierChange", c.Points), ("_onComboIsMaximized", c.Max), ("_maxCombo", c.MaxCombo));
        c.Counter = Make<ComboPointsCounter>();
        // One contribution worth 6 that also counts a hit. Two of them give 12 points, past the 10
        // needed, so x1 becomes x2 with 12 − 10 = 2 left on the slider.
        Set(c.Counter, "_comboContribution", new List<ComboContribution>
        {
            Asset<ComboContribution>(("ContributionValue", 6), ("CountHit", true), ("Event", c.Contribution))
        });

        c.Hud = Make<HUDCombo>();
        Set(c.Hud, "_comboSlider", Make<Slider>());
        Set(c.Hud, "_multiplierAmountImg", Make<Image>());
        Set(c.Hud, "_multiplierAmountBigImg", Make<Image>());
        Set(c.Hud, "_comboMultiplierAnimator", Make<Animator>());
        Set(c.Hud, "_hitCountParent", new GameObject("HitCount", typeof(RectTransform)));
        Set(c.Hud, "_hitCountAnimator", Make<Animator>());
        Set(c.Hud, "_hitCountTxt", Make<Text>());
        Set(c.Hud, "_hitRewardParent", new GameObject("Reward"));
        Set(c.Hud, "_hitRewardAnimator", Make<Animator>());
        Set(c.Hud, "_hitRewardTxt", Make<Text>());
        Set(c.Hud, "_hitRewardImg", Make<Image>());
        // The HUD starts from the x1 tier.
        Set(c.Hud, "_initialComboMultiplier", c.X1);

        // The contribution event feeds the manager and each manager event reaches its HUD handler,
        // so the test only has to call the counter.
        Wire((c.Contribution, c.Manager.DoComboContribution), (c.Up, c.Hud.OnComboMultiplierUpgrade),
            (c.Down, c.Hud.OnComboMultiplierDowngrade), (c.Hit, c.Hud.OnComboHitChange),
            (c.Finish, c.Hud.OnComboHitFinish), (c.Points, c.Hud.OnCurrentPointsInMultiplierChange),
            (c.Max, c.Hud.OnComboIsMaximized));
        // One step enables the listeners and runs start-up before the test acts.
        EngineLoop.Step();
        return c;
    }

    /// <summary>
    /// These helpers read HUD state through its private fields.
    /// </summary>
    private static string Shown(HUDCombo hud, string field) => ((Text)Get(hud, field)).text;
    private static Slider SliderOf(HUDCombo hud) => (Slider)Get(hud, "_comboSlider");
    private static Sprite TierShown(HUDCombo hud) => ((Image)Get(hud, "_multiplierAmountImg")).sprite;

    [Fact]
    public void ComboMeterCountsHitsClimbsTiersDrainsAndResets()
    {
        var c = ComboScene();

        c.Counter.DoContribution(0);
        c.Counter.DoContribution(0);

        // Two hits show a count of 2 and raise the max combo to 2.
        Assert.Equal("2", Shown(c.Hud, "_hitCountTxt"));
        Assert.True(((GameObject)Get(c.Hud, "_hitCountParent")).activeSelf);
        Assert.Same(c.X2.MultiplierAmountSprite, TierShown(c.Hud));
        Assert.Equal(2f, SliderOf(c.Hud).value);
        Assert.True(((Animator)Get(c.Hud, "_comboMultiplierAnimator")).GetBool("Shine"));
        Assert.Equal(2, c.MaxCombo.Value);

        // Idle for 5 s: the streak ends with its rating, the points drain and the tier drops back.
        EngineLoop.Run(7.5f);
        // A streak of 2 lies in the good range of 2 to 5, so the reward text reads 30.
        Assert.Equal("30", Shown(c.Hud, "_hitRewardTxt"));
        Assert.Equal("0", Shown(c.Hud, "_hitCountTxt"));
        Assert.Same(c.X1.MultiplierAmountSprite, TierShown(c.Hud));
        // After dropping to x1, the slider reads between 8 and 9 of that tier's 10 points.
        Assert.InRange(SliderOf(c.Hud).value, 8f, 9f);

        // Hero damage resets the meter (the level environment calls this on OnDamageTaken).
        c.Manager.ResetComboMultiplier();
        // The reset empties the current points at once.
        Assert.Equal(0f, SliderOf(c.Hud).value);
    }

    [Fact]
    public void ScoreCreditsTheStrikerTimesTheMultiplierSplitsComboRewardsAndShowsIt()
    {
        GlobalEvent doScore = Ev("doScore"), scoreChange = Ev("scoreChange"), up = Ev("up"), finish = Ev("finish");
        var score = Asset<LongReactiveScriptable>();
        var final = Asset<LongReactiveScriptable>();
        var maxCombo = Asset<IntReactiveScriptable>();
        var kills = Asset<IntReactiveScriptable>();
        // In the final score each combo hit is worth 100 and each enemy kill 50.
        var manager = Scene<ScoreManager>(("_onScoreChange", scoreChange), ("_currentScore", score), ("_finalScore", final),
            ("_maxComboValue", maxCombo), ("_currentEnemiesKilled", kills), ("_pointsByComboHit", 100), ("_pointsByEnemy", 50));
        var popup = EngineLoop.NewPrefab("PixelText", typeof(TextMesh), typeof(PixelTextMesh));
        var small = new Font { name = "small" };
        // Deltas from 1 to 50 use the small font, and pop-ups come from a spawn source built on
        // the PixelText prefab.
        var hud = Scene<HUDScore>(("_pixelTextSpawnSource", EngineLoop.NewAsset<SingleSpawnSource>(s => s.SetPrefab(popup))),
            ("_scoreText", Make<Text>()), ("_enemyPointsFont", new List<EnemyPointsFont> { new EnemyPointsFont { Range = new RangeValue(1, 50), Font = small } }));
        Wire((doScore, manager.OnDoScore), (up, manager.OnComboChange), (finish, manager.OnComboHitFinish), (scoreChange, hud.GetScoreByGlobalInfo));
        var enemy = Scene<ScorePointsCounter>(("_pointContribution", new List<ScoreContribution>
        {
            Asset<ScoreContribution>(("ContributionValue", 10), ("Event", doScore))
        }));
        enemy.transform.position = new Vector3(3f, 1f, 0f);
        var hero = new GameObject("Hero");
        // The striker's fantasy name keys the per-origin score table.
        Set(hero.AddComponent<BaseProfile>(), "_fantasyName", "RacketBoy");

        // Raising the combo-change event with the x2 tier sets the multiplier before any points
        // are scored.
        up.Trigger(Tier(2));
        // The damage info names the hero, so the next contribution is credited to RacketBoy.
        enemy.SetFromId(DamageInfo.CreateDamageInfo(1, hero));
        // 10 base points times multiplier 2 give 20. They go to the score, to the hero's total and
        // to a pop-up at the enemy's position.
        enemy.DoContribution(0);

        Assert.Equal(20L, score.Value);
        Assert.Equal(20L, manager.PointsByOrigin["RacketBoy"]);
        var shown = Object.FindObjectOfType<PixelTextMesh>().GetComponent<TextMesh>();
        Assert.Equal(("20", small), (shown.text, shown.font));
        Assert.Equal(new Vector3(3f, 1f, 0f), shown.transform.position);

        // A hit reward of 30 is split among 1 contributor + multiplier 2, then multiplied: 30 / 3 * 2.
        finish.Trigger(new ComboHitMessage { ScorePoints = 30 });
        // 30 / 3 * 2 = 20 added to the earlier 20 gives 40.
        Assert.Equal(40L, score.Value);
        EngineLoop.Run(1f);
        // After a second the HUD shows the score padded to nine digits.
        Assert.Equal("000000040", ((Text)Get(hud, "_scoreText")).text);

        maxCombo.SetValue(3);
        kills.SetValue(2);
        // 40 + 3 max-combo hits × 100 + 2 kills × 50 = 440.
        manager.CalcFinalScore();
        Assert.Equal(40L + 3 * 100 + 2 * 50, final.Value);
    }

    [Fact]
    public void ScoreTextEffectPopsTheDeltaInItsRangeStyleAndGoesAway()
    {
        // The prefab has a main text and a child shadow text, and with the timer on the instance
        // removes itself.
        var prefab = EngineLoop.NewPrefab("ScoreText");
        var shadow = new GameObject("Shadow", typeof(MeshRenderer), typeof(TextMesh));
        shadow.transform.SetParent(prefab.transform);
        prefab.AddComponent<MeshRenderer>();
        prefab.AddComponent<TextMesh>();
        var effect = prefab.AddComponent<ScoreTextEffect>();
        Set(effect, "_shadow", shadow.GetComponent<TextMesh>());
        Set(effect, "_useTimer", true);
        // One style covers deltas from 0 to 100: red, font size 32.
        Set(effect, "_configs", new List<ScoreTextConfig> { new ScoreTextConfig { ValueRange = new RangeValue(0, 100), Color = Color.red, FontSize = 32 } });

        var popped = Object.Instantiate(effect);
        // A delta of 20 is in range, so both texts read 20, and the instance moves to the event's
        // x and y.
        popped.Configure(new ScoreChangeEvent { DeltaValue = 20, Position = new Vector3(3f, 1f, 5f) });

        var text = popped.GetComponent<TextMesh>();
        // The main text's size of 160 is the configured 32 times 5.
        Assert.Equal(("20", 160, Color.red), (text.text, text.fontSize, text.color));
        Assert.Equal("20", popped.GetComponentsInChildren<TextMesh>()[1].text);
        // Only x and y are compared; z is left unchecked.
        Assert.Equal(new Vector2(3f, 1f), (Vector2)popped.transform.position);
        EngineLoop.Run(1.1f);
        // After 1.1 s the object is destroyed, which Unity's overloaded == reports as null.
        Assert.True(popped == null);
    }

    private static EnemyBase Enemy(string id)
    {
        // The enemy stays inactive while its 1 hp and its id are set, so both are present when it
        // activates.
        var enemy = new GameObject(id);
        enemy.SetActive(false);
        Set(enemy.AddComponent<DamageableBehaviour>(), "_maxHp", 1);
        Set(enemy.AddComponent<BaseProfile>(), "_id", id);
        var enemyBase = enemy.AddComponent<EnemyBase>();
        enemy.SetActive(true);
        return enemyBase;
    }

    /// <summary>
    /// One damage point with no source, enough to kill a 1 hp enemy.
    /// </summary>
    private static void Kill(EnemyBase enemy) => enemy.GetDamageableBehaviour().ProcessDamageLogic(DamageInfo.CreateDamageInfo(1));

    private class Missions
    {
        /// <summary>
        /// Completes after 2 kills of enemies whose id is slime; the bat does not count.
        /// </summary>
        public ObserverEnemiesKillCondition Kills = Asset<ObserverEnemiesKillCondition>(("_targetValue", 2), ("_observerEnemiesId", new List<string> { "slime" }));
        /// <summary>
        /// A plain condition that the tests switch on and off.
        /// </summary>
        public GameCondition Flag = Asset<GameCondition>();
        public MissionDefinition KillSlimes, KeepFlag;
        public GameLevelInformation Level;
        public ReactiveSavedGame Save;
        public MissionManager Manager;
        public List<MissionDefinition> Completed = new List<MissionDefinition>(), Failed = new List<MissionDefinition>();
    }

    private static Missions MissionScene()
    {
        var m = new Missions();
        // KillSlimes reports only on completion; KeepFlag, below, reports on both completion and
        // failure.
        m.KillSlimes = Asset<MissionDefinition>(("Conditions", new GameCondition[] { m.Kills }), ("_observerOnCompleted", true),
            ("DisplayName", new LocalizedString { mTerm = "MISSION/SLIMES" }), ("IconSprite", new Sprite { name = "slime" }));
        m.KeepFlag = Asset<MissionDefinition>(("Conditions", new GameCondition[] { m.Flag }), ("_observerOnCompleted", true), ("_obserrverOnFailed", true));
        m.Level = Asset<GameLevelInformation>(("Missions", new[] { m.KillSlimes, m.KeepFlag }));
        // The level's story save comes from the layout helper, and adding the level to its saved
        // levels later turns a new level into a replay.
        m.Save = LevelLayout.StorySave(m.Level);
        Scene<EnemyManager>(("_totalEnemiesKilled", Asset<IntReactiveScriptable>()));
        m.Manager = Scene<MissionManager>(("LevelMissions", Asset<CurrentLevelMissions>(("_save", m.Save))));
        // Completed and failed missions are collected in event order.
        m.Manager.OnMissionCompleted.Register(m.Completed.Add);
        m.Manager.OnMissionFailed.Register(m.Failed.Add);
        return m;
    }

    [Fact]
    public void MissionsRunTheFirstOfANewLevelAndAllOfAReplayedOneAndReportTheirResult()
    {
        var m = MissionScene();
        EnemyBase slime1 = Enemy("slime"), bat = Enemy("bat"), slime2 = Enemy("slime");
        // The level has no saved entry yet, so only its first mission runs.
        m.Manager.Setup(m.Level);
        Assert.Equal(new[] { m.KillSlimes }, m.Manager.LevelMissions.CurrentMissions);

        Kill(slime1);
        Kill(bat);
        Assert.Empty(m.Completed);
        // One slime of the two needed counts, and the bat does not, so progress is 0.5.
        Assert.Equal(0.5f, m.KillSlimes.GetProgress());
        Kill(slime2);
        Assert.Equal(new[] { m.KillSlimes }, m.Completed);

        // Replayed level: every mission runs, and a condition that turns back fails its mission.
        m.Save.Value.TryGetCurrentStorySave(out var story);
        // Listing the level as saved makes the next setup a replay.
        story.SavedLevels.Add(new SavedGameLevel { LevelUID = m.Level.UID });
        // Turning the manager off and on before the second Setup restarts it in the same scene.
        m.Manager.gameObject.SetActive(false);
        m.Manager.gameObject.SetActive(true);
        m.Manager.Setup(m.Level);
        // Flag on completes KeepFlag, and flag off again fails it, so it lands in both lists.
        m.Flag.SetValue(true);
        m.Flag.SetValue(false);
        Assert.Equal(new[] { m.KillSlimes, m.KeepFlag }, m.Manager.LevelMissions.CurrentMissions);
        Assert.Equal(new[] { m.KillSlimes, m.KeepFlag }, m.Completed);
        Assert.Equal(new[] { m.KeepFlag }, m.Failed);
        // The mission database finds a mission by its UID.
        Assert.Same(m.KeepFlag, Asset<MissionDataBase>(("Missions", new[] { m.KillSlimes, m.KeepFlag })).FindMissionByUID(m.KeepFlag.UID));
    }

    /// <summary>
    /// Distinct sprites let the banner tests tell the RB, completed and lost backgrounds apart; the
    /// completed icon reuses Done.
    /// </summary>
    private static readonly Sprite RbBackground = new Sprite { name = "rb" }, Done = new Sprite { name = "done" }, Lost = new Sprite { name = "lost" };

    private static LevelMissionBannerStatus BannerPrefab()
    {
        // Each visual part is a child image, and the RB flag defaults to true, so a fresh banner
        // shows the RB background.
        var prefab = EngineLoop.NewPrefab("Banner");
        Image Part(string name)
        {
            var part = new GameObject(name, typeof(RectTransform));
            part.transform.SetParent(prefab.transform);
            return part.AddComponent<Image>();
        }
        var banner = prefab.AddComponent<LevelMissionBannerStatus>();
        Set(banner, "_worldObject", prefab.AddComponent<WorldObject>());
        Set(banner, "_backgroundRender", Part("Background"));
        Set(banner, "_breakBackgroundRender", Part("Break"));
        Set(banner, "_barEffectRender", Part("Bar"));
        Set(banner, "_iconRender", Part("Icon"));
        Set(banner, "_nameLocalize", Part("Name").gameObject.AddComponent<Localize>());
        Set(banner, "_player1WithRB", Asset<BoolReactiveScriptable>(("_defaultValue", true)));
        Set(banner, "_rbBackground", RbBackground);
        Set(banner, "_completedBackground", Done);
        Set(banner, "_completedIcon", Done);
        Set(banner, "_lostBackground", Lost);
        return banner;
    }

    private static Sprite Background(LevelMissionBannerStatus b) => ((Image)Get(b, "_backgroundRender")).sprite;

    [Fact]
    public void HudMissionsShowsOneBannerAtATimePerMissionEventWithNameIconAndState()
    {
        var m = MissionScene();
        m.Save.Value.TryGetCurrentStorySave(out var story);
        story.SavedLevels.Add(new SavedGameLevel { LevelUID = m.Level.UID });
        // The level is marked played before setup, so both missions run.
        m.Manager.Setup(m.Level);
        var parent = new GameObject("Banners");
        var hud = Scene<HUDMissions>(("_currentLevelMissions", m.Manager.LevelMissions),
            ("_missionBannerStatusPrefab", BannerPrefab()), ("_missionBannerStatusParent", parent.transform));
        hud.Setup();

        // Two slime kills complete the first mission, and the flag going on then off completes and
        // then fails the second: three mission events in all.
        Kill(Enemy("slime"));
        Kill(Enemy("slime"));
        m.Flag.SetValue(true);
        m.Flag.SetValue(false);
        EngineLoop.Step();

        var first = parent.GetComponentInChildren<LevelMissionBannerStatus>();
        // Only one banner exists although three events were raised.
        Assert.Single(parent.GetComponentsInChildren<LevelMissionBannerStatus>());
        Assert.Equal("MISSION/SLIMES", ((Localize)Get(first, "_nameLocalize")).mTerm);
        Assert.Equal("slime", ((Image)Get(first, "_iconRender")).sprite.name);
        Assert.Same(RbBackground, Background(first));
        // Processing the result swaps the RB background for the completed one.
        first.ProcessMissionResult();
        Assert.Same(Done, Background(first));

        // The next banners wait until the shown one is gone; the flag mission, now false, shows as lost.
        first.WorldObject.DestroyThis();
        EngineLoop.Run(0.1f);
        var next = parent.GetComponentInChildren<LevelMissionBannerStatus>();
        Assert.Same(m.KeepFlag, Get(next, "_definition"));
        next.ProcessMissionResult();
        Assert.Same(Lost, Background(next));
        next.WorldObject.DestroyThis();
        EngineLoop.Run(0.1f);
        // A third banner, for the failure event, follows once the second is gone.
        Assert.NotNull(parent.GetComponentInChildren<LevelMissionBannerStatus>());

        // The level popup shows the saved missions' banners in their saved state, and their icons.
        story.SavedLevels[0].Missions.Add(new SavedMission { MissionUID = m.KillSlimes.UID, Completed = true });
        // Two banners for a level whose save lists one completed mission: the first shows it and
        // the unused second is hidden.
        var saved = new List<LevelMissionBannerStatus> { Object.Instantiate(BannerPrefab()), Object.Instantiate(BannerPrefab()) };
        Scene<LevelMissionGroupSaveStateRender>(("_banners", saved), ("_missionDataBase", Asset<MissionDataBase>(("Missions", new[] { m.KillSlimes }))))
            .Setup(story.SavedLevels[0]);
        Assert.Same(Done, Background(saved[0]));
        Assert.False(saved[1].gameObject.activeSelf);
        // One icon per banner slot, each with an animator whose flags are read back below.
        var icons = Enumerable.Range(0, 2).Select(i =>
        {
            var icon = Make<Animator>("Icon").gameObject;
            return Set(icon.AddComponent<LevelMissionBannerIcon>(), "_animatorManager", icon.AddComponent<AnimatorManager>());
        }).ToList();
        Set(Make<LevelMissionGroupIconSaveStateRender>(), "_icons", icons).Setup(story.SavedLevels[0]);
        // The icon for the saved, completed mission stays visible; the second has no mission and
        // gets Hide. FirstTime stays off for a state loaded from the save.
        Assert.Equal(new[] { false, true }, icons.Select(i => i.GetComponent<Animator>().GetBool("Hide")));
        Assert.False(icons[0].GetComponent<Animator>().GetBool("FirstTime"));
    }

    [Fact]
    public void ArcadeStageRunsNoMissions()
    {
        // A full level from the layout helper with one mission, played from a story save that is
        // marked as in arcade mode.
        var game = LevelLayout.Build();
        var flag = Asset<GameCondition>();
        var mission = Asset<MissionDefinition>(("Conditions", new GameCondition[] { flag }), ("_observerOnCompleted", true));
        game.Level.Missions = new[] { mission };
        Set(game.Info.Missions, "_save", game.Save);
        game.Save.Value.TryGetCurrentStorySave(out var story);
        story.ArcadeModeInfo.SessionInfo.InArcadeMode = true;
        LevelMediator.CreateLevel(game.Level);
        // Half a second lets the level environment and its mission manager start before the
        // completion counter is hooked.
        EngineLoop.Run(0.5f);
        int completed = 0;
        Object.FindObjectOfType<MissionManager>().OnMissionCompleted.Register(d => completed++);

        // Setting the flag would complete the mission on a story level, but in arcade mode no
        // mission runs, so the count stays 0.
        flag.SetValue(true);

        Assert.NotNull(Object.FindObjectOfType<GameLevelEnvironment>());
        Assert.Equal(0, completed);
    }
}
