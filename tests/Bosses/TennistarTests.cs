/*
 * Tests the Tennistar boss by building it from code, shooting balls at it and reading the event
 * names it raises, the positions it reaches and the scores it shows. Tennistar assembles the boss
 * with its racket, trigger zones, hit points, animators and one attributes config, then hooks
 * three boss events to the shared _heard list. Each test first steps the engine once so the boss
 * starts up, then calls OnFinishServe to let it play. After that, balls from Ball drive the boss,
 * and the test calls animation-step methods such as MoveToTeleportPoint itself.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static Loader;

public class TennistarTests : Host
{
    /// <summary>
    /// Event names in the order the boss raised them, so a test can assert the whole sequence at
    /// once.
    /// </summary>
    private readonly List<string> _heard = new List<string>();

    /// <summary>
    /// Creates a named child of parent with one component; passing false to SetParent keeps 'at' as
    /// the local offset from the parent.
    /// </summary>
    private static T Part<T>(GameObject parent, string name, Vector3 at = default) where T : Component
    {
        var part = new GameObject(name);
        part.transform.SetParent(parent.transform, false);
        part.transform.localPosition = at;
        return part.AddComponent<T>();
    }

    private static TriggerBoxRegion Zone(GameObject parent, string name, Vector3 at, Vector2 size)
    {
        var zone = Part<BoxCollider2D>(parent, name, at);
        zone.size = size;
        // 1 << layer turns the Ball layer index into its single LayerMask bit, so the zone reacts
        // only to balls.
        return Set(zone.gameObject.AddComponent<TriggerBoxRegion>(), "_layer", (LayerMask)(1 << GameLayout.Ball));
    }

    /// <summary>Tennistar on the right edge, facing left, as its prefab holds it; its hp comes to OnDamageTaken.</summary>
    private TennistarController Tennistar(TennistarController.AttributesInfo attributes)
    {
        var boss = new GameObject("Tennistar");
        // Components added to an inactive object do not wake until it is activated, so every field
        // below is set before the controller first runs.
        boss.SetActive(false);
        boss.transform.position = new Vector3(6f, 0f, 0f);
        boss.AddComponent<Rigidbody2D>().gravityScale = 0f;
        Set(boss.AddComponent<Motor2D>(), "_speed", new Vector2(3f, 3f));
        boss.AddComponent<FollowTargetPositionBehaviour>();
        var racket = Part<BoxCollider2D>(boss, "Racket", new Vector3(-0.3f, 0f, 0f));
        racket.size = new Vector2(0.8f, 0.8f);
        var strike = Set(racket.gameObject.AddComponent<TriggerBoxRegion>(), "_layer", (LayerMask)(1 << GameLayout.Ball));
        var swing = racket.gameObject.AddComponent<RacketBehaviour>();
        Set(swing, "_strikeCollider", strike);
        Set(swing, "_owner", boss);
        Set(swing, "_pivot", boss.transform);
        var hp = Set(boss.AddComponent<SharedDamageableBehaviour>(), "_maxHp", 3);
        var tennistar = boss.AddComponent<TennistarController>();
        // With the boss at x = 6, the defense zone spans world x 0 to 6 and the attack zone spans
        // x -12 to -6, which reaches the hero at x = -6.
        Set(tennistar, "_defenseZoneColliderRegion", Zone(boss, "Defense", new Vector3(-3f, 0f, 0f), new Vector2(6f, 10f)));
        Set(tennistar, "_attackZoneColliderRegion", Zone(boss, "Attack", new Vector3(-9f, 0f, 0f), new Vector2(6f, 10f)));
        Set(tennistar, "_sharedDamageableBehaviour", hp);
        Set(tennistar, "_serveBulletPatternCone", Part<BulletPatternCone>(boss, "Serve"));
        Set(tennistar, "_tennistarScoreTextMesh", Part<TextMesh>(boss, "TennistarScore"));
        Set(tennistar, "_playerScoreTextMesh", Part<TextMesh>(boss, "PlayerScore"));
        foreach (var animator in new[] { "_animatorManager", "_hairAnimatorManager", "_tennistarScreenPointsAnimator" })
        {
            Part<Animator>(boss, animator);
            Set(tennistar, animator, boss.transform.Find(animator).gameObject.AddComponent<AnimatorManager>());
        }
        Set(tennistar, "_initTeleportClip", new AnimationClip { length = 0.1f });
        Set(tennistar, "_finishTeleportClip", new AnimationClip { length = 0.1f });
        Set(tennistar, "_playerWallTransferDamageableBehaviour", Part<TransferDamageableBehaviour>(boss, "PlayerWall"));
        Set(tennistar, "_bossRepeatServeBallAction", Asset<BossRepeatAction>());
        foreach (var flag in new[] { "_canProcessResultEvent", "_winPongResult", "_canEnterDefenseModeEvent", "_canServeBallEvent", "_canAttackEvent", "_takeLastDamageEvent" })
            Set(tennistar, flag, Asset<BooleanGlobalEvent>());
        Set(tennistar, "_onExitDefenseModeEvent", Asset<GlobalEvent>());
        // A single config covering hp 1 to 3 means the given attributes hold for the whole fight,
        // since max hp is 3.
        Set(tennistar, "_attributesConfigs", new List<TennistarController.ChangeAttributesConfig>
        {
            new TennistarController.ChangeAttributesConfig { HpRange = new RangeIntValue { Min = 1, Max = 3 }, AttributesInfo = attributes }
        });
        boss.SetActive(true);
        ((UnityEvent<DamageInfo>)hp.OnDamageTaken.GetUnityEvent()).AddListener(tennistar.OnDamageTaken);
        tennistar.OnUseRacket.Register(() => _heard.Add("racket"));
        tennistar.OnTired.Register(() => _heard.Add("tired"));
        tennistar.OnUseTeleport.Register(() => _heard.Add("teleport"));
        return tennistar;
    }

    /// <summary>
    /// Spawns the level's ball, fires it along direction and returns its body, so tests can read
    /// its velocity after a swing.
    /// </summary>
    private static Rigidbody2D Ball(Vector3 at, Vector2 direction)
    {
        var ball = Object.Instantiate(LevelLayout.Ball(), at, Quaternion.identity).GetComponent<BulletBall>();
        ball.Shot(direction);
        return ball.Body;
    }

    [Fact]
    public void Tennistar_AfterItsServe_MovesToWhereEachBallWillCross_SwingsItBack_AndTiresAfterTwoSwings()
    {
        GameLayout.MainCamera();
        GameLayout.HeroObject(position: new Vector3(-6f, 0f, 0f));
        // RacketNumberToTurnTired = 2 means the second swing should be followed by the tired
        // event.
        var tennistar = Tennistar(new TennistarController.AttributesInfo { MoveSpeed = 3f, DefenseRacketCooldown = 0.3f, ServeBallNumber = 2, CanTired = true, RacketNumberToTurnTired = 2, TiredDuration = 1f });
        EngineLoop.Step();
        // ServeBallNumber from the attributes becomes the repeat count of the serve action.
        Assert.Equal(2, ((BossRepeatAction)Get(tennistar, "_bossRepeatServeBallAction")).ExecutionNumber);
        // Called directly in place of the end of the serve animation, so the boss can enter its
        // defense phase.
        tennistar.OnFinishServe();

        var first = Ball(new Vector3(0f, -2f, 0f), new Vector2(1f, 0.2f));
        Assert.True(EngineLoop.RunUntil(() => _heard.Count == 1, 3f));
        // The ball starts at (0, -2) with slope 0.2 and crosses the boss's x = 6 at y = -2 + 0.2 *
        // 6 = -0.8, which is where the boss should wait.
        Assert.Equal(-0.8f, tennistar.transform.position.y, 1);
        var second = Ball(new Vector3(3f, 1f, 0f), new Vector2(1f, -0.2f));
        EngineLoop.Run(0.1f);
        // A negative x velocity means the racket sent the first ball back toward the hero.
        Assert.True(first.velocity.x < 0f);
        Assert.True(EngineLoop.RunUntil(() => _heard.Count == 2, 3f));
        // The second ball starts at (3, 1) with slope -0.2 and crosses x = 6 at y = 1 - 0.2 * 3 =
        // 0.4.
        Assert.Equal(0.4f, tennistar.transform.position.y, 1);
        EngineLoop.Run(0.1f);
        Assert.True(second.velocity.x < 0f);
        // Two swings followed by tired, with no teleport, since walking at speed 3 was fast
        // enough.
        Assert.Equal(new[] { "racket", "racket", "tired" }, _heard);
    }

    [Fact]
    public void Tennistar_TeleportsToABallItCannotWalkTo_CountsBothScoresUp_AndItsHeadShotEndsIt()
    {
        GameLayout.MainCamera();
        var hero = GameLayout.HeroObject(position: new Vector3(-6f, 0f, 0f));
        // At MoveSpeed 0.5 the boss cannot walk about 1 unit in time, so it has to use its one
        // teleport.
        var tennistar = Tennistar(new TennistarController.AttributesInfo { MoveSpeed = 0.5f, TeleportNumber = 1 });
        EngineLoop.Step();
        tennistar.OnFinishServe();

        // Slope 0.3 / 1.5 = 0.2 from (4.4, 0.7) gives y = 0.7 + 0.2 * 1.6 = 1.02 at x = 6.
        Ball(new Vector3(4.4f, 0.7f, 0f), new Vector2(1.5f, 0.3f));
        Assert.True(EngineLoop.RunUntil(() => _heard.Contains("teleport"), 1f));
        // The two teleport steps are called in order by hand; the boss should stand at the
        // crossing point only after both.
        tennistar.MoveToTeleportPoint();
        tennistar.FinishTeleport();
        Assert.Equal(1f, tennistar.transform.position.y, 1);

        var points = ((AnimatorManager)Get(tennistar, "_tennistarScreenPointsAnimator")).GetComponent<Animator>();
        // Hurting the hero scores a point for Tennistar and sets only the TennistarPoint flag.
        hero.GetDamageableBehaviour().ProcessDamageLogic(DamageInfo.CreateDamageInfo(1));
        Assert.Equal("1", ((TextMesh)Get(tennistar, "_tennistarScoreTextMesh")).text);
        Assert.True(points.GetBool("TennistarPoint") && !points.GetBool("HeroesPoint"));
        var hp = tennistar.GetComponent<SharedDamageableBehaviour>();
        // Hurting the boss scores for the player, so after these two hits both score texts read 1.
        hp.ProcessDamageLogic(DamageInfo.CreateDamageInfo(1));
        Assert.Equal("1", ((TextMesh)Get(tennistar, "_playerScoreTextMesh")).text);
        Assert.True(points.GetBool("HeroesPoint"));

        var head = Make<WorldObject>("Head");
        head.gameObject.AddComponent<TennistarHeadShot>();
        EngineLoop.Step();
        // Destroying the head-shot object should kill the boss, even though it still has 2 of its
        // 3 hp.
        head.DestroyThis();
        Assert.True(hp.IsDie);
    }
}
