using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Loader;

/// <summary>
/// A normal level and a boss level laid out as the project holds them (its scenes, prefabs and assets are not
/// in the repo): the "GameLevel" scene (camera, LevelMediator, LevelBuilder, level limits, enemy and bullet
/// managers), the environment prefabs LevelBuilder instantiates with their managers, the hero prefabs, a wave of
/// two enemies that shoot balls on the level timeline, and a boss. Shared by the tests and the example.
/// </summary>
public static class LevelLayout
{
    /// <summary>What a laid-out game holds: the shared assets and the two levels.</summary>
    public sealed class Game
    {
        public ReactiveSavedGame Save;
        public CurrentLevelInfo Info;
        public GameLevelInformation Level, BossLevel;
        public GameLevelData LevelData;
        public BossLevelData BossLevelData;
        public WaveData Wave;
        public GlobalEvent WaveSpawned, WaveUnspawned;
        public BoolReactiveScriptable CanDropIn, CanRevive;
        public IntReactiveScriptable PlayerThatCanRevive;
    }

    /// <summary>
    /// Lays out the game's levels and registers the "GameLevel" scene. The save is the game's (DataService.Save)
    /// when given; otherwise a minimum save with a story slot selected is made here.
    /// </summary>
    public static Game Build(ReactiveSavedGame save = null, int hoverLoops = 1)
    {
        GameLayout.Layers();
        var game = new Game { Info = CurrentInfo(), CanDropIn = Asset<BoolReactiveScriptable>(), CanRevive = Asset<BoolReactiveScriptable>() };
        game.PlayerThatCanRevive = Asset<IntReactiveScriptable>();
        game.WaveSpawned = Asset<GlobalEvent>();
        game.WaveUnspawned = Asset<GlobalEvent>();
        game.Wave = TwoShooters(hoverLoops);
        game.LevelData = Asset<GameLevelData>(("LevelBackground", Prefab(new GameObject("Background")).AddComponent<LevelBackground>()),
            ("Waves", Timeline(new WaveSpawnInfo { StartTime = 0.5f, BlockTime = true, WaveData = game.Wave, OnSpawnWave = game.WaveSpawned, OnUnSpawnWave = game.WaveUnspawned })));
        game.Level = LevelInfo("Set1", game.LevelData);
        game.BossLevelData = Asset<BossLevelData>(("Bosses", new List<BossEnemy> { Boss() }));
        game.BossLevel = LevelInfo("Boss1", game.BossLevelData);
        game.Save = StorySave(game.Level, save);
        RegisterScene(game);
        return game;
    }

    /// <summary>A built object turned into a prefab (an asset that Instantiate copies).</summary>
    public static GameObject Prefab(GameObject built)
    {
        built.transform.SetParent(EngineLoop.NewPrefab("Prefabs").transform, false);
        return built;
    }

    /// <summary>
    /// The save with a story slot selected (character 0), as the level reads it: the given save (a new slot is
    /// added when none is selected) or the minimum save made here.
    /// </summary>
    public static ReactiveSavedGame StorySave(GameLevelInformation first, ReactiveSavedGame save = null)
    {
        save = save ?? Asset<ReactiveSavedGame>(("LastGameLevel", first), ("FirstGameLevel", first), ("Player1WithRb", Asset<BoolReactiveScriptable>()));
        if (save.Value.TryGetCurrentStorySave(out _))
            return save;
        var story = global::StorySave.Build("Slot", first);
        story.Player1Infos.CurrentCharacter = 0;
        save.Value.Saves.Add(story);
        save.Value.SetCurrentSave(story);
        return save;
    }

    public static CurrentLevelInfo CurrentInfo() => Asset<CurrentLevelInfo>(
        ("SetNameRSC", Asset<StringReactiveScriptable>()), ("WorldNameRSC", Asset<StringReactiveScriptable>()),
        ("CurrentFinalScore", Asset<LongReactiveScriptable>()), ("CurrentScore", Asset<LongReactiveScriptable>()),
        ("CurrentMaxCombo", Asset<IntReactiveScriptable>()), ("CurrentRacketCount", Asset<IntReactiveScriptable>()),
        ("TotalEnemiesKilled", Asset<IntReactiveScriptable>()), ("CanSpawnBullets", Asset<BoolReactiveScriptable>(("_defaultValue", true))),
        ("RacketBoyStatistics", Asset<HeroLevelStatistics>()), ("RacketGirlStatistics", Asset<HeroLevelStatistics>()),
        ("Missions", Asset<CurrentLevelMissions>()));

    /// <summary>Level information whose data Resources serves under "Game/GameLevel/" + path.</summary>
    public static GameLevelInformation LevelInfo(string path, BaseLevelData data)
    {
        var info = Asset<GameLevelInformation>(("LevelDataPath", path), ("SetNameKey", path), ("WorldName", "World1"));
        data.Infos = info;
        EngineLoop.AddResource(LevelBuilderDefinitions.GameLevelsFolder + path, data);
        return info;
    }

    /// <summary>A wave group whose timeline entries are loaded as Unity loads them (OnAfterDeserialize).</summary>
    public static WaveGroup Timeline(params WaveSpawnInfo[] waves)
    {
        foreach (var wave in waves)
            wave.OnAfterDeserialize();
        return Asset<WaveGroup>(("Waves", new List<WaveSpawnInfo>(waves)));
    }

    /// <summary>A straight path through the given points (relative to where the walker starts).</summary>
    public static PathCurve Path(params Vector3[] points) => Asset<PathCurve>(("_points", points));

    public static TilePathCurve Walk(PathCurve curve, float speed, float inDelay = 0f, int loops = 1) => new TilePathCurve
    {
        MoveConfig = new MoveWalkerParameter { Curve = curve, CurrentSpeed = speed, LoopCount = loops, Delay = new CurveDelay(inDelay, 0f, true) }
    };

    /// <summary>
    /// Two shooters that fly in from the right to (3, 1.5) and (3, -1.5), hover there about 3 s (half a second more
    /// for each extra hover loop), then fly off to the right.
    /// </summary>
    public static WaveData TwoShooters(int hoverLoops = 1)
    {
        var source = Asset<SingleSpawnSource>(("_prefab", ShooterEnemy()));
        WaveTile Tile(float y) => new WaveTile
        {
            Source = source,
            TilePosition = new Vector3(3f, y, 0f),
            EntryPath = Walk(Path(Vector3.zero, new Vector3(-4f, 0f, 0f)), 4f),
            MidPath = Walk(Path(Vector3.zero, new Vector3(0f, 0.25f, 0f), Vector3.zero), 1f, 2.5f, hoverLoops),
            EndPath = Walk(Path(Vector3.zero, new Vector3(8f, 0f, 0f)), 4f)
        };
        var wave = Asset<WaveData>(("Tiles", new[] { Tile(1.5f), Tile(-1.5f) }));
        wave.name = "TwoShooters";
        return wave;
    }

    /// <summary>An enemy on a wave path that shoots a ball to the left every 2 s and dies from one hit.</summary>
    public static GameObject ShooterEnemy()
    {
        var enemy = Prefab(new GameObject("Shooter"));
        enemy.layer = GameLayout.Enemy;
        var shots = new GameObject("Shots");
        shots.transform.SetParent(enemy.transform, false);
        var pattern = new GameObject("Left");
        pattern.transform.SetParent(shots.transform, false);
        shots.AddComponent<EnemyShotSpawner>();
        var ball = new BulletSpawner { Source = Asset<SingleSpawnSource>(("_prefab", Ball())) };
        Set(pattern.AddComponent<BulletPatternDirection>(), "_direction", Vector3.left);
        Set(pattern.GetComponent<BulletPatternDirection>(), "_bullets", new List<BulletSpawnInfo> { new BulletSpawnInfo { _bullet = ball, _forceOneFrame = true } });
        enemy.AddComponent<Rigidbody2D>().gravityScale = 0f;
        enemy.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
        Set(enemy.AddComponent<BaseProfile>(), "_id", "Shooter");
        Set(enemy.AddComponent<DamageableBehaviour>(), "_maxHp", 1);
        enemy.AddComponent<PathWalker>();
        enemy.AddComponent<PathEventReader>();
        var shooter = enemy.AddComponent<EnemyShooter>();
        Set(shooter, "_attackByAnimation", false);
        Set(shooter, "_atkOnlyOnScreen", false);
        Set(shooter, "_attackInLoop", true);
        Set(shooter, "_minDelayBetweenAttack", 2f);
        Set(shooter, "_poolUID", "Shooter");
        enemy.AddComponent<WaveObject>();
        return enemy;
    }

    /// <summary>
    /// A ball that flies at 3 units/s, hurts a hero it touches and can be struck back; its collision damage to enemies
    /// is off until the host's wiring turns it on when a hero strikes it.
    /// </summary>
    public static GameObject Ball()
    {
        var ball = Prefab(new GameObject("Ball"));
        ball.layer = GameLayout.Ball;
        ball.AddComponent<Rigidbody2D>().gravityScale = 0f;
        ball.AddComponent<CircleCollider2D>().radius = 0.1f;
        ball.AddComponent<StrikeBehaviour>();
        var bullet = Set(ball.AddComponent<BulletBall>(), "_speed", new LimitedFloat(3f, float.MaxValue, 3f));
        Set(bullet, "_poolUID", "Ball");
        Set(ball.AddComponent<DamageCircleTrigger>(), "_layer", (LayerMask)(1 << GameLayout.Hero));
        var struck = Set(ball.AddComponent<DamageOnCollisionBehaviour>(), "_layerToDoDamage", (LayerMask)(1 << GameLayout.Enemy));
        Set(Set(struck, "_damage", 1), "_attackType", AttackType.Player);
        return ball;
    }

    /// <summary>A hero prefab (GameLayout's hero, reading the save) as PlayerManager creates it.</summary>
    public static GameObject HeroPrefab(string player, ReactiveSavedGame save)
    {
        var hero = GameLayout.HeroObject(player);
        Set(hero.GetComponent<BuddyOwner>(), "_save", save);
        Set(hero.GetComponent<BuddyOwner>(), "_player1HasBuddy", Asset<GameCondition>());
        return Prefab(hero.gameObject);
    }

    /// <summary>A boss with one body piece and 3 HP that moves up and down on the right while it has HP.</summary>
    public static BossEnemy Boss(string name = "Boss")
    {
        var boss = Prefab(new GameObject(name));
        boss.layer = GameLayout.Enemy;
        var body = new GameObject("Body");
        body.transform.SetParent(boss.transform, false);
        var managers = new GameObject("Managers");
        managers.transform.SetParent(boss.transform, false);
        body.AddComponent<SpriteRenderer>();
        body.AddComponent<BoxCollider2D>().size = Vector2.one;
        var shared = Set(boss.AddComponent<SharedDamageableBehaviour>(), "_maxHp", 3);
        Set(body.AddComponent<TransferDamageableBehaviour>(), "_damageableBehavioursToTransfer", new List<DamageableBehaviour> { shared });
        body.AddComponent<BossBodyPiece>();
        managers.AddComponent<BossRoutineManager>();
        managers.AddComponent<BossMoveManager>();
        managers.AddComponent<BossSpriteManager>();
        managers.AddComponent<BossEventManager>();
        managers.AddComponent<BossWaveManager>();
        boss.AddComponent<Animator>();
        boss.AddComponent<AnimatorManager>();
        var enemy = boss.AddComponent<BossEnemy>();
        enemy.BossName = name;
        Set(enemy, "_enable", true);
        Set(enemy, "_states", new List<BossState> { State(0f, 100f, Routine(Move(0.75f, 0.7f, 1f), Move(0.75f, 0.3f, 1f))) });
        return enemy;
    }

    public static BossRoutine Routine(params BossAction[] actions)
        => Asset<BossRoutine>(("Actions", actions.Select(x => new BossActionEntry { Action = x }).ToList()));

    /// <summary>A state for an HP percent band whose routines have the default priority.</summary>
    public static BossState State(float min, float max, params BossRoutine[] routines) => new BossState
    {
        ConditionRange = new RangeValue(min, max),
        Routines = routines.Select(x => new RoutineEntry { Routine = x, Priority = new Priority() }).ToList()
    };

    /// <summary>A move of the boss to a viewport point.</summary>
    public static BossMoveAction Move(float x, float y, float seconds)
        => Asset<BossMoveAction>(("_moveConfig", new BossMoveConfig { ViewPortTargetPosition = new Vector2(x, y), Duration = seconds }));

    /// <summary>The managers every stage has, as children of its environment prefab.</summary>
    private static T Environment<T>(Game game) where T : BaseLevelEnvironment
    {
        var root = Prefab(new GameObject(typeof(T).Name));
        GameObject Child(string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(root.transform, false);
            return child;
        }
        var players = Child("PlayerManager").AddComponent<PlayerManager>();
        var combo = Child("ComboManager").AddComponent<ComboManager>();
        var score = Child("ScoreManager").AddComponent<ScoreManager>();
        var missions = Child("MissionManager").AddComponent<MissionManager>();
        var progress = typeof(T) == typeof(GameLevelEnvironment) ? Child("TimeProgress").AddComponent<GameTimeProgressController>() : null;
        var bosses = typeof(T) == typeof(BossLevelEnvironment) ? Child("BossManager").AddComponent<BossManager>() : null;

        Set(players, "_racketBoyPrefab", HeroPrefab("P1", game.Save));
        Set(players, "_racketGirlPrefab", HeroPrefab("P2", game.Save));
        Set(players, "_save", game.Save);
        players.AnyPlayerAlive = Asset<BoolReactiveScriptable>();
        players.P1IsRacketBoy = Asset<BoolReactiveScriptable>();
        players.OnGameFinish = Asset<BoolReactiveScriptable>();
        players.CanDropIn = game.CanDropIn;
        players.CanRevive = game.CanRevive;
        players.PlayerThatCanRevive = game.PlayerThatCanRevive;
        players._playersDropInPosition = new List<Vector3> { new Vector3(-3f, 1f, 0f), new Vector3(-3f, -1f, 0f) };

        Set(combo, "_comboMultipliers", new List<ComboMultiplier> { Asset<ComboMultiplier>(("Multiplier", 1), ("PointsToUpgrade", 10)) });
        foreach (var field in new[] { "_onComboMultiplayerDowngrade", "_onComboMultiplayerUpgrade", "_onComboHitChange", "_onComboHitFinish", "_onCurrentPointsInMultiplierChange", "_onComboIsMaximized" })
            Set(combo, field, Asset<GlobalEvent>());
        Set(combo, "_maxCombo", game.Info.CurrentMaxCombo);

        Set(score, "_onDoScore", Asset<GlobalEvent>());
        Set(score, "_onScoreChange", Asset<GlobalEvent>());
        Set(score, "_currentScore", game.Info.CurrentScore);
        Set(score, "_finalScore", game.Info.CurrentFinalScore);
        Set(score, "_maxComboValue", game.Info.CurrentMaxCombo);
        Set(score, "_currentEnemiesKilled", game.Info.TotalEnemiesKilled);
        Set(score, "_pointsByEnemy", 100);
        Set(score, "_pointsByComboHit", 10);
        missions.LevelMissions = game.Info.Missions;

        var environment = root.AddComponent<T>();
        Set(environment, "_save", game.Save);
        environment.PlayerManager = players;
        environment.ComboManager = combo;
        environment.ScoreManager = score;
        environment.MissionManager = missions;
        if (environment is GameLevelEnvironment level)
            level.TimeProgress = progress;
        if (environment is BossLevelEnvironment boss)
            boss.BossManager = bosses;
        return environment;
    }

    /// <summary>Registers the "GameLevel" scene as the project holds it.</summary>
    public static void RegisterScene(Game game)
    {
        var level = Environment<GameLevelEnvironment>(game);
        var boss = Environment<BossLevelEnvironment>(game);
        EngineLoop.RegisterScene(LevelBuilderDefinitions.GameScene, () =>
        {
            GameLayout.MainCamera();
            Set(Make<EnemyManager>(), "_totalEnemiesKilled", game.Info.TotalEnemiesKilled);
            Set(Make<BulletManager>(), "_canSpawnBulletsRS", game.Info.CanSpawnBullets);
            var limits = Make<AutoCorrectLevelLimits>();
            limits.P1InitialPosition = new GameObject("P1Start").transform;
            limits.P1InitialPosition.position = new Vector3(-3f, 0f, 0f);
            limits.P2InitialPosition = new GameObject("P2Start").transform;
            limits.P2InitialPosition.position = new Vector3(-3f, -2f, 0f);
            var builder = Make<LevelBuilder>();
            Set(builder, "_defaultLevelEnvironment", level);
            Set(builder, "_arcadeLevelEnvironment", level);
            Set(builder, "_defaultBossEnvironment", boss);
            Set(builder, "_arcadeBossEnvironment", boss);
            Set(builder, "_currentInfos", game.Info);
            Set(builder, "_save", game.Save);
            Set(Make<LevelMediator>(), "_levelToTest", game.Level);
            Hud(game);
        });
    }

    /// <summary>The in-game HUD: hero HP bars, drop-in prompts, missions, score and the boss presentation.</summary>
    private static void Hud(Game game)
    {
        var root = new GameObject("HUD", typeof(RectTransform));
        root.AddComponent<Canvas>();
        GameObject Part(string name, Transform parent = null)
        {
            var part = new GameObject(name, typeof(RectTransform));
            part.transform.SetParent(parent ?? root.transform, false);
            return part;
        }
        var bar = Prefab(new GameObject("HpBar", typeof(RectTransform)));
        bar.AddComponent<CanvasGroup>();
        Set(bar.AddComponent<HUDHpFollowBehaviour>(), "_hpSlider", Part("Hp", bar.transform).AddComponent<UnityEngine.UI.Slider>());
        var players = Part("Players").AddComponent<HUDPlayer>();
        Set(players, "_racketBoyHealthPrefab", bar);
        Set(players, "_racketGirlHealthPrefab", bar);
        Set(players, "_dropInAndReviveAnimator", Part("DropIn").AddComponent<AnimatorManager>());
        Set(players, "_dropInGameObject", Part("Join"));
        Set(players, "_p1ReviveGameObject", Part("ReviveP1"));
        Set(players, "_p2ReviveGameObject", Part("ReviveP2"));
        players.CanDropIn = game.CanDropIn;
        players.CanRevive = game.CanRevive;
        players.PlayerThatCanRevive = game.PlayerThatCanRevive;
        HudLayout.Parts(players, root.transform);
        var missions = Set(Part("Missions").AddComponent<HUDMissions>(), "_currentLevelMissions", game.Info.Missions);
        var score = Set(Part("Score").AddComponent<HUDScore>(), "_scoreText", Part("ScoreText").AddComponent<UnityEngine.UI.Text>());
        var boss = Part("Boss").AddComponent<HUDBoss>();
        Set(boss, "_bossInfoGroup", Part("BossInfo"));
        Set(boss, "_bossLife", Part("BossLife").AddComponent<UnityEngine.UI.Slider>());
        Set(boss, "_bossName", Part("BossName").AddComponent<UnityEngine.UI.Text>());
        Set(boss, "_bossIcon", Part("BossIcon").AddComponent<UnityEngine.UI.Image>());
        var hud = root.AddComponent<HUDMediator>();
        Set(hud, "_hudPlayer", players);
        Set(hud, "_hudMissions", missions);
        Set(hud, "_hudScore", score);
        Set(hud, "_hudBoss", boss);
    }
}
