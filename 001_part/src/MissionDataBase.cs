/*
 * Asset listing all missions, searched linearly by UID. A missing UID gives null, and duplicate
 * UIDs give the first match.
 */
using System.Linq;
using UnityEngine;


[CreateAssetMenu(fileName = "MissionDataBase", menuName = "Missions/DataBase")]
public class MissionDataBase : CustomScriptableObject
{
    public MissionDefinition[] Missions;

    public MissionDefinition FindMissionByUID(string savedMissionMissionUid)
    {
        return Missions.FirstOrDefault(x => x.UID == savedMissionMissionUid);
    }
}
