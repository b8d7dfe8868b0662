/*
 * Forwards level setup, boss setup and the initial score to the matching HUD components. Start
 * points the canvas at the scene's UICamera and leaves it unchanged if none is found.
 */
using UnityEngine;

public class HUDMediator : MonoBehaviour
{
    [SerializeField] private HUDPlayer _hudPlayer;
    [SerializeField] private HUDBoss _hudBoss;
    [SerializeField] private HUDMissions _hudMissions;
    [SerializeField] private HUDScore _hudScore;
    private Canvas _canvas;

    private void Start()
    {
        _canvas = GetComponent<Canvas>();
        var uiCamera = FindObjectOfType<UICamera>();
        if (uiCamera == null) return;

        _canvas.worldCamera = uiCamera.Camera;
    }

    public void Setup(BaseLevelEnvironment environment)
    {
        _hudPlayer.Setup(environment.PlayerManager);
        _hudMissions.Setup();
    }

    public void SetupBossInfo(BossLevelEnvironment bossLevelEnvironment)
    {
        // The boss HUD is set up only when the environment has a boss manager; otherwise it never
        // subscribes to a presentation.
        if (bossLevelEnvironment.BossManager != null)
        {
            _hudBoss.Setup(bossLevelEnvironment.BossManager, bossLevelEnvironment.LevelBackground);
        }
    }

    public void SetupInitialScore(long score)
    {
        _hudScore.SetupInitialScore(score);
    }
}
