/*
 * Builds the data assets the game's services point at and registers a Resources prefab for each
 * service, so that booting the engine finds services with their inspector fields filled. Services
 * first creates the level, mission, orbs and save assets and links them to one another, then
 * builds the data, error-tracker, input, analytics and achievements prefabs and adds each under
 * its own name. GameInputPrefab supplies the input prefab with an event-system child. Because the
 * returned Context holds the same asset instances the prefabs refer to, a test can change or read
 * what the services see.
 */
using Rewired;
using Rewired.Data;
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.EventSystems;
using static Loader;

/// <summary>
/// The game's services as the Unity project holds them: a Resources prefab named after each Singleton that needs
/// inspector data, so that EngineLoop.Boot (GameContextBuilder) creates working services. Services() returns the
/// data assets the prefabs point at, for the host to fill or read.
/// </summary>
public static class ContextLayout
{
    /// <summary>
    /// Holds the asset instances wired into the service prefabs, so a test can reach them without
    /// going through the services.
    /// </summary>
    public sealed class Context
    {
        public ReactiveSavedGame Save;
        public GameLevelInformation FirstLevel, LastLevel;
        public LevelDataBase Levels;
        public MissionDataBase Missions;
        public BoolReactiveScriptable Player1WithRb;
        public UpdateOrbsValue Orbs;
        public GameConditionDataBase Conditions;
        public AnalyticsDataBase Analytics;
        public AchievementsDataBase Achievements;
    }

    /// <summary>Registers the service prefabs; crash reports go to the SMTP server at smtpHost:smtpPort.</summary>
    public static Context Services(string smtpHost, int smtpPort)
    {
        var c = new Context();
        // LastLevel is created first because FirstLevel's NextLevelInfos points at it, which makes
        // a two-level chain from WORLD_1 to WORLD_4.
        c.LastLevel = Asset<GameLevelInformation>(("WorldName", "WORLD_4"), ("SetNameKey", "SET_4"), ("LevelDataPath", "World4/Level4"));
        c.FirstLevel = Asset<GameLevelInformation>(("WorldName", "WORLD_1"), ("SetNameKey", "SET_1"), ("LevelDataPath", "World1/Level1"),
            ("NextLevelInfos", c.LastLevel));
        c.Levels = Asset<LevelDataBase>(("Levels", new[] { c.FirstLevel, c.LastLevel }));
        c.Missions = Asset<MissionDataBase>();
        c.Player1WithRb = Asset<BoolReactiveScriptable>();
        // Each orbs counter is a fresh reactive asset; the mission and level databases are the
        // ones built above.
        c.Orbs = Asset<UpdateOrbsValue>(("MaxOrbs", Asset<IntReactiveScriptable>()), ("CurrentOrbs", Asset<IntReactiveScriptable>()),
            ("CurrentOrbsPercent", Asset<FloatReactiveScriptable>()), ("MissionDataBase", c.Missions), ("LevelDataBase", c.Levels));
        c.Save = Asset<ReactiveSavedGame>(("FirstGameLevel", c.FirstLevel), ("LastGameLevel", c.LastLevel),
            ("Player1WithRb", c.Player1WithRb), ("UpdateOrbsValue", c.Orbs));
        // Save and Orbs refer to each other; Save takes Orbs when created, so the link back from
        // Orbs can only be set once Save exists.
        c.Orbs.Save = c.Save;
        c.Conditions = Asset<GameConditionDataBase>();
        c.Analytics = Asset<AnalyticsDataBase>();
        c.Achievements = Asset<AchievementsDataBase>();

        // The data service gets the same save and condition database as the Context, so writes
        // through the service show in c.Save.
        var data = EngineLoop.NewPrefab("DataService", typeof(DataService)).GetComponent<DataService>();
        data.Save = c.Save;
        data.ConditionDataBase = c.Conditions;
        EngineLoop.AddResource("DataService", data.gameObject);

        var tracker = EngineLoop.NewPrefab("CustomErrorTracker", typeof(CustomErrorTracker)).GetComponent<CustomErrorTracker>();
        // Host and port come from the caller, so a test can point crash reports at its own
        // listener; the sender, recipient and subject are fixed strings.
        Set(tracker, "_smtpAddress", smtpHost);
        Set(tracker, "_smtpPort", smtpPort);
        Set(tracker, "_fromEmail", "skyracket@localhost");
        Set(tracker, "_targetEmail", "crash-reports@localhost");
        Set(tracker, "_subject", "Sky Racket crash report");
        EngineLoop.AddResource("CustomErrorTracker", tracker.gameObject);

        EngineLoop.AddResource("GameInput", GameInputPrefab());

        // One object carries the service, a composite source and a single concrete source; the
        // composite's only source is that concrete one, and the service's private _source is the
        // composite.
        var analytics = EngineLoop.NewPrefab("AnalyticsService", typeof(AnalyticsService), typeof(CompositeAnalyticsSource), typeof(UnityAnalyticsSource));
        analytics.GetComponent<CompositeAnalyticsSource>().Sources = new IAnalyticsSource[] { analytics.GetComponent<UnityAnalyticsSource>() };
        analytics.GetComponent<AnalyticsService>().AnalyticsDataBase = c.Analytics;
        Set(analytics.GetComponent<AnalyticsService>(), "_source", analytics.GetComponent<CompositeAnalyticsSource>());
        EngineLoop.AddResource("AnalyticsService", analytics);

        // Same shape as the analytics prefab: the service reaches its one concrete achievements
        // source through the composite.
        var achievements = EngineLoop.NewPrefab("AchievementsService", typeof(AchievementsService), typeof(CompositeAchievementsSource),
            typeof(SteamAchievementsSource));
        achievements.GetComponent<CompositeAchievementsSource>().Sources = new IAchievementsSource[] { achievements.GetComponent<SteamAchievementsSource>() };
        achievements.GetComponent<AchievementsService>().DataBase = c.Achievements;
        Set(achievements.GetComponent<AchievementsService>(), "_source", achievements.GetComponent<CompositeAchievementsSource>());
        EngineLoop.AddResource("AchievementsService", achievements);
        return c;
    }

    /// <summary>GameInput with Rewired's InputManager and PlayerPrefs data store, and a child EventSystem driven by Rewired.</summary>
    private static GameObject GameInputPrefab()
    {
        // The root starts with no components; the EventSystem child is parented with
        // worldPositionStays false so it keeps a local position of zero.
        var root = EngineLoop.NewPrefab("GameInput");
        var events = EngineLoop.NewPrefab("EventSystem");
        events.transform.SetParent(root.transform, false);
        var eventSystem = events.AddComponent<EventSystem>();
        var module = events.AddComponent<RewiredStandaloneInputModule>();
        // CustomEventSystem is given the EventSystem on the same child object.
        Set(events.AddComponent<CustomEventSystem>(), "_eventSystem", eventSystem);
        var input = root.AddComponent<GameInput>();
        input.InputManager = root.AddComponent<InputManager>();
        input.UserDataStorePlayerPrefs = root.AddComponent<UserDataStore_PlayerPrefs>();
        input.CustomEventSystem = events.GetComponent<CustomEventSystem>();
        // The input module lives on the child while GameInput sits on the root, so it is handed
        // over by its private field.
        Set(input, "_rewiredStandaloneInputModule", module);
        return root;
    }
}
