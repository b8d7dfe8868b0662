/*
 * A base asset for a tutorial step. StartTutorialLogic spawns a CoroutineHolder, because the asset
 * cannot run coroutines itself, and runs the subclass's ProcessTutorialRoutine on it. When that
 * routine ends, FinishTutorialLogic destroys the holder, marks _tutorialCondition completed and
 * raises OnFinishTutorial. A live holder serves as the running flag, and the completed condition
 * makes CanStartTutorial refuse later runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class GameTutorialBase : CustomScriptableObject
{
    [SerializeField]
    protected GameCondition                     _tutorialCondition;
    
    [SerializeField]
    protected List<GameCondition>               _aditionalConditionsToStartTutorial;
    
    [SerializeField]
    protected SpawnSource                       _coroutineHolderSpawn;
    
    protected CoroutineHolder                   _coroutineHolder;
    
    public VoidGameEvent                        OnStartTutorial;
    
    public VoidGameEvent                        OnFinishTutorial;

    protected abstract IEnumerator ProcessTutorialRoutine();

    public virtual void StartTutorialLogic()
    {
        // An active holder means a run is already in progress, so a second start call is ignored.
        if(_coroutineHolder != null && _coroutineHolder.isActiveAndEnabled)
        {
            return;
        }
        
        _coroutineHolder = _coroutineHolderSpawn.Spawn().GetComponent<CoroutineHolder>();
        // The asset name suffix tells apart the holders of different tutorials in the hierarchy.
        _coroutineHolder.name = "TutorialCoroutineHolder" + name;
        
        // OnStartTutorial fires before the routine starts, so its listeners run ahead of the first
        // step.
        OnStartTutorial.Trigger();

        _coroutineHolder.StartCoroutine(TutorialRoutine());
    }

    public virtual bool CanStartTutorial()
    {
        // Returns true only when the tutorial condition is not completed and every additional
        // condition is completed. For example, two extra conditions with one incomplete give
        // false. With the list empty, only the tutorial condition is checked.
        if(_aditionalConditionsToStartTutorial.Count > 0)
        {
            return (_aditionalConditionsToStartTutorial.Exists(x => x.Completed.Value == false) == false) && _tutorialCondition.Completed.Value == false;
        }
        return _tutorialCondition.Completed.Value == false;
    }

    protected virtual IEnumerator TutorialRoutine()
    {
        // This waits for the whole subclass routine, including one that ends early with yield
        // break, before finishing.
        yield return ProcessTutorialRoutine();
        
        FinishTutorialLogic();
    }
    
    public virtual void FinishTutorialLogic()
    {
        // This skips only when a holder exists but is inactive.
        if(_coroutineHolder != null && !_coroutineHolder.isActiveAndEnabled)
        {
            return;
        }
        
        _coroutineHolder.Destroy();
        // Clearing the field lets StartTutorialLogic start again, although the completed condition
        // set below still makes CanStartTutorial return false.
        _coroutineHolder = null;
        _tutorialCondition.Completed.Value = true;
        OnFinishTutorial.Trigger();
    }
}
