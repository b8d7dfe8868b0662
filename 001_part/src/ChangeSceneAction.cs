using UnityEngine;

/// <summary>
/// Global event that loads its scene when raised.
/// </summary>
[CreateAssetMenu(fileName = "ChangeSceneAction", menuName = "GlobalEvent/Levels/ChangeSceneAction")]
public class ChangeSceneAction : GlobalEvent
{
    [SerializeField] private string _sceneName;

    protected override void OnTriggerLogic(object caller)
    {
        SceneTransitionManager.LoadScene(true, _sceneName);
        base.OnTriggerLogic(caller);
    }
}
