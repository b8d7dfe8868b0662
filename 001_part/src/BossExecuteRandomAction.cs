/*
 * Boss action that picks one nested action at random, runs it to completion and then finishes.
 * When CanSortRepeatAction is false it remembers the last picked index and moves a repeated pick
 * to a neighboring index, so with two or more actions the same entry is never picked twice in a
 * row. Skipping before start makes the same kind of pick, updating the shared index, and skips the
 * chosen action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "BossExecuteRandomAction", menuName = "BossAction/Util/BossExecuteRandomAction")]
public class BossExecuteRandomAction : BossAction, ISerializationCallbackReceiver
{
    public List<BossAction> Actions;
    public bool CanSortRepeatAction = true;
    /// <summary>
    /// A value of -1 means there is no previous pick, so the first pick is never adjusted.
    /// </summary>
    private int _lastSortIndex = -1;

    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        if (Actions.Count == 0)
        {
            Debug.LogError("Trying Execute Random Action Without Actions Definition! ScriptableName: " + this.name);
            FinishAction();
            yield break;
        }
        
        BossAction action;

        if (CanSortRepeatAction)
        {
            // Random.Range with int arguments excludes the upper bound, giving an index from 0 to
            // Count-1.
            action = Actions[Random.Range(0, Actions.Count)];
        }
        else
        {
            var randomIndex = Random.Range(0, Actions.Count);
            // Example with 3 actions: if the last pick was 2, a roll of 2 cannot move up and
            // becomes 1; if the last pick was 0, a roll of 0 becomes 1. With a single action the
            // index stays 0.
            if (randomIndex == _lastSortIndex)
            {
                if (randomIndex + 1 < Actions.Count)
                {
                    randomIndex++;
                }
                else if (randomIndex - 1 >= 0)
                {
                    randomIndex--;
                }
            }
            
            _lastSortIndex = randomIndex;
            action = Actions[randomIndex];
        }
        
        yield return action.Execute(boss);
        FinishAction();
    }

    protected override bool SkipAction(BossEnemy boss)
    {
        if (!IsStarted)
        {
            BossAction action;
            if (CanSortRepeatAction)
            {
                action = Actions[Random.Range(0, Actions.Count)];
            }
            else
            {
                var randomIndex = Random.Range(0, Actions.Count);
                if (randomIndex == _lastSortIndex)
                {
                    if (randomIndex + 1 < Actions.Count)
                    {
                        randomIndex++;
                    }
                    else if (randomIndex - 1 >= 0)
                    {
                        randomIndex--;
                    }
                } 
                
                _lastSortIndex = randomIndex;
                action = Actions[randomIndex];
            }

            action.Skip(boss);
        }
        
        FinishAction();
        return true;
    }

    public void OnBeforeSerialize()
    {
        
    }

    public void OnAfterDeserialize()
    {
        // Clearing the remembered pick after loading means the first pick after deserialization is
        // not adjusted.
        _lastSortIndex = -1;
    }
}
