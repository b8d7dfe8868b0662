/*
 * Drives chasing enemies through simulated time and checks where they stand and which states they
 * report. The constructor builds a camera, a kill counter, a hero and a target for that hero.
 * Walker then gives each enemy a gravity-free body, a motor, walk-to-target and view behaviours,
 * and an aim at that target. OnEnterView forwards the view's enter event to the enemy's own
 * handler. Each test then starts the enemy, steps EngineLoop for set durations, and asserts
 * positions, destruction or the recorded sequence of state names.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static BulletsLayout;

public class EnemyChaseTests : Host
{
    private HeroController _hero;
    /// <summary>
    /// Built from _hero in the constructor, so the aim Walker attaches points at this class's hero.
    /// </summary>
    private GameTarget _target;

    public EnemyChaseTests()
    {
        GameLayout.MainCamera();
        Kills();
        // The hero must exist before Targeted can wrap it, so these two lines stay in this order.
        _hero = Hero();
        _target = Targeted(_hero);
    }

    /// <summary>The walking parts of a chasing enemy: body, motor, walk to target, view of its target and its aim.</summary>
    private ViewTargetBehaviour Walker(EnemyBase enemy, float viewRadius)
    {
        var obj = enemy.gameObject;
        // With gravity off, only the motor and behaviours move the body, so it stays on the x axis
        // that the assertions read.
        obj.AddComponent<Rigidbody2D>().gravityScale = 0f;
        Set(obj.AddComponent<Motor2D>(), "_speed", new Vector2(2f, 2f));
        // Set returns the component it was given, so the view can be both stored on the enemy and
        // returned to the caller for OnEnterView.
        var view = Set(obj.AddComponent<ViewTargetBehaviour>(), "_viewRadius", viewRadius);
        Set(enemy, "_moveToTargetBehaviour", Set(obj.AddComponent<MoveToTargetBehaviour>(), "_moveSpeed", 2f));
        Set(enemy, "_viewTargetBehaviour", view);
        Set(enemy, "_gameTargetAim", Aim(obj, _target));
        return view;
    }

    /// <summary>
    /// The view's event carries the entering transform; the lambda drops it and calls the enemy's
    /// parameterless handler.
    /// </summary>
    private static void OnEnterView(ViewTargetBehaviour view, System.Action action)
        => ((TransformGameEvent)Get(view, "_onEnterViewEvent")).Register(t => action());

    [Fact]
    public void ChaserWalksUpToTheHeroThenChargesAndGoes()
    {
        ViewTargetBehaviour view = null;
        // The chaser's view radius is 1.5, its normal speed 2 and its charge speed 6; the
        // assertions below are worked from these values.
        var chaser = Enemy<EnemyChaser>(new Vector3(4f, 0f, 0f), setup: e =>
        {
            view = Walker(e, 1.5f);
            Set(e, "_spriteRenderer", Part<SpriteRenderer>(e, "Visual"));
            Set(e, "_normalSpeed", 2f);
            Set(e, "_chargeSpeed", 6f);
            Set(e, "_deathTime", 1f);
        });
        OnEnterView(view, chaser.OnEnterViewEvent);

        chaser.StartEnemyRoutine();
        EngineLoop.Run(0.5f);
        // From x = 4 at speed 2, half a second should bring it to about 4 − 2 × 0.5 = 3, inside
        // the 2.8–3.2 range.
        Assert.InRange(chaser.transform.position.x, 2.8f, 3.2f);
        EngineLoop.Run(1f);
        var stopped = chaser.transform.position.x;
        // A further second at full speed would reach x = 1, but it must halt between 1.3 and 1.5,
        // just inside its 1.5 view radius, and then stay still.
        Assert.InRange(stopped, 1.3f, 1.5f);
        EngineLoop.Run(0.2f);
        Assert.Equal(stopped, chaser.transform.position.x);

        // After OnTransformationEnd it moves at the charge speed: 6 × 0.2 = 1.2 units, which falls
        // within the expected 1 to 1.3 units left of where it stopped.
        chaser.OnTransformationEnd();
        EngineLoop.Run(0.2f);
        Assert.InRange(chaser.transform.position.x, stopped - 1.3f, stopped - 1f);
        EngineLoop.Run(0.7f);
        // Unity's overloaded == makes a destroyed object equal null, so this asserts the chaser
        // was destroyed.
        Assert.True(chaser == null);
    }

    [Fact]
    public void SumoWalksOrbitsTelegraphsThenRamsAndPushesTheHero()
    {
        ViewTargetBehaviour view = null;
        var sumo = Enemy<EnemySumo>(new Vector3(4f, 0f, 0f), setup: e =>
        {
            view = Walker(e, 2f);
            var rotate = Set(e.gameObject.AddComponent<RotateBehaviour>(), "_initOnStart", false);
            Set(rotate, "_rotateObjs", new List<Transform> { e.transform });
            Set(rotate, "_rotateMovements", new List<RotateBehaviour.RotateMovement>
            {
                new RotateBehaviour.RotateMovement { RotateMovementDirection = RotateBehaviour.RotateMovementDirection.CLOCKWISE, Speed = 90f, Duration = 10f }
            });
            Set(e, "_rotateBehaviour", rotate);
            Set(e, "_pinBehaviour", e.gameObject.AddComponent<PinBehaviour>());
            Set(e, "_flipBehaviour", Set(e.gameObject.AddComponent<FlipBehaviour>(), "_flipObj", e.transform));
            Set(e, "_takePushBehaviour", e.GetComponent<TakePushBehaviour>() ?? e.gameObject.AddComponent<TakePushBehaviour>());
            Set(e, "_bulletSpawnerOnDie", e.gameObject.AddComponent<BulletSpawnerOnDie>());
            Set(e, "_destroyEffect", e.gameObject.AddComponent<OnDestroyCreateGameObject>());
            Set(e, "_orbitTime", 0.5f);
            Set(e, "_telegraphTime", 0.3f);
            Set(e, "_attackForce", 10f);
            Set(e, "_pushForce", 6f);
            Set(e, "_delayAfterHitPlayer", 0.5f);
            e.gameObject.AddComponent<CircleCollider2D>().radius = 0.4f;
            // The lambda's parameter is the collider that entered the hero-layer circle, not the
            // enemy; it is handed to the sumo's own trigger handler.
            Set(e.gameObject.AddComponent<TriggerCircleRegion>(), "_layer", (LayerMask)(1 << GameLayout.Hero)).OnTrigger.Register(sumo => e.OnTriggerCollider(sumo));
        });
        var states = new List<string>();
        ((StringGameEvent)Get(sumo, "_onStateChange")).Register(states.Add);
        OnEnterView(view, sumo.OnEnterViewEvent);

        // The sumo is started through OnEntryPathFinish rather than StartEnemyRoutine.
        sumo.OnEntryPathFinish();
        EngineLoop.Run(3f);

        Assert.Equal(new[] { "Orbit", "Telegraph", "Attack", "Wait", "Walk" }, states.GetRange(0, 5));
        // The ram must also push the hero left, past x = −0.5.
        Assert.True(_hero.transform.position.x < -0.5f);
    }

    [Fact]
    public void PushedSumoTouchingTheHeroWhileHurtStillRecoversToWalk()
    {
        var sumo = Enemy<EnemySumo>(new Vector3(4f, 0f, 0f), setup: e =>
        {
            Walker(e, 2f);
            Set(e, "_flipBehaviour", Set(e.gameObject.AddComponent<FlipBehaviour>(), "_flipObj", e.transform));
            Set(e, "_recoveryTimeAfterStrike", 0.5f);
        });
        var states = new List<string>();
        ((StringGameEvent)Get(sumo, "_onStateChange")).Register(states.Add);

        // A push of force 1 to the left, from a throwaway GameObject; one step lets it take effect
        // before the hero touches the sumo.
        sumo.OnPush(PushInfo.CreatePushInfo(new GameObject("Ball"), 1f, Vector2.left));
        EngineLoop.Step();
        sumo.OnTriggerCollider(_hero.GetComponent<Collider2D>());
        EngineLoop.Run(1f);

        // Touching the hero while hurt adds no state of its own: within 1 s, and with a 0.5 s
        // recovery, the sequence is only Hurt then Walk.
        Assert.Equal(new[] { "Hurt", "Walk" }, states);
    }
}
