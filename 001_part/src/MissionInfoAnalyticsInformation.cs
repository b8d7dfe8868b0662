/*
 * Adds the current mission's DisplayName term as an analytics parameter ahead of the level
 * parameters injected by the base class; nothing is added until SetMissionDefinition has given a
 * mission.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MissionInfoEventTrigger", menuName = "Analytics/Racket/MissionInfoEventTrigger")]
public class MissionInfoAnalyticsInformation : LevelInfoAnalyticsInformation
{
    [SerializeField] protected string _missionParamName = "Mission";
    protected MissionDefinition _missionDefinition;

    protected override void OnTriggerLogic(object caller)
    {
        InjectBuddyInfoParams();

        base.OnTriggerLogic(caller);
    }

    protected virtual void InjectBuddyInfoParams()
    {
        // A null mission skips only this parameter; level parameters are still added by the base
        // call.
        if (_missionDefinition == null)
        {
            return;
        }

        SetParamKeyToAddOrUpdate(_missionParamName);
        SetParamValue(_missionDefinition.DisplayName.mTerm);
    }

    public virtual void SetMissionDefinition(MissionDefinition mission)
    {
        _missionDefinition = mission;
    }
}
