/*
 * Checks global events. A boolean flag notifies only on real changes, and a conditional event
 * passes only while its flag is on. Listeners receive the caller's value through a behaviour that
 * registers them while active. A union fires for either event, and a temporal state expires after
 * its duration even across a scene load.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GlobalEventTests : Host
{
    [Fact]
    public void BooleanGlobalEventNotifiesOnlyOnRealChanges()
    {
        var flag = ScriptableObject.CreateInstance<BooleanGlobalEvent>();
        int heard = 0;
        flag.AfterExecute.Register(info => heard++);

        Assert.True(flag.TryActiveState());
        // A second TryActiveState on an already active flag returns false, and ActiveState while
        // active adds no notification.
        Assert.False(flag.TryActiveState());
        flag.ActiveState();
        Assert.Equal(1, heard);
        flag.ToogleState();
        Assert.False(flag.IsActivate());
        Assert.False(flag.TryDesactiveState());
        // Toggling off counts as the second change; TryDesactiveState on a flag already off
        // returns false and notifies nothing.
        Assert.Equal(2, heard);
    }

    [Fact]
    public void CondicionalGlobalEventPassesOnlyWhileItsFlagIsOn()
    {
        var flag = ScriptableObject.CreateInstance<BooleanGlobalEvent>();
        var conditional = ScriptableObject.CreateInstance<CondicionalGlobalEvent>();
        Set(conditional, "_condicion", flag);
        int heard = 0;
        conditional.AfterExecute.Register(info => heard++);

        conditional.SelfTrigger();
        ((GlobalEvent)conditional).Trigger(null);
        // While the flag is off, neither SelfTrigger nor a direct Trigger gets through.
        Assert.Equal(0, heard);
        flag.ActiveState();
        conditional.SelfTrigger();
        Assert.Equal(1, heard);
    }

    [Fact]
    public void RegisteredListenerResponseReceivesTheCallersValue()
    {
        var globalEvent = ScriptableObject.CreateInstance<GlobalEvent>();
        var listener = new GlobalEventListener { Event = globalEvent };
        var values = new List<float>();
        listener.Response.AddListener(info =>
        {
            // The caller value comes out as a float for both the int 3 and the float 2.5.
            Assert.True(info.TryGetCallerValue(out float value));
            values.Add(value);
        });
        var host = Make<GlobalEventListenerBehaviour>();
        Set(host, "_listeners", new List<GlobalEventListener> { listener });
        host.enabled = false;
        host.enabled = true;

        globalEvent.Trigger(3);
        globalEvent.Trigger(2.5f);
        host.gameObject.SetActive(false);
        // The host's object is inactive, so this trigger reaches no listener.
        globalEvent.Trigger(9);

        Assert.Equal(new[] { 3f, 2.5f }, values);
        // An info built with a null caller yields no value.
        Assert.False(new GlobalEventInfo(globalEvent, null).TryGetCallerValue(out float _));
    }

    [Fact]
    public void UnionFiresWhenEitherEventFires()
    {
        var a = ScriptableObject.CreateInstance<GlobalEvent>();
        var b = ScriptableObject.CreateInstance<GlobalEvent>();
        var callers = new List<object>();
        a.Union(b).AfterExecute.Register(info => callers.Add(info.Caller));
        a.Trigger("a");
        b.Trigger("b");
        // The union passes on each event's own caller, in firing order.
        Assert.Equal(new object[] { "a", "b" }, callers);
    }

    [Fact]
    public void TemporalStateLapsesAfterItsDuration()
    {
        var alarm = ScriptableObject.CreateInstance<TemporalStateGlobalEvent>();
        Set(alarm, "_duration", 1f);
        Assert.True(alarm.TryActiveState());
        EngineLoop.RegisterScene("Next", () => { });
        EngineLoop.Run(0.2f);
        SceneManager.LoadScene("Next");
        EngineLoop.Run(0.7f);
        Assert.True(alarm.IsActivate());
        EngineLoop.Run(0.2f);
        // Loading a scene at 0.2 s does not reset the state: it is still active at 0.9 s and has
        // lapsed by 1.1 s, just past its 1 s duration.
        Assert.False(alarm.IsActivate());
    }
}
