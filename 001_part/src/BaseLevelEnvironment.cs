/*
 * Drives one level's life once Setup has given it its data. Build wires the managers, creates the
 * heroes, applies saved arcade health and score, sets up the HUD, spawns start objects, warms
 * object pools and starts sounds. A subclass's StartLogic then leads through the intro, the start
 * cinematic and the tutorials to OnStartLevel. The level ends through OnFinishLevel, raised by a
 * subclass, or through OnEndLevel, which follows the end cinematic once CallEndCinematicEvent
 * turns true and stops the start sounds. The current story save, read in Build, decides between
 * arcade behaviour and missions with tutorials.
 */
using UnityEngine;
using System.Collections.Generic;
using FMOD.Studio;
using UniRx;

public abstract class BaseLevelEnvironment : MonoBehaviour
{
    [SerializeField]
    protected ReactiveSavedGame _save;
    protected StorySave _currentSave;

    public VoidGameEvent OnEnableEvent = new VoidGameEvent();
    public VoidGameEvent OnFinishLevelIntro = new VoidGameEvent();
    public VoidGameEvent OnStartLevel = new VoidGameEvent();
    public VoidGameEvent OnFinishLevel = new VoidGameEvent();
    public VoidGameEvent AfterFinishLevel = new VoidGameEvent();
    public VoidGameEvent OnEndLevel = new VoidGameEvent();
    public VoidGameEvent OnFinishSetupLevel = new VoidGameEvent();

    public ComboManager ComboManager;

    [HideInInspector]
    public LevelBackground LevelBackground;

    public GameTutorialController GameTutorialController;
    public PlayerManager PlayerManager;
    public MissionManager MissionManager;
    public ScoreManager ScoreManager;
    public InGameUI InGameUI;
    public BoolReactiveScriptable CallEndCinematicEvent;

    private CompositeDisposable _disposable = new CompositeDisposable();
    /// <summary>
    /// Setup sets this value, and SetupPlayers raises it to 2 when the save has two players.
    /// SetupArcadeMode reads it to decide whether player 2's health applies.
    /// </summary>
    protected int _playerNumbers = 1;

    /// <summary>
    /// Handles of the sounds started by PlayStartSounds, kept so that StopAllSoundsEvents can stop
    /// them when the level ends.
    /// </summary>
    protected readonly List<EventInstance> _soundEvents = new List<EventInstance>();

    public abstract BaseLevelData GetBaseLevelData();
    public abstract void StartLogic();
    public abstract void Setup(BaseLevelData data, int playerNumbers = 1);

    #region Unity Events

    #region Enable / Disable

    protected virtual void OnEnable()
    {
        OnEnableEvent.Trigger();
        if (CallEndCinematicEvent != null)
        {
            // The subscription is held in _disposable so that OnDisable can drop it.
            _disposable.Add(CallEndCinematicEvent.Subscribe((b) =>
            {
                var data = GetBaseLevelData();
                // A false value or missing level data does nothing. Otherwise every hero still
                // alive becomes immortal before the level wraps up.
                if (!b || data == null)
                    return;
                foreach (var hero in PlayerManager.GetAllLivesHeroController())
                {
                    hero.GetDamageableBehaviour().SetImmortality(true);
                }

                // Without an end cinematic the level ends at once.
                if (data.EndLevelCinematic != null)
                    ProcessEndCinematic();
                else
                    OnEndLevel.Trigger();
            }));
        }
    }

    protected virtual void OnDisable()
    {
        // Clearing disposes the subscription but keeps the container usable, so OnEnable subscribes
        // again if the object is re-enabled.
        _disposable.Clear();
    }

    #endregion

    #endregion

    #region Protected Methods

    /// <summary>
    /// Sets the stage up once Setup has given it its data. Managers come before players so the
    /// heroes created here get the environment's handlers; the HUD comes after them.
    /// </summary>
    public virtual void Build()
    {
        // The _currentSave filled here is read by the setup steps below.
        _save.Value.TryGetCurrentStorySave(out _currentSave);

        SetupManagers();
        SetupPlayers();
        SetupArcadeMode();
        SetupUI();
        SpawnObjectOnBuildLevel();
        PreloadPoolObjects();
        PlayStartSounds();

        // These registrations hook the environment's events to the level's own logic. Starting
        // triggers the data's OnStartLevel and observer tutorials. Finishing triggers the data's
        // OnFinishLevel and the level info's OnSucessLevel. Ending stops the start sounds.
        OnStartLevel.Register(OnStartLevelLogic);
        OnFinishLevel.Register(OnFinishLevelLogic);
        OnEndLevel.Register(OnEndGame);

        OnFinishSetupLevel.Trigger();
        // The level data asset's event is raised after the environment's own.
        GetBaseLevelData().OnFinishSetupLevel.Trigger();
    }

    private void PlayStartSounds()
    {
        foreach (var soundConfig in GetBaseLevelData().StartSoundConfigs)
        {
            // Each config is bound to this GameObject before it plays.
            soundConfig.Initialize(gameObject);
            _soundEvents.Add(soundConfig.Play());
        }
    }

    protected virtual HUDMediator SetupUI()
    {
        var hud = FindObjectOfType<HUDMediator>();
        if (hud != null)
        {
            hud.Setup(this);
            // In arcade mode the HUD starts from the score carried over from earlier levels.
            if (_currentSave.ArcadeModeInfo.SessionInfo.InArcadeMode)
                hud.SetupInitialScore(_currentSave.ArcadeModeInfo.SessionInfo.CurrentScore);
        }
        return hud;
    }

    protected virtual void SetupArcadeMode()
    {
        if (_currentSave == null)
            return;

        // Saved HP drives each hero. A value of 0 kills the hero and removes its visual. A
        // positive value replaces the hero's HP and turns on arcade mode. A negative value leaves
        // the hero as created. Example: P1HP 3 gives player 1's hero 3 HP in arcade mode.
        if (_currentSave.ArcadeModeInfo.SessionInfo.P1HP == 0)
        {
            PlayerManager.GetHeroControllerByPlayer(0).GetDamageableBehaviour().ForceDie();
            PlayerManager.GetHeroControllerByPlayer(0).Visual.DestroyHero();
        }
        else if (_currentSave.ArcadeModeInfo.SessionInfo.P1HP > 0)
        {
            PlayerManager.GetHeroControllerByPlayer(0).GetDamageableBehaviour().SetCurrentHP(_currentSave.ArcadeModeInfo.SessionInfo.P1HP);
            PlayerManager.GetHeroControllerByPlayer(0).SetArcadeMode(true);
        }

        // Player 2's saved HP is used only when two players were created.
        if (_playerNumbers == 2)
        {
            if (_currentSave.ArcadeModeInfo.SessionInfo.P2HP == 0)
            {
                PlayerManager.GetHeroControllerByPlayer(1).GetDamageableBehaviour().ForceDie();
                PlayerManager.GetHeroControllerByPlayer(1).Visual.DestroyHero();
            }
            else if (_currentSave.ArcadeModeInfo.SessionInfo.P2HP > 0)
            {
                PlayerManager.GetHeroControllerByPlayer(1).GetDamageableBehaviour().SetCurrentHP(_currentSave.ArcadeModeInfo.SessionInfo.P2HP);
                PlayerManager.GetHeroControllerByPlayer(1).SetArcadeMode(true);
            }
        }
    }

    protected virtual void SetupManagers()
    {
        PlayerManager.OnAddPlayerInGame
           .Register(OnPlayerAddedOnEnvironment);

        // Arcade mode carries the score over and sets up no missions; otherwise missions come from
        // the level info.
        if (_currentSave.ArcadeModeInfo.SessionInfo.InArcadeMode)
            ScoreManager.SetupInitialScore(_currentSave.ArcadeModeInfo.SessionInfo.CurrentScore);
        else
            MissionManager.Setup(GetBaseLevelData().Infos);
    }

    protected virtual void OnPlayerAddedOnEnvironment(HeroController hero)
    {
        // Each hero's pickups and buddy changes feed that hero's own level statistics.
        hero.Collector.OnCollect.Register(
            (collectable, collector) =>
            {
                hero.LevelStatistics.OnHeroCollect(collectable, collector);
            });

        hero.BuddyController.OnBuddyGet
            .Register((buddy) =>
            {
                hero.LevelStatistics.OnBuddyGetOrUpgrade(buddy);
            });

        hero.BuddyController.OnBuddyUpgrade
            .Register((buddy) =>
            {
                hero.LevelStatistics.OnBuddyGetOrUpgrade(buddy);
            });

        hero.BuddyController.OnBuddyDie
            .Register((buddy) =>
            {
                hero.LevelStatistics.OnBuddyDie(buddy);
            });

        // Any damage this hero takes resets the shared combo multiplier.
        hero.GetDamageableBehaviour().OnDamageTaken
            .Register((damageInfo) =>
            {
                ComboManager.ResetComboMultiplier();
            });

        hero.OnChageState.Register(ComboManager.OnHeroChangeState);

        hero.GetDamageableBehaviour().OnDie
            .Register((DamageInfo) =>
            {
                // The final score is computed once the last living player dies.
                if (!PlayerManager.TherePlayerAlive())
                {
                    ScoreManager.CalcFinalScore();
                }
            });

        // Unity's bool conversion treats a destroyed InGameUI the same as a missing one.
        if (InGameUI)
            InGameUI.OnHeroAdded(hero);
    }

    protected virtual void SetupPlayers()
    {
        // Character 0 is used unless a save gives another.
        int currentCharacter = 0;

        if (_currentSave != null)
        {
            // Player 2 always gets the other hero: when character 0 is chosen P1 is RacketBoy and
            // P2 is RacketGirl, otherwise the reverse.
            currentCharacter = _currentSave.Player1Infos.CurrentCharacter;

            if (_currentSave.HaveTwoPlayer)
                _playerNumbers = 2;
        }

        for (int i = 0; i < _playerNumbers; i++)
        {
            // Players 1 and 2 start at the positions that AutoCorrectLevelLimits holds for them.
            if (i == 0)
                PlayerManager.CreateHeroPlayer(currentCharacter == 0 ? PlayerManager.Hero.RacketBoy : PlayerManager.Hero.RacketGirl).transform.position = AutoCorrectLevelLimits.Instance.P1InitialPosition.position;
            else
                PlayerManager.CreateHeroPlayer(currentCharacter == 0 ? PlayerManager.Hero.RacketGirl : PlayerManager.Hero.RacketBoy).transform.position = AutoCorrectLevelLimits.Instance.P2InitialPosition.position;
        }
    }

    protected virtual void ProcessLevelIntro()
    {
        // Input stays off while the intro plays, and the rest of the start chain runs when the
        // intro object is destroyed.
        PlayerManager.CanProcessInput(false);
        Create.Object<LevelIntroObject>(GetBaseLevelData().LevelIntro)
            .OnDestroyEvent.Register(() =>
            {
                PlayerManager.CanProcessInput(true);
                OnFinishLevelIntro.Trigger();
                // The chain runs the intro, then the start cinematic if there is one, then the
                // tutorials, then OnStartLevel.
                if (GetBaseLevelData().StartLevelCinematic != null)
                    ProcessStartLevelCinematic();
                else
                    ProcessBeforeStartLevelTutorial();
            });
    }

    protected virtual void ProcessStartLevelCinematic()
    {
        // Input comes back only when the cinematic finishes, and the tutorial step follows.
        PlayerManager.CanProcessInput(false);
        var cinematic = Instantiate(GetBaseLevelData().StartLevelCinematic);
        cinematic.StartCinematic();
        cinematic.OnFinishCinematic.Register(() =>
        {
            PlayerManager.CanProcessInput(true);
            ProcessBeforeStartLevelTutorial();
        });
    }

    protected virtual void ProcessEndCinematic()
    {
        // Input stays enabled through the end cinematic only when
        // CancelPlayerInputAfterEndLevelCinematic is false.
        PlayerManager.CanProcessInput(!GetBaseLevelData().CancelPlayerInputAfterEndLevelCinematic);
        var cinematic = Instantiate(GetBaseLevelData().EndLevelCinematic);
        cinematic.StartCinematic();
        cinematic.OnFinishCinematic.Register(() =>
        {
            // With FinishLevelAfterEndLevelCinematic false, finishing the cinematic does not end
            // the level.
            if (GetBaseLevelData().FinishLevelAfterEndLevelCinematic)
                OnEndLevel.Trigger();
        });
    }

    protected virtual void ProcessBeforeStartLevelTutorial()
    {
        // Arcade sessions and levels without a tutorial controller skip tutorials and start at
        // once. Otherwise OnStartLevel waits until the before-start tutorials report they are
        // finished.
        if (GameTutorialController == null || _currentSave.ArcadeModeInfo.SessionInfo.InArcadeMode)
            OnStartLevel.Trigger();
        else
        {
            GameTutorialController.OnFinishBeforeStartLevelTutorials.Register(() =>
            {
                OnStartLevel.Trigger();
            });
            GameTutorialController.TryProcessBeforeStartLevelTutorial();
        }
    }

    protected virtual void ProcessObserverObjectsTutorial()
    {
        // Observer tutorials run once the level has started, and never in arcade mode.
        if (GameTutorialController == null || _currentSave.ArcadeModeInfo.SessionInfo.InArcadeMode)
            return;

        GameTutorialController.TryProcessObserverObjectsTutorial();
    }

    protected virtual void SpawnObjectOnBuildLevel()
    {
        foreach (var obj in GetBaseLevelData().SpawnObjectsOnStart)
        {
            // Keeping the prefab's name drops the "(Clone)" suffix that Unity adds to instances.
            Instantiate(obj).name = obj.name;
        }
    }

    protected virtual void PreloadPoolObjects()
    {
        var allObjs = new List<WorldObject>();
        SpawnInfo info = new SpawnInfo();
        // Preloaded objects are spawned at (5, 5, 5).
        info.SetPosition(Vector3.one * 5);

        foreach (var pool in GetBaseLevelData().PreloadPoolSources)
        {
            foreach (var preloadObj in pool.PreloadObjectInfos)
            {
                // Every object is spawned before any is destroyed, so Amount instances of each
                // source exist at the same moment; all are then destroyed together.
                for (int i = 0; i < preloadObj.Amount; i++)
                {
                    allObjs.Add(preloadObj.PoolObjectSpawnSource.Spawn(info).GetComponent<WorldObject>());
                }
            }
        }

        foreach (var obj in allObjs)
            obj.ForceDestroy();

        allObjs.Clear();
    }

    public virtual void ForceDestroy()
    {
        Destroy(gameObject);
    }

    #endregion

    #region Callback Methods

    protected virtual void OnEndGame()
    {
        StopAllSoundsEvents();
    }

    private void OnStartLevelLogic()
    {
        ProcessObserverObjectsTutorial();
        GetBaseLevelData().OnStartLevel.Trigger();
    }

    private void OnFinishLevelLogic()
    {
        GetBaseLevelData().OnFinishLevel.Trigger();
        GetBaseLevelData().Infos.OnSucessLevel.Trigger();
    }

    #endregion

    #region Public Methods

    public void StopAllSoundsEvents()
    {
        if (_soundEvents == null)
            return;

        foreach (EventInstance instance in _soundEvents)
        {
            // Invalid (already released) instances are skipped; the rest are still stopped.
            if (!instance.isValid())
                continue;
            // ALLOWFADEOUT lets each sound fade out instead of cutting off.
            instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
    }
    #endregion
}
