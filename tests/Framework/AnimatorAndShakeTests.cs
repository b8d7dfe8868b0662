/*
 * Checks the camera shake, the animator manager and the random animator toggle by stepping the
 * engine loop and watching transforms, recorded callbacks and the animator's enabled flag.
 * AnimatorWith builds an Animator from a runtime controller whose clips have the given names,
 * lengths and looping, and the manager test addresses those clips by name.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AnimatorAndShakeTests : Host
{
    [Fact]
    public void CameraShakeMovesItsTransformsForTheDurationThenRestoresAndCallsBack()
    {
        var cam = new GameObject("Cam").transform;
        cam.position = new Vector3(1f, 2f, -10f);
        var shake = Make<CameraShake>();
        Set(shake, "_effectedObjects", new List<Transform> { cam });
        // Toggling enabled reruns the component's OnEnable now that _effectedObjects is set.
        shake.enabled = false;
        shake.enabled = true;

        // A fixed seed makes the random shake offsets the same on every run.
        Random.InitState(3);
        bool finished = false;
        float moved = 0f;
        CameraShake.Shake(0.5f, 0.3f, () => finished = true);
        for (int i = 0; i < 12; i++)
        {
            EngineLoop.Step();
            moved = Mathf.Max(moved, Vector3.Distance(cam.position, new Vector3(1f, 2f, -10f)));
            // On each of the twelve steps the z coordinate stays at −10 while x and y may move.
            Assert.Equal(-10f, cam.position.z);
        }
        Assert.True(moved > 0f);
        Assert.False(finished);
        EngineLoop.Run(0.3f);
        Assert.True(finished);
        // Once the shake ends the callback has run and the camera is back at exactly its start
        // position.
        Assert.Equal(new Vector3(1f, 2f, -10f), cam.position);

        var shakeEvent = EngineLoop.NewAsset<ShakeCameraEvent>(e => { e.ShakeAmplitude = 0.5f; e.Duration = 0.2f; });
        var listener = new GlobalEventListener { Event = shakeEvent };
        // The listener's response passes the event and the listener to _Shake, so TestShake on the
        // event shakes the camera through it.
        listener.Response.AddListener(info => shake._Shake(info.Event, listener));
        shakeEvent.AddListener(listener);
        shakeEvent.TestShake();
        EngineLoop.Step();
        Assert.NotEqual(new Vector3(1f, 2f, -10f), cam.position);
        EngineLoop.Run(0.3f);
        Assert.Equal(new Vector3(1f, 2f, -10f), cam.position);
    }

    private static Animator AnimatorWith(params (string name, float length, bool loop)[] states)
    {
        var controller = new RuntimeAnimatorController();
        controller.animationClips = System.Array.ConvertAll(states, s => new AnimationClip { name = s.name, length = s.length, isLooping = s.loop });
        var animator = Make<Animator>();
        animator.runtimeAnimatorController = controller;
        return animator;
    }

    [Fact]
    public void AnimatorManagerPlaysPausesAndReportsStateEvents()
    {
        var animator = AnimatorWith(("Idle", 1f, true), ("Attack", 0.5f, false));
        var manager = animator.gameObject.AddComponent<AnimatorManager>();
        var heard = new List<string>();
        Assert.True(manager.RegisterOnEnter("Attack", () => heard.Add("enter")));
        Assert.True(manager.RegisterOnFinishAnimation("Attack", () => heard.Add("finish")));
        Assert.True(manager.RegisterOnExit("Attack", () => heard.Add("exit")));
        // Registration succeeds only for a state the controller has a clip for; "Missing" has
        // none.
        Assert.False(manager.RegisterOnEnter("Missing", () => heard.Add("never")));
        var hit = new VoidGameEvent();
        Set(hit, "_unityEvent", new VoidUnityEvent());
        hit.Register(() => heard.Add("frame"));
        Set(manager, "_animatorFrameEvents", new List<AnimatorFrameEvents> { new AnimatorFrameEvents { EventKey = "Hit", Events = hit } });

        EngineLoop.Step();
        manager.Play("Attack");
        Assert.True(manager.IsPlaying("Attack"));
        EngineLoop.Step();
        // The "Hit" frame key triggers the VoidGameEvent configured under it.
        manager._CallAnimationFrameEvent("Hit");
        manager.Pause();
        EngineLoop.Run(1f);
        // While paused for a full second, the 0.5 s Attack neither finishes nor exits.
        Assert.Equal(new[] { "enter", "frame" }, heard);
        manager.UnPause();
        EngineLoop.Run(0.6f);
        manager.Play("Idle");
        EngineLoop.Step();
        // After unpausing, 0.6 s exceeds Attack's 0.5 s length, so "finish" comes, and switching
        // to Idle produces "exit".
        Assert.Equal(new[] { "enter", "frame", "finish", "exit" }, heard);
        manager.SetAnimatorSpeed(2f);
        Assert.Equal(2f, manager.GetAnimatorSpeed());
        manager.ResetAnimatorSpeed();
        // ResetAnimatorSpeed puts the animator back to a speed of 1.
        Assert.Equal(1f, animator.speed);
    }

    [Fact]
    public void PlayAnimatorRandomlyTogglesItsAnimator()
    {
        var animator = AnimatorWith(("Blink", 1f, false));
        var random = animator.gameObject.AddComponent<PlayAnimatorRandomly>();
        Assert.False(animator.enabled);
        EngineLoop.Run(2.1f);
        Assert.True(animator.enabled);
        EngineLoop.Run(2f);
        // The animator is off at first, on after 2.1 s and off again 2 s later.
        Assert.False(animator.enabled);
    }
}
