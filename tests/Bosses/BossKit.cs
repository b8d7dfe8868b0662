using System;
using System.Collections.Generic;
using static Loader;

/// <summary>Small pieces the boss tests share: actions that log, waits, and running actions as a boss routine.</summary>
internal static class BossKit
{
    /// <summary>An action that writes its name in the log when it runs (or is skipped before it started).</summary>
    public static BossAction Mark(List<string> log, string name)
    {
        var heard = Asset<GlobalEvent>();
        heard.AfterExecute.Register(info => log.Add(name));
        return Asset<BossTriggerGlobalEventAction>(("globalEvent", heard));
    }

    public static BossAction WaitFor(GlobalEvent e) => Asset<BossWaitForGlobalEventAction>(("GlobalEvent", e));

    /// <summary>Runs the actions as the boss's main (or an async) routine; the result tells whether it finished.</summary>
    public static Func<bool> Execute(BossEnemy boss, bool async, params BossAction[] actions)
    {
        bool done = false;
        var routine = LevelLayout.Routine(actions);
        routine.Synchronism = new BossRoutineSynchronism { Async = async };
        boss.RoutineManager.Execute(routine, boss, () => done = true);
        return () => done;
    }
}
