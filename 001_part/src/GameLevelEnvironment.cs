/*
 * Runs a timed stage. Setup builds the background from the data. SetupManagers gives the time
 * progress controller the progress objects from the background, waves, cinematics and tutorial
 * config, and starts it when the level starts. The level finishes when the time progress ends with
 * a player alive, and the time progress pauses when every player has died.
 */
using UnityEngine;
using System.Collections;

public class GameLevelEnvironment : BaseLevelEnvironment
{
    protected GameLevelData _levelData;

    public GameTimeProgressController TimeProgress;

    public override void Setup(BaseLevelData data, int playerNumbers = 1)
    {
        _levelData = data as GameLevelData;
        _playerNumbers = playerNumbers;
        // A background is required here, unlike in boss stages.
        LevelBackground = Instantiate(_levelData.LevelBackground);
    }

    public override BaseLevelData GetBaseLevelData()
    {
        return _levelData;
    }

    public override void StartLogic()
    {
        if (_levelData.LevelIntro != null)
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

    protected override void SetupManagers()
    {
        OnStartLevel.Register(()=> 
        {
            TimeProgress.StartTimeProgress();
        });

        TimeProgress.OnFinishTimeProgress.Register(OnFinishTimeProgress);

        // Setup sets LevelBackground, so it must run before Build.
        if (LevelBackground != null)
            TimeProgress.AddGameTimeProgressList(LevelBackground.GetProgressObjects());

        if (_levelData.Waves != null)
            TimeProgress.AddGameTimeProgressList(_levelData.Waves.GetProgressObjects());

        if (_levelData.Cinematics != null)
            TimeProgress.AddGameTimeProgressList(_levelData.Cinematics.GetProgressObjects());

        if (_levelData.TutorialLevelConfig != null)
            TimeProgress.AddGameTimeProgressList(_levelData.TutorialLevelConfig.GetProgressObjects());
        
        // The shared setup runs last, after the time progress is wired.
        base.SetupManagers();
    }

    protected virtual void OnFinishTimeProgress()
    {
        if (!PlayerManager.AnyPlayerAlive.Value)
            return;

        PlayerManager.CanProcessInput(false);
        ComboManager.ResetComboMultiplier();

        // This is the same finish path as in boss stages. After the next fixed update the final
        // score is computed, then OnFinishLevel and AfterFinishLevel fire.
        StartCoroutine("WaitOneFrameAndFinish");
    }

    protected IEnumerator WaitOneFrameAndFinish()
    {
        yield return new WaitForFixedUpdate();

        ScoreManager.CalcFinalScore();
        OnFinishLevel.Trigger();
        AfterFinishLevel.Trigger();
    }

    protected override void OnPlayerAddedOnEnvironment(HeroController hero)
    {
        hero.GetDamageableBehaviour().OnDie.Register(
            (damageInfo) =>
            {
                if (!PlayerManager.TherePlayerAlive())
                {
                    TimeProgress.PauseTimeProgress();
                }
            });

        base.OnPlayerAddedOnEnvironment(hero);
    }

    public override void ForceDestroy()
    {
        // The timer is paused before its component is destroyed; the whole environment is
        // destroyed after it.
        TimeProgress.PauseTimeProgress();
        Destroy(TimeProgress);
        TimeProgress = null;
        base.ForceDestroy();
    }
}
