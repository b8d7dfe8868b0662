/*
 * A mission asset made of conditions. PrepareToRun resets each condition and subscribes to its
 * completion flag. Each change re-checks the whole mission and, when observer logic is on, raises
 * OnCompleted or OnFailed with this mission. ResetMission drops the subscriptions.
 */
using System;
using I2.Loc;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "MissionDefinition", menuName = "Missions/MissionDefinition")]
public class MissionDefinition : CustomScriptableObjectWithUID
{
    [Header("Conditions")]
    public GameCondition[] Conditions;
    public LocalizedString DisplayName;
    public Sprite IconSprite;

    public bool GiveOrbs = true;

    public bool Hidden;

    [SerializeField] private bool _observerOnCompleted;
    [SerializeField] private bool _obserrverOnFailed;

    public bool ObserverOnCompleted => _observerOnCompleted;
    public bool ObserverOnFailed => _obserrverOnFailed;

    [SerializeField] private bool _canDoObserverLogic;

    private CompositeDisposable _disposable = new CompositeDisposable();

    [HideInInspector]
    public MissionDefinitionGameEvent OnCompleted;
    [HideInInspector]

    public MissionDefinitionGameEvent OnFailed;

    public void PrepareToRun(bool doObserverLogic)
    {
        _canDoObserverLogic = doObserverLogic;
        foreach (var condition in Conditions)
        {
            if (condition == null)
            {
                // A null entry ends preparation, so the conditions after it get no reset, setup or
                // subscription.
                return;
            }
            condition.ResetCondition();
            condition.Setup();

            // Listeners on both events are cleared here, so anything registered before
            // PrepareToRun is lost. MissionManager registers its listeners after calling it.
            OnCompleted.ClearAllEvents();
            OnFailed.ClearAllEvents();
            _disposable.Add(condition.Completed.Subscribe(b =>
            {
                OnGameConditionChange(condition, b);

                CheckAndTriggerMissionStatus();
            }));
        }
    }

    public void ResetMission()
    {
        // A disposed CompositeDisposable would dispose anything added later at once, so a fresh
        // one is needed for the next PrepareToRun.
        _disposable.Dispose();
        _disposable = new CompositeDisposable();
    }

    private void OnGameConditionChange(GameCondition condition, bool completed)
    {
    }

    private void CheckAndTriggerMissionStatus()
    {
        if (!_canDoObserverLogic)
        {
            return;
        }
        bool completed = Completed();

        if (completed && _observerOnCompleted)
        {
            OnCompleted.Setup(this);
            OnCompleted.Trigger();
        }
        // OnFailed fires on every condition change that leaves the mission incomplete, not just
        // once.
        if (!completed && _obserrverOnFailed)
        {
            OnFailed.Setup(this);
            OnFailed.Trigger();
        }
    }

    public float GetProgress()
    {
        var weight = 0f;
        var totalConditions = Conditions.Length;
        for (var i = 0; i < totalConditions; i++)
        {
            var condition = Conditions[i];
            weight += condition.GetProgress();
        }

        // Average progress across conditions. Example: progress values of 1 and 0.5 give 0.75;
        // with no conditions the result is NaN.
        return weight / totalConditions;
    }

    public bool Completed()
    {
        // A mission with no conditions counts as completed.
        for (var i = 0; i < Conditions.Length; i++)
        {
            if (!Conditions[i].Completed.Value)
            {
                return false;
            }
        }


        return true;
    }
}

[Serializable]
public class MissionDefinitionGameEvent : GameEvent<MissionDefinition>
{
    [SerializeField] private MissionDefinitionUnityEvent _event;
    public override UnityEngine.Events.UnityEventBase GetUnityEvent()
    {
        return _event;
    }
}

[Serializable]
public class MissionDefinitionUnityEvent : UnityEngine.Events.UnityEvent<MissionDefinition>
{

}
