using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs boss routines: each routine's actions in order, LoopCount times (at least once). Non-async
/// routines are the single main routine, a new one replacing the last; async ones run beside it.
/// </summary>
public class BossRoutineManager : MonoBehaviour
{
    private class RoutineRun
    {
        public BossRoutine Routine;
        public Action OnFinish;
        public List<BossActionEntry> Actions;
        public int Index;
        public Coroutine Coroutine;
    }

    private RoutineRun _main;

    private readonly List<RoutineRun> _asyncRuns = new List<RoutineRun>();

    public void Execute(BossRoutine routine, BossEnemy boss, Action onFinish)
    {
        if (routine == null)
        {
            onFinish?.Invoke();
            return;
        }

        var run = new RoutineRun { Routine = routine, OnFinish = onFinish };

        if (routine.Synchronism.Async)
        {
            _asyncRuns.Add(run);
        }
        else
        {
            StopMainRoutine();
            _main = run;
        }

        run.Coroutine = StartCoroutine(Run(run, boss));
    }

    private IEnumerator Run(RoutineRun run, BossEnemy boss)
    {
        int loops = Mathf.Max(1, run.Routine.Synchronism.LoopCount);

        for (int loop = 0; loop < loops; loop++)
        {
            run.Actions = run.Routine.GetActions();

            for (run.Index = 0; run.Index < run.Actions.Count; run.Index++)
            {
                yield return run.Actions[run.Index].Action.Execute(boss);
            }
        }

        if (_main == run)
        {
            _main = null;
            run.OnFinish?.Invoke();
            yield break;
        }

        _asyncRuns.Remove(run);

        // An async routine hands control back only when no main routine is running, e.g. after it
        // stopped the main one.
        if (_main == null) run.OnFinish?.Invoke();
    }

    public void SkipMainRoutine(BossEnemy boss)
    {
        if (_main == null) return;

        var run = _main;
        _main = null;
        StopRun(run);

        if (run.Actions != null)
        {
            for (int i = run.Index; i < run.Actions.Count; i++)
            {
                run.Actions[i].Action.Skip(boss);
            }
        }

        run.OnFinish?.Invoke();
    }

    public void StopMainRoutine()
    {
        if (_main == null) return;

        StopRun(_main);
        _main = null;
    }

    public void StopAll()
    {
        StopMainRoutine();

        foreach (var run in _asyncRuns)
        {
            StopRun(run);
        }

        _asyncRuns.Clear();
    }

    /// <summary>
    /// Stops every routine except those holding the action, so the action calling it keeps running.
    /// </summary>
    public void StopAllExceptWithAction(BossAction action)
    {
        if (_main != null && !_main.Routine.Contains(action)) StopMainRoutine();

        foreach (var run in _asyncRuns.FindAll(x => !x.Routine.Contains(action)))
        {
            StopRun(run);
            _asyncRuns.Remove(run);
        }
    }

    private void StopRun(RoutineRun run)
    {
        if (run.Coroutine != null) StopCoroutine(run.Coroutine);
    }
}
