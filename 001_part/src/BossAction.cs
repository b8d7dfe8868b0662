using System.Collections;
using UnityEngine;

/// <summary>
/// One step of a boss routine. Execute runs the action and ends only once FinishAction is called,
/// which may come later from a callback. Its state lives on the asset, so it is shared by every
/// boss that runs it.
/// </summary>
public abstract class BossAction : ScriptableObject
{
    private bool _finished;

    protected bool IsStarted { get; private set; }

    public IEnumerator Execute(BossEnemy boss)
    {
        _finished = false;
        IsStarted = true;

        yield return ExecuteAction(boss);

        while (!_finished)
        {
            yield return null;
        }
    }

    public bool Skip(BossEnemy boss)
    {
        return SkipAction(boss);
    }

    protected abstract IEnumerator ExecuteAction(BossEnemy boss);

    protected abstract bool SkipAction(BossEnemy boss);

    protected void FinishAction()
    {
        _finished = true;
        IsStarted = false;
    }
}
