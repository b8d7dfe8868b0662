/*
 * Drives movement components through the engine loop and checks where they leave their transforms.
 * Each test builds its objects and fills private serialized fields by name with Set. It then
 * advances simulated time with EngineLoop.Run or Step and compares positions, Euler angles or
 * scales, mostly to one decimal place.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static RotateBehaviour;

public class OrientTests : Host
{
    [Fact]
    public void RotateTurnsItsObjectsAroundThePivotThroughItsTimedList()
    {
        var orbiter = new GameObject("Orbiter").transform;
        orbiter.position = new Vector3(1f, 0f, 0f);
        var rotate = new GameObject("Pivot");
        // The pivot stays inactive while its private fields are filled, so the component's
        // start-up code, which Unity runs on activation, already sees them.
        rotate.SetActive(false);
        var behaviour = rotate.AddComponent<RotateBehaviour>();
        Set(behaviour, "_rotatePivor", rotate.transform);
        Set(behaviour, "_rotateObjs", new List<Transform> { orbiter });
        Set(behaviour, "_cycleRepeatsTimes", 2f);
        Set(behaviour, "_rotateMovements", new List<RotateMovement>
        {
            new RotateMovement { RotateMovementDirection = RotateMovementDirection.CLOCKWISE, Speed = 90f, Duration = 1f },
            new RotateMovement { RotateMovementDirection = RotateMovementDirection.STOP, Duration = 0.5f },
            new RotateMovement { RotateMovementDirection = RotateMovementDirection.ANTICLOCKWISE, Speed = 180f, Duration = 0.5f }
        });
        rotate.SetActive(true);

        // Clockwise at 90°/s for 1 s carries the orbiter a quarter turn from (1, 0) to (0, −1),
        // and the 0.5 s stop that follows keeps it there at 1.3 s.
        EngineLoop.Run(1.3f);
        Assert.Equal(0f, orbiter.position.x, 1);
        Assert.Equal(-1f, orbiter.position.y, 1);
        // The anticlockwise step, 180°/s for 0.5 s, turns it back to (1, 0) by 2 s. The asserts at
        // 2.3 s and 3.3 s expect it still there, not already starting the list over.
        EngineLoop.Run(1f);
        Assert.Equal(1f, orbiter.position.x, 1);
        EngineLoop.Run(1f);
        Assert.Equal(0f, orbiter.position.y, 1);
    }

    [Fact]
    public void RotateToTargetPointsAtTheAimedHero()
    {
        var hero = BulletsLayout.Hero(new Vector3(0f, 3f, 0f));
        var cannon = new GameObject("Cannon");
        cannon.SetActive(false);
        var rotate = cannon.AddComponent<RotateToTargetBehaviour>();
        rotate.targetAim = BulletsLayout.Aim(cannon, BulletsLayout.Targeted(hero));
        rotate.angleOffset = 10f;
        cannon.SetActive(true);

        // The expected z angles are the angle from cannon to hero, minus 180°, plus the 10°
        // offset: up gives 90 − 180 + 10 = −80, read back as 280, and left gives 180 − 180 + 10 =
        // 10.
        EngineLoop.Run(0.1f);
        Assert.Equal(280f, cannon.transform.eulerAngles.z, 1);
        hero.transform.position = new Vector3(-3f, 0f, 0f);
        EngineLoop.Run(0.1f);
        Assert.Equal(10f, cannon.transform.eulerAngles.z, 1);
    }

    [Fact]
    public void FlipBehavioursMirrorTowardsTheirTargetVelocityAndMotion()
    {
        var target = new GameObject("Hero").transform;
        target.position = new Vector3(5f, 0f, 0f);
        var looker = Make<FlipBehaviour>();
        Set(looker, "_flipObj", looker.transform);
        looker.SetTarget(target);
        var body = Make<Rigidbody2D>();
        body.gravityScale = 0f;
        var byVelocity = body.gameObject.AddComponent<FlipByVelocityBehaviour>();
        Set(byVelocity, "_transformToFlip", body.transform);
        Set(byVelocity, "_rigidbody2D", body);
        Set(byVelocity, "_initFacingRight", true);
        var walker = new GameObject("Walker");
        walker.SetActive(false);
        var byPosition = walker.AddComponent<FlipByPositionBehaviour>();
        Set(byPosition, "_transformToFlip", walker.transform);
        Set(byPosition, "_transformToObserve", walker.transform);
        walker.SetActive(true);
        // With the target 5 units to its right, the looker is expected to mirror to an x scale of
        // −1.
        EngineLoop.Step();
        Assert.Equal(-1f, looker.transform.localScale.x);

        target.position = new Vector3(-5f, 0f, 0f);
        body.velocity = Vector2.left;
        walker.transform.position = Vector3.right;
        // Moving the target left, the body's velocity left and the walker one unit right should
        // flip all three: the looker back to 1, and the other two to −1.
        EngineLoop.Step();

        Assert.Equal(1f, looker.transform.localScale.x);
        Assert.Equal(-1f, body.transform.localScale.x);
        Assert.Equal(-1f, walker.transform.localScale.x);
    }

    [Fact]
    public void SineWobblesAroundItsLinearDrift()
    {
        var sine = Make<SineBehaviour>();
        Set(sine, "_linearSpeed", new Vector2(1f, 0f));
        Set(sine, "_angleSpeed", new Vector2(0f, 2f * Mathf.PI));

        EngineLoop.Run(0.25f);
        Assert.True(Mathf.Abs(sine.transform.position.y) > 0.1f);
        // One second at an angular speed of 2π rad/s closes one wave, so y is back near 0, while
        // the linear speed of 1 has carried x to 1.
        EngineLoop.Run(0.75f);
        Assert.Equal(1f, sine.transform.position.x, 1);
        Assert.Equal(0f, sine.transform.position.y, 1);
    }
}
