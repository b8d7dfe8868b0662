/*
 * Runs a boss stage. Setup takes the boss data and an optional background. SetupManagers hands the
 * bosses to BossManager before the shared setup, and StartLogic starts the bosses and then leads
 * into the level start. The level finishes when BossManager reports every boss finished while a
 * player is still alive. Tutorials never run here.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using System.Linq;

public class BossLevelEnvironment : BaseLevelEnvironment
{
    protected BossLevelData _levelData;

    public BossManager BossManager;

    public override void Setup(BaseLevelData data, int playerNumbers = 1)
    {
        // Data that is not a BossLevelData leaves _levelData null.
        _levelData = data as BossLevelData;
        _playerNumbers = playerNumbers;
        if (_levelData.LevelBackground != null)
        {
            LevelBackground = Instantiate(_levelData.LevelBackground);
        }
    }

    public override BaseLevelData GetBaseLevelData()
    {
        return _levelData;
    }

    public override void StartLogic()
    {
        BossManager.StartBosses();

        // If the first boss is marked FastBossLoad, the intro and start cinematic are skipped and
        // the level starts at once. The Bosses list must have at least one entry.
        if (_levelData.Bosses.First().FastBossLoad)
        {
            PlayerManager.CanProcessInput(true);
            ProcessBeforeStartLevelTutorial();
        }
        else if (_levelData.LevelIntro != null)
            ProcessLevelIntro();
        else if (_levelData.StartLevelCinematic != null)
            ProcessStartLevelCinematic();
        else
        {
            PlayerManager.ForcePlayersToNormalState();
            PlayerManager.CanProcessInput(true);
            ProcessBeforeStartLevelTutorial();
        }
    }

    protected override void ProcessBeforeStartLevelTutorial()
    {
        OnStartLevel.Trigger();
    }

    protected override void SetupManagers()
    {
        BossManager.OnFinishAllBosses.Register(OnFinishAllBosses);
        BossManager.Setup(_levelData.Bosses);

        base.SetupManagers();
    }

    protected virtual void OnFinishAllBosses()
    {
        // Finishing needs a living player; with none alive the level does not finish here.
        if (!PlayerManager.AnyPlayerAlive.Value)
            return;

        PlayerManager.CanProcessInput(false);
        ComboManager.ResetComboMultiplier();

        // The coroutine is started by its name. After the next fixed update it computes the final
        // score, then fires OnFinishLevel and AfterFinishLevel in that order.
        StartCoroutine("WaitOneFrameAndFinish");
    }

    protected IEnumerator WaitOneFrameAndFinish()
    {
        yield return new WaitForFixedUpdate();

        ScoreManager.CalcFinalScore();
        OnFinishLevel.Trigger();
        AfterFinishLevel.Trigger();
    }

    protected override HUDMediator SetupUI()
    {
        var hud = base.SetupUI();
        if(hud != null)
        {
            hud.SetupBossInfo(this);
        }
        return hud;
    }
}
