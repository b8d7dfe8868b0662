/*
 * Checks that events raised in a running level reach the analytics recorder with their parameters,
 * and that completed missions unlock Steam achievements through the achievements service. Level()
 * builds a shared two-mission level and stores its goal conditions and level-end action in _goals
 * and _levelEnd, so each achievement test must call it first. Each test then sets goals, calls
 * UpdateCurrenteLevelCompleteInfos on _levelEnd and reads the recorded SteamUserStats calls. The
 * last test swaps spy sources into the composite sources to see which user each service passes
 * when it initialises.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Steamworks;
using UniRx.Async;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.Analytics;
using Xunit;
using static Loader;

public class AnalyticsAndAchievementsTests : Host
{
    [Fact]
    public void EventsTriggeredInALevelReachUnityAnalyticsWithTheirParameters()
    {
        var context = ContextLayout.Services("127.0.0.1", 9);
        var game = LevelLayout.Build(context.Save);
        var buddyUsed = Asset<BuddyInfoAnalyticsInformation>(("DefaultKey", "BuddyUsed"), ("_defaultCurrentLevelInfo", game.Info));
        // These injection flags add the wave, player HP and has-buddy parameters that the asserts
        // below read as "Waves", "Hp" and "HasBuddy"; Set returns its target, so the nested call
        // sets two flags on the same player config.
        Set(Get(buddyUsed, "_defaultLevelParamsConfig"), "InjectWaveInfo", true);
        Set(Set(Get(buddyUsed, "_playerParamsConfig"), "InjectPlayerHp", true), "InjectPlayerHasBuddy", true);
        var missionDone = Asset<MissionInfoAnalyticsInformation>(("DefaultKey", "MissionCompleted"), ("_defaultCurrentLevelInfo", game.Info));
        context.Analytics.AnalyticsInformation = new AnalyticsInformation[] { buddyUsed, missionDone };
        int waves = 0;
        // Counts spawned waves so the test can wait until the first wave exists before triggering,
        // because the "Waves" parameter is read from the level.
        game.WaveSpawned.AfterExecute.Register(info => waves++);
        EngineLoop.Boot();
        EngineLoop.Step();
        // The current save is made only after the loop has booted and stepped once, the same order
        // Level() uses.
        context.Save.Value.SetCurrentSave(context.Save.CreateNewSave("Slot", false));
        LevelMediator.CreateLevel(game.Level);
        EngineLoop.Run(0.5f);
        // The assertion fails if the wave count has not reached 1 within the 5f limit.
        Assert.True(EngineLoop.RunUntil(() => waves == 1, 5f));

        var buddy = new GameObject("Buddy");
        // This profile id is what the "Buddy" parameter is expected to carry.
        Set(buddy.AddComponent<BuddyProfile>(), "_id", "buddy01lvl01");
        buddyUsed.SetHeroController(Object.FindObjectOfType<HeroController>());
        buddyUsed.SetBuddy(buddy.AddComponent<SimpleBuddy>());
        buddyUsed.SelfTrigger();
        // The mission's localized term is expected back unchanged as the "Mission" parameter.
        missionDone.SetMissionDefinition(Asset<MissionDefinition>(("DisplayName", new I2.Loc.LocalizedString { mTerm = "MISSION/NO_DAMAGE" })));
        missionDone.SelfTrigger();

        // ToDictionary throws on a repeated event name, so each of the two events must be recorded
        // exactly once for this line to pass.
        var sent = AnalyticsRecorder.Sent.ToDictionary(e => e.Name, e => e.Data);
        Assert.Equal(game.Level.LevelDataPath, sent["BuddyUsed"]["Level"]);
        // Only the prefix of the wave text is checked, not the wave number that follows it.
        Assert.StartsWith("Wave: ", (string)sent["BuddyUsed"]["Waves"]);
        Assert.Equal("1", sent["BuddyUsed"]["Player"]);
        Assert.Equal("3", sent["BuddyUsed"]["Hp"]);
        // "False" is expected here even though a buddy component was passed to SetBuddy above.
        Assert.Equal("False", sent["BuddyUsed"]["HasBuddy"]);
        Assert.Equal("buddy01lvl01", sent["BuddyUsed"]["Buddy"]);
        Assert.Equal(game.Level.LevelDataPath, sent["MissionCompleted"]["Level"]);
        Assert.Equal("MISSION/NO_DAMAGE", sent["MissionCompleted"]["Mission"]);
    }

    /// <summary>
    /// Both fields stay null until Level() runs; the achievement tests read them after calling it.
    /// </summary>
    private GameCondition[] _goals;
    private SaveGameAction _levelEnd;

    // A level with two missions mapped to achievements by the level's LevelMissionAchievementHelper.
    private AchievementsService Level()
    {
        var context = ContextLayout.Services("127.0.0.1", 9);
        // One condition per mission: setting _goals[0] completes the mission mapped to
        // ACH_NO_DAMAGE, and _goals[1] the one mapped to ACH_ALL_ORBS.
        _goals = new[] { Asset<GameCondition>(), Asset<GameCondition>() };
        var missions = Array.ConvertAll(_goals, g => Asset<MissionDefinition>(("Conditions", new[] { g })));
        Set(context.FirstLevel, "Missions", missions);
        var info = LevelLayout.CurrentInfo();
        info.LevelInfos = context.FirstLevel;
        Set(info.Missions, "_currentMissions", missions);
        // These keys must match the AchievementKey values in the mission configs below for a
        // completed mission to find its event.
        context.Achievements.Events = new[] { Asset<AchievementsEvent>(("DefaultKey", "ACH_NO_DAMAGE")), Asset<AchievementsEvent>(("DefaultKey", "ACH_ALL_ORBS")) };
        var helper = Make<LevelMissionAchievementHelper>();
        Set(helper, "_currentLevelInfo", info);
        Set(helper, "_genericMissionAchievementsEvent", Asset<AchievementsEvent>());
        // The helper's config types are non-public nested types, so the lists are handled as plain
        // IList and their items are built by reflection.
        var configs = (IList)Get(helper, "_configs");
        var level = Config("LevelMissionAchievementLevelConfig", ("GameLevelInformation", context.FirstLevel));
        // The list is created from the field's own declared type so that it can be assigned back
        // to MissionsConfigs.
        var keys = (IList)Activator.CreateInstance(level.GetType().GetField("MissionsConfigs").FieldType);
        keys.Add(Config("LevelMissionAchievementMissionsConfig", ("MissionDefinition", missions[0]), ("AchievementKey", "ACH_NO_DAMAGE")));
        keys.Add(Config("LevelMissionAchievementMissionsConfig", ("MissionDefinition", missions[1]), ("AchievementKey", "ACH_ALL_ORBS")));
        configs.Add(Set(level, "MissionsConfigs", keys));
        // This save action ends the level; its UpdateCurrenteLevelCompleteInfos call is what the
        // tests use to report completed missions.
        _levelEnd = Asset<SaveGameAction>(("_saveGame", context.Save), ("_currentInfos", info), ("_levelDataBase", context.Levels),
            ("_missionDataBase", context.Missions));
        EngineLoop.Boot();
        EngineLoop.Step();
        context.Save.Value.SetCurrentSave(context.Save.CreateNewSave("Slot", false));
        return AchievementsService.Instance;
    }

    private static object Config(string type, params (string field, object value)[] fields)
    {
        // GetNestedType returns null for an unknown type name, and Activator.CreateInstance then
        // throws, so a misspelt name fails the test here.
        var config = Activator.CreateInstance(typeof(LevelMissionAchievementHelper).GetNestedType(type, BindingFlags.NonPublic));
        foreach (var (field, value) in fields)
            Set(config, field, value);
        return config;
    }

    [Fact]
    public void ACompletedMissionUnlocksItsSteamAchievementAndClearAllClearsIt()
    {
        // Steam is marked as up before the level is built, so the first completion can already
        // reach Steam.
        SteamManager.HostSetInitialized(true);
        var service = Level();
        // Only the second goal is met, so exactly one achievement is expected, set once and then
        // stored.
        _goals[1].SetValue(true);
        _levelEnd.UpdateCurrenteLevelCompleteInfos();
        Assert.Equal(new[] { "ACH_ALL_ORBS" }, SteamUserStats.Unlocked);
        Assert.Equal(new[] { "SetAchievement(ACH_ALL_ORBS)", "StoreStats()" }, SteamUserStats.Calls);

        service.ClearAllAchievements();
        Assert.Empty(SteamUserStats.Unlocked);
        Assert.Contains("ClearAchievement(ACH_ALL_ORBS)", SteamUserStats.Calls);
        // Clearing also ends with a StoreStats call.
        Assert.Equal("StoreStats()", SteamUserStats.Calls.Last());
    }

    [Fact]
    public void WithoutSteamTheSourceWaitsAndInitialisesOnTheFirstEventAfterSteamComesUp()
    {
        Level();
        _goals[0].SetValue(true);
        _levelEnd.UpdateCurrenteLevelCompleteInfos();
        // With Steam not marked as initialised, completing a mission makes no Steam call at all.
        Assert.Empty(SteamUserStats.Calls);

        SteamManager.HostSetInitialized(true);
        _goals[1].SetValue(true);
        _levelEnd.UpdateCurrenteLevelCompleteInfos();
        // Only ACH_ALL_ORBS is expected after Steam comes up: the ACH_NO_DAMAGE completion from
        // before is not sent again.
        Assert.Equal(new[] { "ACH_ALL_ORBS" }, SteamUserStats.Unlocked);
    }

    /// <summary>
    /// Spy sources that keep the user passed to Initialize; processing and clearing do nothing and
    /// complete at once.
    /// </summary>
    private class AnalyticsUserSpy : IAnalyticsSource
    {
        public AnalyticsUser User;
        public override void Initialize(AnalyticsUser user) => User = user;
        public override UniTask Process(AnalyticsInformation information) => UniTask.CompletedTask;
    }

    private class AchievementsUserSpy : IAchievementsSource
    {
        public AchievementsBaseUser User;
        public override void Initialize(AchievementsBaseUser user) => User = user;
        public override UniTask Process(AchievementsEvent achievementsEvent) => UniTask.CompletedTask;
        public override UniTask Clear(AchievementsEvent achievementsEvent) => UniTask.CompletedTask;
    }

    [Fact]
    public void BothServicesInitialiseTheirSourcesWithTheDeviceUserOfTheSession()
    {
        Level();
        var analytics = AnalyticsService.Instance.gameObject.AddComponent<AnalyticsUserSpy>();
        // Replacing Sources leaves the spy as the only source of each composite.
        AnalyticsService.Instance.GetComponent<CompositeAnalyticsSource>().Sources = new IAnalyticsSource[] { analytics };
        var achievements = AchievementsService.Instance.gameObject.AddComponent<AchievementsUserSpy>();
        AchievementsService.Instance.GetComponent<CompositeAchievementsSource>().Sources = new IAchievementsSource[] { achievements };

        // Initialisation is run again so that the newly set spies receive a user.
        AnalyticsService.RefreshInitialize();
        AchievementsService.RefreshInitialize();

        Assert.Equal(SystemInfo.deviceUniqueIdentifier, analytics.User.ID);
        Assert.Equal(Application.platform, analytics.User.Platform);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, achievements.User.ID);
    }
}
