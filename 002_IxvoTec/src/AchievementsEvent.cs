/*
 * Achievement event asset whose key starts from a serialized default via Setup and can be replaced
 * with SetKey; each trigger hands the event to AchievementsService.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Simple Achievement Event", menuName = "CustomScriptables/Achievements/SimpleEvent")]
public class AchievementsEvent : GlobalEvent
{
    [SerializeField]
    protected string DefaultKey;

    protected string RuntimeKey;
    public string Key => RuntimeKey;

    public virtual void Setup()
    {
        RuntimeKey = DefaultKey;
    }

    public virtual void SetKey(string key)
    {
        RuntimeKey = key;
    }

    protected override void OnTriggerLogic(object caller)
    {
        base.OnTriggerLogic(caller);

        AchievementsService.ProcessAsync(this);
    }
}
