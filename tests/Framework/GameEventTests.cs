/*
 * Checks the game event types. It covers the order in which a Unity event and code listeners run,
 * how values are passed, and how a code listener is dropped by its condition. It also covers the
 * conditional events that pick a branch by int range, state name, bool or global flag, delayed
 * triggering in scaled and unscaled time, and a watcher of Rigidbody2D velocity.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GameEventTests : Host
{
    [Fact]
    public void GameEventsRunTheirUnityEventThenCodeListenersAndDropDeadOnes()
    {
        var heard = new List<string>();
        var voidEvent = Set(new VoidGameEvent(), "_unityEvent", new VoidUnityEvent());
        ((VoidUnityEvent)voidEvent.GetUnityEvent()).AddListener(() => heard.Add("unity"));
        bool dead = false;
        // The second argument is a removal condition: once it returns true, the code listener
        // stops running, so the second Trigger adds only "unity".
        voidEvent.Register(() => heard.Add("code"), () => dead);
        voidEvent.Trigger();
        dead = true;
        voidEvent.Trigger();
        Assert.Equal(new[] { "unity", "code", "unity" }, heard);

        var intEvent = Set(new IntGameEvent(), "_event", new IntUnityEvent());
        ((IntUnityEvent)intEvent.GetUnityEvent()).AddListener(v => heard.Add("unity " + v));
        intEvent.Register(v => heard.Add("code " + v));
        // Setup stores 7, and the argument-free Trigger delivers it to the Unity event first and
        // then to the code listener, at indices 3 and 4.
        intEvent.Setup(7);
        intEvent.Trigger();
        Assert.Equal(new[] { "unity 7", "code 7" }, heard.GetRange(3, 2));

        var stringEvent = Set(new StringGameEvent(), "_event", new StringUnityEvent());
        stringEvent.Register(v => heard.Add("code " + v));
        stringEvent.Trigger();
        // The count stays at 5, so this Trigger, with no Setup before it, reaches no listener.
        Assert.Equal(5, heard.Count);
    }

    [Fact]
    public void ConditionalEventsChooseTheirBranch()
    {
        var fired = new List<string>();
        VoidGameEvent Named(string name)
        {
            var e = Set(new VoidGameEvent(), "_unityEvent", new VoidUnityEvent());
            e.Register(() => fired.Add(name));
            return e;
        }

        var byRange = Make<CondicionalIntVoidGameEvent>();
        Set(byRange, "_condicionalIntEvents", new List<CondicionalIntVoidEvents>
        {
            new CondicionalIntVoidEvents { Value = new RangeValue(0, 2), Events = Named("low") },
            new CondicionalIntVoidEvents { Value = new RangeValue(3, 9), Events = Named("high") }
        });
        byRange.TriggerCondicinalIntEvent(2);
        byRange.TriggerCondicinalIntEvent(5);
        // 2 falls in 0–2 and 5 in 3–9; 10 matches neither range and fires nothing.
        byRange.TriggerCondicinalIntEvent(10);

        var byName = Make<CondicionalStateVoidGameEvent>();
        Set(byName, "_condicionalStateEvents", new List<CondicionalStateVoidEvents>
        {
            new CondicionalStateVoidEvents { CondicionalState = "Night", Events = Named("night") }
        });
        byName.TriggerCondicinalStateEvent("NIGHT");
        // "NIGHT" still matches "Night", so state names compare without case; "day" matches
        // nothing.
        byName.TriggerCondicinalStateEvent("day");

        var byBool = Make<ConditionalBoolVoidGameEvent>();
        byBool.WhenTrue = Named("true");
        byBool.WhenFalse = Named("false");
        byBool.TriggerConditionalEvent(false);

        var flag = ScriptableObject.CreateInstance<BooleanGlobalEvent>();
        var byFlag = Make<CondicionalVoidGameEventByGlobalEvent>();
        Set(byFlag, "_condicionalEventsInfo", new List<CondicionalVoidGameEventByGlobalEventInfo>
        {
            new CondicionalVoidGameEventByGlobalEventInfo { Id = "alarm", BooleanGlobalEvent = flag, IsActiveEvents = Named("on"), IsDesactiveEvents = Named("off") }
        });
        byFlag.TriggerCondicinalIntEvent("alarm");
        flag.ActiveState();
        // The flag starts off, so the first call fires "off"; after ActiveState the same id fires
        // "on".
        byFlag.TriggerCondicinalIntEvent("alarm");

        // Each branch fired once, in call order.
        Assert.Equal(new[] { "low", "high", "night", "false", "off", "on" }, fired);
    }

    [Fact]
    public void WaitAndTriggerFiresAfterItsDelayUnlessStopped()
    {
        int fired = 0;
        var events = Set(new VoidGameEvent(), "_unityEvent", new VoidUnityEvent());
        events.Register(() => fired++);
        var waiter = Make<WaitAndTriggerVoidGameEvent>();
        Set(waiter, "_eventsConfigs", new List<WaitAndTriggerVoidGameEventConfig>
        {
            new WaitAndTriggerVoidGameEventConfig { Key = "go", WaitTime = 0.5f, Events = events },
            new WaitAndTriggerVoidGameEventConfig { Key = "paused", WaitTime = 0.5f, UseUnscaledTime = true, Events = events }
        });

        waiter.DoWaitAndTriggerLogicByKey("go");
        EngineLoop.Run(0.4f);
        Assert.Equal(0, fired);
        EngineLoop.Run(0.2f);
        // A 0.5 s wait has not fired at 0.4 s but has fired by 0.6 s.
        Assert.Equal(1, fired);

        Time.timeScale = 0f;
        waiter.DoWaitAndTriggerLogicByKey("paused");
        // With timeScale at 0, only the config that uses unscaled time can still fire.
        EngineLoop.Run(0.6f);
        Assert.Equal(2, fired);

        Time.timeScale = 1f;
        waiter.DoWaitAndTriggerLogicByKey("go");
        // StopAll cancels the pending "go" wait, so nothing fires in the following second.
        waiter.StopAll();
        EngineLoop.Run(1f);
        Assert.Equal(2, fired);
    }

    [Fact]
    public void Rigidbody2DWatcherFiresWhenAVelocityComponentChanges()
    {
        var watcher = Make<Rigidbody2DWatcherGameEvent>();
        var body = watcher.GetComponent<Rigidbody2D>();
        body.gravityScale = 0f;
        var xs = new List<float>();
        var ys = new List<float>();
        watcher.OnXVelocityChange.Register(xs.Add);
        watcher.OnYVelocityChange.Register(ys.Add);

        // The first step records the starting velocity; the later steps fire only for the
        // component that changed, and steps with no change fire nothing.
        EngineLoop.Step();
        body.velocity = new Vector2(2f, 0f);
        EngineLoop.Step();
        EngineLoop.Step();
        body.velocity = new Vector2(2f, -1f);
        EngineLoop.Step();

        Assert.Equal(new[] { 2f }, xs);
        Assert.Equal(new[] { -1f }, ys);
    }
}
