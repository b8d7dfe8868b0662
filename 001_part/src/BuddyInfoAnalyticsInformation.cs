/*
 * Adds the buddy's profile id as an analytics parameter when the event fires. It does this before
 * the player and level parameters that the base classes inject. Nothing is added until SetBuddy
 * has given a buddy.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BuddyInfoEventTrigger", menuName = "Analytics/Racket/BuddyInfoEventTrigger")]
public class BuddyInfoAnalyticsInformation : PlayerInfoAnalyticsInformation
{
    [SerializeField] protected string _buddyParamName = "Buddy";
    protected IBuddy _buddy;

    protected override void OnTriggerLogic(object caller)
    {
        InjectBuddyInfoParams();

        base.OnTriggerLogic(caller);
    }

    protected virtual void InjectBuddyInfoParams()
    {
        if (_buddy == null)
        {
            return;
        }

        SetParamKeyToAddOrUpdate(_buddyParamName);
        SetParamValue(_buddy.Profile.Id);
    }

    public virtual void SetBuddy(IBuddy buddy)
    {
        _buddy = buddy;
    }
}
