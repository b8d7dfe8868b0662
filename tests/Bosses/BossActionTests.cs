/*
 * Tests that run boss actions as routines on an instantiated boss through BossKit, then advance
 * frames with EngineLoop and check what the actions left behind: entries in the shared log,
 * transforms, colliders, colours, camera position, FMOD instances, hero state, HUD text and the
 * active scene. Each test builds its own boss, so no state is carried between them apart from what
 * each test creates. A routine's completion is read from the Func<bool> that Execute returns, and
 * a main routine can be cut short with SkipMainRoutine.
 */
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static BossKit;
using static LevelLayout;
using static Loader;

public class BossActionTests : Host
{
    /// <summary>
    /// Filled by the Mark actions of the running test; xUnit creates a new test-class instance for
    /// each test, so the list always starts empty.
    /// </summary>
    private readonly List<string> _log = new List<string>();

    private BossAction Mark(string name) => BossKit.Mark(_log, name);

    /// <summary>
    /// Gives the boss's Animator one 0.3 s clip per requested state name, so actions that play
    /// those animations find them. It then instantiates the boss so the test works on a copy rather
    /// than on the prefab.
    /// </summary>
    private static BossEnemy NewBoss(params string[] states)
    {
        var boss = Boss();
        boss.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
        {
            animationClips = states.Select(x => new AnimationClip { name = x, length = 0.3f }).ToArray()
        };
        return Object.Instantiate(boss);
    }

    [Fact]
    public void FlowActions_RunInTheirOrder_StopOtherRoutines_AndASkipEndsTheRoutineEarly()
    {
        var boss = NewBoss();
        var go = Asset<GlobalEvent>();
        var yes = Asset<BooleanGlobalEvent>();
        // Makes the conditional action below take its "yes" branch.
        yes.ActiveState();
        var roar = new AnimatorFrameEvents { EventKey = "Roar", Events = new VoidGameEvent() };
        roar.Events.Register(() => _log.Add("roar"));
        Set(boss.EventManager, "_events", new List<AnimatorFrameEvents> { roar });
        // An async routine that loops up to 1000 times, logging "tick" on each pass until
        // something stops it; it is the routine the stop-all action is expected to halt.
        var ticking = Routine(Mark("tick"));
        ticking.Synchronism = new BossRoutineSynchronism { Async = true, LoopCount = 1000 };
        boss.RoutineManager.Execute(ticking, boss, null);

        var done = Execute(boss, false,
            Asset<BossDoNothingAction>(),
            Asset<BossExecuteListAction>(("Actions", new List<BossAction> { Mark("list1"), Mark("list2") })),
            Asset<BossRepeatAction>(("ExecutionNumber", 2), ("ActionToRepeat",
                Asset<BossExecuteRandomAction>(("Actions", new List<BossAction> { Mark("x"), Mark("y") }), ("CanSortRepeatAction", false)))),
            Asset<BossConditionalAction>(("_event", yes), ("_onIsTrueAction", Mark("yes")), ("_onIsFalseAction", Mark("no"))),
            Asset<BossStopAllRoutinesAction>(),
            Asset<BossEventTriggerAction>(("EventKey", "Roar")),
            WaitFor(go),
            Mark("after"));
        // The main routine is now blocked on WaitFor(go), so after one second every action before
        // it has run; the tick count is taken here and must not grow over the next half second.
        EngineLoop.Run(1f);
        int ticks = _log.Count(x => x == "tick");
        EngineLoop.Run(0.5f);

        Assert.False(done());
        Assert.Equal(ticks, _log.Count(x => x == "tick"));
        var flow = _log.Where(x => x != "tick").ToList();
        // The repeat runs the random choice twice and, with CanSortRepeatAction false, the test
        // expects x and y once each, in either order. Entries 2 and 3 are therefore sorted before
        // the comparison, while the rest must match exactly, and "no" must never appear.
        Assert.Equal(new[] { "list1", "list2", "x", "y", "yes", "roar" }, flow.Take(2).Concat(flow.Skip(2).Take(2).OrderBy(x => x)).Concat(flow.Skip(4)));
        go.SelfTrigger();
        EngineLoop.Run(0.1f);
        Assert.True(done());
        Assert.Equal("after", _log.Last());

        // Nobody raises this event, so the routine would wait forever; skipping the main routine
        // ends it at once and still logs "late", because a Mark logs even when it is skipped
        // before it starts.
        var skipped = Execute(boss, false, WaitFor(Asset<GlobalEvent>()), Mark("late"));
        EngineLoop.Run(0.2f);
        boss.RoutineManager.SkipMainRoutine(boss);
        Assert.True(skipped());
        Assert.Equal("late", _log.Last());
    }

    [Fact]
    public void BodyActions_TeleportMoveTurnTintAndGuardTheBoss_AndASkippedMoveLandsAtOnce()
    {
        GameLayout.MainCamera();
        // The teleport-in action plays LuchanukiTeleportInAnim, so that state must exist on the
        // boss's Animator.
        var boss = NewBoss("Idle", "LuchanukiTeleportInAnim");
        var body = boss.GetComponentInChildren<BossBodyPiece>();
        var done = Execute(boss, false,
            Asset<BossTeleportAction>(("_justTeleportIn", true), ("_useFixedPosition", true), ("_fixedPosition", new Vector3(-2f, 1f, 0f))),
            Move(0.5f, 0.5f, 0.5f),
            Asset<BossSetRotationAction>(("_rotation", 90f)),
            Asset<BossPieceMoveAction>(("_config", new BossPieceMoveConfig { Names = new List<string> { "Body" }, ViewPortTargetPosition = new Vector2(0.5f, 0.8f), Duration = 0.2f })),
            Asset<BossSetColisionAction>(("_enabled", false)),
            Asset<BossSetTakeDamageAction>(("_damageEnable", false)),
            Asset<BossChangeColorAction>(("_color", Color.red), ("_delay", 0.2f)));
        // The fixed-position teleport has already taken effect inside Execute, before any frame
        // has run.
        Assert.Equal(new Vector3(-2f, 1f, 0f), boss.transform.position);
        Assert.True(boss.AnimatorManager.IsPlaying("LuchanukiTeleportInAnim"));
        Assert.True(EngineLoop.RunUntil(done, 2f));

        // The move to viewport (0.5, 0.5) puts the boss at the world origin, the centre of the
        // main camera's view.
        Assert.Equal(0f, boss.transform.position.magnitude, 3);
        // Viewport y 0.8 on a view spanning -5 to 5 gives -5 + 0.8 × 10 = 3, which is where the
        // body piece must end up.
        Assert.Equal(0f, Vector3.Distance(new Vector3(0f, 3f, 0f), body.transform.position), 3);
        Assert.Equal(90f, boss.transform.eulerAngles.z, 2);
        Assert.False(body.GetComponent<Collider2D>().enabled);
        // Disabling damage shows up as the shared damageable being immortal.
        Assert.True(boss.SharedDamageable.Immortal);
        Assert.Equal(Color.red, body.GetComponent<SpriteRenderer>().color);

        var move = Execute(boss, false, Move(0.25f, 0.5f, 5f));
        EngineLoop.Run(0.1f);
        boss.RoutineManager.SkipMainRoutine(boss);
        Assert.True(move());
        // The move was skipped 0.1 s into its 5 s, so the skip must land the boss on its end point
        // at once. The expected x, -16/9 × 5 / 2 ≈ -4.444, is a quarter of the way across a 16:9
        // view of half-height 5 centred on 0.
        Assert.Equal(-16f / 9f * 5f / 2f, boss.transform.position.x, 3);
    }

    [Fact]
    public void StageActions_ShakeTheCameraUntilStopped_AndPlayThenStopSoundsOnTheirBus()
    {
        var camera = GameLayout.MainCamera().transform;
        var shaker = new GameObject("Shake");
        // The object stays inactive while the effected transforms are set, so the CameraShake is
        // not awakened before its list is in place.
        shaker.SetActive(false);
        Set(shaker.AddComponent<CameraShake>(), "_effectedObjects", new List<Transform> { camera });
        shaker.SetActive(true);
        var boss = NewBoss();
        var bus = Asset<SoundBus>();

        // The shake action does not finish on its own; it ends only once the stop action has run.
        var shaking = Execute(boss, false, Asset<BossCameraShakeAction>(("_shakeAmplitude", 0.5f)));
        EngineLoop.Run(0.3f);
        Assert.NotEqual(new Vector3(0f, 0f, -10f), camera.position);
        // The stop runs as an async routine so that it executes alongside the still-running main
        // routine.
        Execute(boss, true, Asset<BossStopCameraShakeAction>());
        EngineLoop.Run(0.1f);
        Assert.True(shaking());
        // Once the shake has stopped, the camera must be back at exactly its starting point, (0,
        // 0, -10).
        Assert.Equal(new Vector3(0f, 0f, -10f), camera.position);

        var sound = new PlaySoundConfig { Event = "event:/Boss/Roar", Bus = bus };
        Assert.True(EngineLoop.RunUntil(Execute(boss, false, Asset<BossPlaySound>(("SoundEvents", new List<PlaySoundConfig> { sound }))), 1f));
        // The last FMOD instance created is taken to be the one the play action started.
        var roar = RuntimeManager.CreatedInstances.Last();
        roar.getPath(out var path);
        roar.getPlaybackState(out var playing);
        Assert.Equal(("event:/Boss/Roar", PLAYBACK_STATE.PLAYING), (path, playing));
        // Changing the state of the bus that the sound was played on must stop the instance.
        Assert.True(EngineLoop.RunUntil(Execute(boss, false, Asset<BossChangeSoundBusState>(("Bus", bus))), 1f));
        roar.getPlaybackState(out var stopped);
        Assert.Equal(PLAYBACK_STATE.STOPPED, stopped);
    }

    [Fact]
    public void PlayerActions_HoldTheHeroesInACinematic_WalkThemToAPoint_AndTheGlobalEventsReachHeroesHudAndScenes()
    {
        GameLayout.MainCamera();
        var hero = GameLayout.HeroObject(position: new Vector3(-3f, 0f, 0f));
        var boss = NewBoss();
        var states = new List<HeroController.HeroState>();
        // Records every state change, so the test can check that the hero went through exactly one
        // Cinematic state and one Normal state, in that order.
        hero.OnChageState.Register(x => states.Add(x.State));

        var done = Execute(boss, false, Asset<BossForcePlayerCinematicState>(),
            Asset<BossForcePlayerMoveToPosition>(("_moveToPercentScreen", new Vector2(0.5f, 0.5f))), Asset<BossForcePlayerExitCinematicState>());
        Assert.True(EngineLoop.RunUntil(done, 5f));
        Assert.Equal(new[] { HeroController.HeroState.Cinematic, HeroController.HeroState.Normal }, states);
        // Screen point (0.5, 0.5) is the world origin, so the hero has walked about 3 units from x
        // = -3 and stopped within 0.1 of the origin.
        Assert.True(hero.transform.position.magnitude <= 0.1f);

        // This global-event action switches the hero's state as soon as it is triggered, without
        // any boss routine.
        Asset<ForcePlayerStateAction>(("_targetState", HeroController.HeroState.Cinematic)).SelfTrigger();
        Assert.Equal(HeroController.HeroState.Cinematic, hero.State);

        // HUDEnemyHp gets every field that the show action writes to, which are set here by
        // reflection.
        var hp = Make<HUDEnemyHp>();
        Set(hp, "_enemyHpInfoGroup", new GameObject("Info"));
        Set(hp, "_lifeSlider", Make<Slider>());
        Set(hp, "_enemyName", Make<Text>());
        Set(hp, "_enemyIcon", Make<Image>());
        var enemy = Object.Instantiate(ShooterEnemy()).GetComponent<EnemyShooter>();
        Set(enemy.Profile, "_fantasyName", "Gunner");
        var show = Asset<ShowHUDEnemyHpAction>();
        show.Setup(enemy);
        show.SelfTrigger();
        // The HUD shows the enemy's fantasy name in capitals.
        Assert.Equal("GUNNER", ((Text)Get(hp, "_enemyName")).text);

        // Registers "Map" as a loadable scene so that the change-scene action has a target.
        EngineLoop.RegisterScene("Map", () => { });
        var endGame = Asset<EndGameAction>(("_saveGame", StorySave(Asset<GameLevelInformation>())), ("_targetScene", Asset<ChangeSceneAction>(("_sceneName", "Map"))));
        endGame.SelfTrigger();
        // One frame is enough for the scene change to take effect.
        EngineLoop.Step();
        Assert.Equal("Map", SceneManager.GetActiveScene().name);
    }
}
