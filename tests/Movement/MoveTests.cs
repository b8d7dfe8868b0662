/*
 * Checks movement behaviours on 2D bodies, with a main camera created in the constructor: keyed
 * custom moves along curves, walking to a target, following on y within a bound, moving through
 * viewport points, and pushing an off-screen body back into view. Move builds a move asset with
 * linear curves. Mover builds an inactive body with a Motor2D so its fields can be set before it
 * wakes.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Loader;

public class MoveTests : Host
{
    /// <summary>
    /// Every test gets the camera, because the viewport targets and screen edges below depend on
    /// it.
    /// </summary>
    public MoveTests() => GameLayout.MainCamera();

    /// <summary>A move asset: speeds from start to final, eased by a straight curve, over the duration.</summary>
    public static CustomMoveInfo Move(Vector2 start, Vector2 final, float duration) => Asset<CustomMoveInfo>(
        ("ConfigSpeedX", new CustomMoveSpeedConfig { StartCurveValue = start.x, FinalCurveValue = final.x }),
        ("ConfigSpeedY", new CustomMoveSpeedConfig { StartCurveValue = start.y, FinalCurveValue = final.y }),
        ("ChangeXSpeedCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f)), ("ChangeYSpeedCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f)),
        ("Duration", duration));

    /// <summary>A body moved by its motor at the given speed.</summary>
    private static T Mover<T>(Vector3 at, float speed = 2f) where T : Component
    {
        var obj = new GameObject(typeof(T).Name);
        obj.SetActive(false);
        obj.transform.position = at;
        obj.AddComponent<Rigidbody2D>().gravityScale = 0f;
        Set(obj.AddComponent<Motor2D>(), "_speed", new Vector2(speed, speed));
        return obj.AddComponent<T>();
    }

    [Fact]
    public void CustomMovePlaysItsKeyedMovesAlongTheirCurvesUntilForcedToStop()
    {
        var body = Make<Rigidbody2D>();
        body.gravityScale = 0f;
        var move = body.gameObject.AddComponent<CustomMoveBehaviour>();
        Set(move, "_stopBodyOnForceFinish", true);
        // "Dash" runs two moves: x speed falls from 4 to 0 over 1 s, and then a constant speed of
        // 1 upward follows for 1 s.
        Set(move, "_customMoveConfigs", new List<CustomMoveConfig>
        {
            new CustomMoveConfig { Key = "Dash", MoveInfos = new List<CustomMoveInfo> { Move(new Vector2(4f, 0f), Vector2.zero, 1f), Move(Vector2.up, Vector2.up, 1f) } }
        });
        // At 0.5 s the linear curve gives an x speed of 2, and halving it gives the expected 1.
        move.SetXModifySpeed(0.5f);
        EngineLoop.Step();

        move.StartMoveLogic("Dash");
        EngineLoop.Run(0.5f);
        Assert.Equal(1f, body.velocity.x, 1);
        EngineLoop.Run(0.6f);
        // At 1.1 s the first move has ended and the upward move is running.
        Assert.Equal(Vector2.up, body.velocity);

        // Because _stopBodyOnForceFinish is set, forcing a stop zeroes the velocity at once.
        move.ForceStopMove();
        Assert.Equal(Vector2.zero, body.velocity);
    }

    [Fact]
    public void MoveToTargetWalksToItsTargetAndStopsThere()
    {
        var target = new GameObject("Target").transform;
        target.position = new Vector3(3.01f, 0f, 0f);
        var move = Mover<MoveToTargetBehaviour>(Vector3.zero);
        Set(move, "_target", target);
        Set(move, "_moveSpeed", 2f);
        Set(move, "_initOnStart", true);
        move.gameObject.SetActive(true);

        EngineLoop.Run(1f);
        // Moving at speed 2, the body is near x 2 after 1 s, and after 2 s it has stopped within
        // 0.1 of the target at 3.01.
        Assert.Equal(2f, move.transform.position.x, 1);
        EngineLoop.Run(1f);
        var arrived = move.transform.position.x;
        Assert.InRange(arrived, 2.91f, 3.01f);
        Assert.True(move.GetComponent<Motor2D>().IsStopped());

        // After Stop, moving the target does not move the body.
        move.Stop();
        target.position = Vector3.zero;
        EngineLoop.Run(0.5f);
        Assert.Equal(arrived, move.transform.position.x);
    }

    [Fact]
    public void FollowOnYStaysInsideItsBoundsAndEndsWhenTheTargetGoes()
    {
        var target = new GameObject("Target");
        target.transform.position = new Vector3(5f, 3f, 0f);
        var follow = Mover<FollowTargetPositionBehaviour>(Vector3.zero);
        Set(follow, "_followPositionX", false);
        follow.SetTarget(target);
        follow.gameObject.SetActive(true);
        // The target is at y 3, but the bound caps the follower at y 1, and x stays at 0 because x
        // following is off.
        follow.SetYMaxPosition(1f);

        follow.Follow();
        EngineLoop.Run(1.5f);
        Assert.Equal(0f, follow.transform.position.x);
        Assert.Equal(1f, follow.transform.position.y, 1);

        // Deactivating the target ends the follow within 0.2 s.
        target.SetActive(false);
        EngineLoop.Run(0.2f);
        Assert.False(follow.IsFollow);
    }

    [Fact]
    public void MoveToScreenPointGoesThroughItsViewportPointsTellingEachArrival()
    {
        var move = Make<MoveToScreenPoint>();
        var arrive = new VoidGameEvent();
        int arrivals = 0;
        arrive.Register(() => arrivals++);
        // With the test camera, viewport x 1 maps to world x 8.89 and viewport y 1 maps to world y
        // 5. Each 0.5 s move raises the arrival event once.
        Set(move, "_configs", new List<MoveToScreenPoint.MoveToScreenPointConfig>
        {
            new MoveToScreenPoint.MoveToScreenPointConfig { Key = "Enter", Moves = new List<MoveToScreenPoint.MoveConfig>
            {
                new MoveToScreenPoint.MoveConfig { Duration = 0.5f, ViewPortTargetPosition = new Vector2(1f, 0.5f), OnFinishMove = arrive },
                new MoveToScreenPoint.MoveConfig { Duration = 0.5f, ViewPortTargetPosition = new Vector2(1f, 1f), OnFinishMove = arrive }
            } }
        });

        move.StartMoveLogic("Enter");
        EngineLoop.Run(0.3f);
        Assert.Equal(0, arrivals);
        EngineLoop.Run(0.3f);
        Assert.Equal(1, arrivals);
        Assert.Equal(8.89f, move.transform.position.x, 2);
        EngineLoop.Run(0.6f);
        Assert.Equal(2, arrivals);
        Assert.Equal(5f, move.transform.position.y, 2);
    }

    [Fact]
    public void MoveToInsideLayoutPushesAnOffScreenObjectBackInOnce()
    {
        var obj = new GameObject("Enemy");
        obj.SetActive(false);
        // x 12 lies beyond the right edge at 8.89.
        obj.transform.position = new Vector3(12f, 0f, 0f);
        var body = obj.AddComponent<Rigidbody2D>();
        body.gravityScale = 0f;
        var render = obj.AddComponent<SpriteRenderer>();
        render.sprite = Sprite.Create(null, new Rect(0f, 0f, 100f, 100f), Vector2.zero);
        var inside = obj.AddComponent<MoveToInsideLayoutBehaviour>();
        Set(inside, "_renders", new[] { render });
        Set(inside, "_rb2d", body);
        Set(inside, "_moveSpeed", new Vector2(4f, 4f));
        Set(inside, "_moveX", true);
        obj.SetActive(true);

        // While outside the view the body is driven left at 4.
        EngineLoop.Run(0.5f);
        Assert.Equal(-4f, body.velocity.x);
        // The body stops once it is back inside, between x 7 and 8.4.
        EngineLoop.Run(1f);
        Assert.Equal(Vector2.zero, body.velocity);
        Assert.InRange(obj.transform.position.x, 7f, 8.4f);

        // Putting the body off screen again does not restart the push.
        obj.transform.position = new Vector3(12f, 0f, 0f);
        EngineLoop.Run(0.5f);
        Assert.Equal(Vector2.zero, body.velocity);
    }
}
