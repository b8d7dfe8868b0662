/*
 * A tutorial asset that finishes only when Complete is called during a run.
 * CheckObserverObjectType reports whether a given type token is among the configured
 * _observerObjectTypes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "GameTutorialObserveObject", menuName = "CustomScriptables/Tutorial/ObserveObject")]
public class GameTutorialObserverObject : GameTutorialBase
{
    [SerializeField]
    private List<TutorialObserverObjectType>    _observerObjectTypes;

    public bool                                 IsCompleted { get { return _isCompleted; } }
    
    private bool                                _isCompleted;
    
	protected override IEnumerator ProcessTutorialRoutine()
    {
        // Because the flag is reset here at the start, a Complete call made before the run does
        // not end it.
        _isCompleted = false;
        
        yield return new WaitWhile(()=> !_isCompleted);
    }

    public void Complete()
    {
        _isCompleted = true;
    }
    
    public bool CheckObserverObjectType(TutorialObserverObjectType observerObjectType)
    {
        // Matches with Equals, and an empty list gives false.
        return _observerObjectTypes.Exists(x => x.Equals(observerObjectType));
    }
}
