/*
 * Timeline entry that starts a tutorial when the entry starts, unless its condition is already
 * completed. When the tutorial finishes, the entry is force-finished and the condition is set
 * completed with a forced notify.
 */
using System;
using UniRx;
using UnityEngine;

[Serializable]
public class GameTutorialTimeProgressInfo : GameTimeProgressExecution
{
    public GameCondition _tutorialCondition;
    public GameTutorialBase _gameTutorialBase;

    protected override void OnEnable()
    {
        base.OnEnable();
        
        CanResizibleInTimeline = false;
        OnStart.Register(TryStartTutorial);
    }

    public void TryStartTutorial()
    {
        // If the condition is already completed, no tutorial starts, and the entry is
        // force-finished only when _isFirstTime is set.
        if (_tutorialCondition.Completed.Value)
        {
            if (_isFirstTime) ForceFinish();
            return;
        }

        _gameTutorialBase.StartTutorialLogic();
        
        bool finished = false;

        _gameTutorialBase.OnFinishTutorial.Register(() =>
        {
            ForceFinish();
            _tutorialCondition.Completed.SetValueAndForceNotify(true);
            finished = true;
        }, () => finished);
    }
}
