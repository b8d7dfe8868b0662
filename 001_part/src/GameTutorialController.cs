/*
 * Runs tutorials in two ways and exposes the enabled controller through a static Instance.
 * Before-level tutorials run one at a time in a coroutine, each waiting for its OnFinishTutorial.
 * OnFinishBeforeStartLevelTutorials then fires, or fires at once when none can start.
 * Observer-object tutorials all start together and stay in a processing list until they finish.
 * OnEnableTutorialObject links a newly enabled TutorialObject to a matching processing tutorial,
 * so completing the object completes the tutorial and finishing the tutorial finishes the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameTutorialController : MonoBehaviour
{
    public static GameTutorialController Instance;
    
    [SerializeField]
    private List<GameTutorialBase> _beforeStartLevelTutorials;
    
    [SerializeField]
    private List<GameTutorialObserverObject> _observerObjectTutorials;

    public VoidGameEvent OnFinishBeforeStartLevelTutorials;

    public static bool TryGetInstance(out GameTutorialController instance)
    {
        instance = Instance;
        return Instance != null;
    }

    private void OnEnable()
    {
        Instance = this;
    }
    private void OnDisable()
    {
        // Disabling any controller clears Instance, even if a different controller set it last.
        Instance = null;
    }

    public void TryProcessBeforeStartLevelTutorial()
    {
        if (!_beforeStartLevelTutorials.Exists(x => x.CanStartTutorial()))
        {
            OnFinishBeforeStartLevelTutorials.Trigger();
            return;
        }

        // The coroutine is started by its name string, so renaming the method means changing this
        // literal.
        StartCoroutine("ProcessBeforeStartLevelTutorials");
    }

    IEnumerator ProcessBeforeStartLevelTutorials()
    {
        for (int i = 0; i < _beforeStartLevelTutorials.Count; i++)
        {
            GameTutorialBase tutorial = _beforeStartLevelTutorials[i];
            
            // CanStartTutorial is checked again per tutorial, so one that becomes unavailable
            // after an earlier tutorial ran is skipped.
            if (!tutorial.CanStartTutorial()) continue;

            bool finishedTutorial = false;

            // The captured local flag is set by the finish listener and also passed as the second
            // argument. The WaitWhile below polls it every frame.
            tutorial.OnFinishTutorial.Register(() =>
            {
                finishedTutorial = true;
            }, () => finishedTutorial);
            
            tutorial.StartTutorialLogic();

            yield return new WaitWhile(() => !finishedTutorial);
        }
        
        OnFinishBeforeStartLevelTutorials.Trigger();
    }


    public void TryProcessObserverObjectsTutorial()
    {
        for (int i = 0; i < _observerObjectTutorials.Count; i++)
        {
            var tutorialObserverObject = _observerObjectTutorials[i];

            if (!tutorialObserverObject.CanStartTutorial()) continue;

            // The tutorial is listed before StartTutorialLogic runs, and its finish listener
            // removes it again.
            _processingObserverObjectTutorials.Add(tutorialObserverObject);
            
            bool finishedTutorial = false;

            tutorialObserverObject.OnFinishTutorial.Register(() =>
            {
                finishedTutorial = true;
                _processingObserverObjectTutorials.Remove(tutorialObserverObject);
            }, () => finishedTutorial);

            tutorialObserverObject.StartTutorialLogic();
        }
    }

    readonly List<GameTutorialObserverObject> _processingObserverObjectTutorials = new List<GameTutorialObserverObject>();
    public void OnEnableTutorialObject(TutorialObject tutorialObject)
    {
        // Only the first processing tutorial whose observer type matches is linked. An object with
        // no match gets no links and no pointing.
        GameTutorialObserverObject tutorialObserverObject = _processingObserverObjectTutorials.Find(x => x.CheckObserverObjectType(tutorialObject.ObserverObjectType));

        if (tutorialObserverObject == null) return;
        
        
        //Triggers
        tutorialObject.OnCompleteTutorial.Register(() => { tutorialObserverObject.Complete();},
            () => tutorialObserverObject.IsCompleted || !tutorialObject.isActiveAndEnabled);
        
        tutorialObserverObject.OnFinishTutorial.Register(() => { tutorialObject.OnFinishTutorial.Trigger();},
            () => tutorialObject == null || !tutorialObject.isActiveAndEnabled);
        
         
        // The pointing is created only after both links exist.
        tutorialObject.CreatePointing();
    }
}
