/*
 * Asset holding a level's tutorial timeline entries. GetProgressObjects returns them in order as a
 * new list typed as their GameTimeProgressExecution base.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

[CreateAssetMenu(fileName = "GameTutorialLevelConfig", menuName = "CustomScriptables/Tutorial/LevelConfig")]
public class GameTutorialLevelConfig : CustomScriptableObject
{
    public List<GameTutorialTimeProgressInfo> TutorialInfos;

    public List<GameTimeProgressExecution> GetProgressObjects()
    {
        return TutorialInfos.Select(x => (GameTimeProgressExecution)x).ToList();
    }
}
