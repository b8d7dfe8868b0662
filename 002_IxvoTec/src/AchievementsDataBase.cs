/*
 * Lists achievement events; Initialize calls Setup on each non-null entry, resetting every listed
 * event's runtime key to its serialized default.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AchievementsDataBase", menuName = "CustomScriptables/Achievements/DataBase")]
public class AchievementsDataBase : CustomScriptableObject
{
    public AchievementsEvent[] Events;

    public void Initialize()
    {
        for (int i = 0; i < Events.Length; i++)
        {
            var achievementEvent = Events[i];
            if (achievementEvent != null)
            {
                achievementEvent.Setup();
            }
        }
    }
}
