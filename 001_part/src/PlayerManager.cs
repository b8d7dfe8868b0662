/*
 * Creates the heroes, keyed by join order from 0, and runs the per-frame flow for pause, drop-in
 * of another player and revive. Update stops when input is off or Time.timeScale is below 1, and
 * pauses when the Steam overlay is open; otherwise it reads each hero's Pause button and then,
 * outside cinematics, handles either drop-in or revive. Results are published through reactive
 * scriptables: CanDropIn, CanRevive and PlayerThatCanRevive for listeners, and AnyPlayerAlive,
 * which each hero's death updates and which drives CanProcessInput.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UniRx;
using UnityEngine;
using Time = UnityEngine.Time;

/// <summary>
///     Responsible for controlling the game player
/// </summary>
public class PlayerManager : MonoBehaviour
{
    /// <summary>
    /// ProcessDropInPlayer picks the value opposite the newest hero, so a joiner never repeats it.
    /// </summary>
    public enum Hero { RacketBoy = 0, RacketGirl }

    // Prefab of heroes
    [SerializeField] private GameObject _racketBoyPrefab;
    [SerializeField] private GameObject _racketGirlPrefab;

    // accessed by player index, player1 = 0, player2 = 1...
    private Dictionary<int, HeroController> _heroes = new Dictionary<int, HeroController>();

    // General events
    public HeroGameEvent OnAddPlayerInGame = new HeroGameEvent();
    public HeroGameEvent OnPlayerRevive = new HeroGameEvent();
    public VoidGameEvent OnPlayer2DropIn = new VoidGameEvent();
    public HeroGameEvent OnPauseCommand = new HeroGameEvent();

    /// <summary>
    /// Indexed by hero count minus one on drop-in and revive, so index 1 is used once a second hero
    /// exists.
    /// </summary>
    [SerializeField] [PositionHandle] public List<Vector3> _playersDropInPosition;
    /// <summary>
    /// Also bounds the Rewired player ids checked for Join, from 0 to _maxPlayers - 1.
    /// </summary>
    [SerializeField] private int _maxPlayers = 2;

    /// <summary>
    /// Follows AnyPlayerAlive through CanProcessInput; while false, Update does nothing.
    /// </summary>
    private bool _canProcessInput = true;

    public BoolReactiveScriptable AnyPlayerAlive;
    public BoolReactiveScriptable P1IsRacketBoy;
    public BoolReactiveScriptable OnGameFinish;

    private CompositeDisposable _disposable = new CompositeDisposable();


    [SerializeField] private ReactiveSavedGame _save;
    private StorySave _currentSave;
    /// <summary>
    /// The revived hero gets this much HP, and a donor needs strictly more and loses exactly this
    /// much: with 2, a donor at 5 drops to 3.
    /// </summary>
    [SerializeField] private int _stolenHpOnRevive = 2;

    public BoolReactiveScriptable CanDropIn;
    public BoolReactiveScriptable CanRevive;
    public IntReactiveScriptable PlayerThatCanRevive;

    private void Start()
    {
        // The story save may be absent: without one there is no arcade run and the join is not
        // saved.
        _disposable.Add(_save.Subscribe(data =>
        {
            data.TryGetCurrentStorySave(out _currentSave);
        }));
    }

    private void OnEnable()
    {
        CanDropIn.SetValue(false);
        CanRevive.SetValue(false);
        
        AnyPlayerAlive.SetValue(true);
        // When every hero is dead, AnyPlayerAlive turns false, which disables each active hero's
        // UserInput and stops its dash and motor.
        _disposable.Add(AnyPlayerAlive.Subscribe(CanProcessInput));

        //Disable all players on death
        _disposable.Add(OnGameFinish.Subscribe(b =>
        {
            // The published value is not checked, so any notification makes every existing hero
            // immortal and clears the inputs of those with a UserInput.
            foreach (KeyValuePair<int, HeroController> player in _heroes)
            {
                if (player.Value == null) continue;

                player.Value.GetDamageableBehaviour().SetImmortality(true);
                if(player.Value.UserInput == null) continue;
                
                player.Value.UserInput.ResetInputs();
            }
        }));
        
        ReInput.ControllerDisconnectedEvent += OnControllerDisconnectEvent;
    }

    private void OnDisable()
    {
        // Clear disposes the subscriptions and keeps the CompositeDisposable usable for the next
        // OnEnable; the save subscription from Start is in the same collection.
        _disposable?.Clear();
        
        ReInput.ControllerDisconnectedEvent -= OnControllerDisconnectEvent;
    }

    private void OnControllerDisconnectEvent(ControllerStatusChangedEventArgs args)
    {
        //if single player and still have a controller, we don't stop
        if (_heroes.Count == 1 && Singleton<GameInput>.Instance.InputP1.controllers.joystickCount > 0) return;
        
        TryDoAutoPause();
    }
    
    private void TryDoAutoPause()
    {
        // A scale below 1 counts as already paused or slowed, so no second pause is raised; the
        // pause is credited to the hero at index 0.
        if(Time.timeScale < 1) return;
        PauseGame(0);
    }

    private void Update()
    {
        if (!_canProcessInput) return;
        // With PowerUpSlowTime's default 0.5 the game stops here, so pause, drop-in and revive
        // wait until the scale is back to 1.
        if (Time.timeScale < 1) return;
        if (GameInput.SteamOverlayIsOpen)
        {
            TryDoAutoPause();
            return;
        }
        
        // Process all heroes pause input commands
        for (int i = 0; i < _heroes.Count; i++)
        {
            // The first hero not flagged dead whose Rewired player pressed Pause opens the pause
            // and ends this frame's work.
            if (CheckPlayerPauseInput(i) && !GetHeroControllerByPlayer(i).GetDamageableBehaviour().IsDie)
            {
                PauseGame(i);
                return;
            }
        }

        if (HasPlayerInCinematic())
        {
            CanDropIn.SetValue(false);
            CanRevive.SetValue(false);
            PlayerThatCanRevive.SetValue(0);
            return; // during a cinematic, nobody can drop in or revive, since some boss music control the reviving zone
        }

        // Revive is only considered when drop-in is unavailable, e.g. once every slot is filled.
        if (PlayerCanDropIn())
        {
            PlayerDropInLogic();
        }
        else if (PlayerCanRevive())
        {
            PlayerReviveLogic();
        }
    }

    private bool PlayerCanDropIn()
    {
        //if single player or everyone is in game, we dont check
        bool canDropIn = _currentSave?.ArcadeModeInfo.SessionInfo.InArcadeMode != true && _maxPlayers > 1 && _heroes.Count > 0 && _heroes.Count < _maxPlayers;
        // Writing only on change avoids notifying listeners every frame.
        if(canDropIn != CanDropIn.Value) CanDropIn.SetValue(canDropIn);
        return CanDropIn.Value;
    }

    private void PlayerDropInLogic()
    {
        //check all remaining players drop in control, we start by last (ex: two player an do controls are P2->P1)
        for (int i = _maxPlayers; i > _heroes.Count; i--)
        {
            // With _maxPlayers 2 and one hero only i = 2 runs, so only Rewired player 1 is
            // checked.
            if (CheckPlayerDropInInput(i - 1))
            {
                ProcessDropInPlayer();
                return;
            }
        }
    }
    
    private bool CheckPlayerDropInInput(int player)
    {
        Player rewiredPlayer = ReInput.players.GetPlayer(player);
        bool dropInInput = rewiredPlayer.GetButtonDown("Join");
        return dropInInput;
    }

    private void ProcessDropInPlayer()
    {
        Hero selectedHero = _heroes.Last().Value.Hero == Hero.RacketGirl ? Hero.RacketBoy : Hero.RacketGirl;
        HeroController newPlayer = CreateHeroPlayer(selectedHero);
        // Runs after CreateHeroPlayer has added the hero, which the drop-in position lookup relies
        // on.
        SetPlayerDropInState(newPlayer);
        
        OnPlayer2DropIn.Trigger();
        if (_currentSave != null)
            _currentSave.HaveTwoPlayer = true;
    }

    private bool PlayerCanRevive()
    {
        bool someoneCanRevive = false;
        int playerThatCanRevive = 0;
        List<HeroController> allActives = GetAllActivesHeroController();
        
        //if some player is not in the game but have some hp to revive, we can spawn it
        if (_heroes.Count > allActives.Count)
        {
            foreach (HeroController c in allActives)
            {
                // The first active hero with more HP than the stolen amount is the donor: with 2,
                // HP 3 qualifies and HP 2 does not.
                if (c.GetDamageableBehaviour().Hp > _stolenHpOnRevive)
                {
                    someoneCanRevive = true;
                    // Published as the other player's number: 2 when the donor is P1, otherwise 1;
                    // 0 when nobody can revive.
                    playerThatCanRevive = c.Player == "P1" ? 2 : 1;
                    break;
                }
            }
        }

        if (playerThatCanRevive != PlayerThatCanRevive.Value) PlayerThatCanRevive.SetValue(playerThatCanRevive);
        if(someoneCanRevive != CanRevive.Value) CanRevive.SetValue(someoneCanRevive);
        return CanRevive.Value;
    }

    private void PlayerReviveLogic()
    {
        //get the player diying
        for (int i = 0; i < _heroes.Count; i++)
        {
            // Keys run from 0 without gaps because CreateHeroPlayer uses the count as the key.
            if (!_heroes.TryGetValue(i, out HeroController hero)) return;
            if (hero.GetDamageableBehaviour().IsDie)
            {
                //if the die hero pressed he input to revive, we allow revive
                if (CheckPlayerDropInInput(i))
                {
                    ProcessReviveLogic(hero);
                    return;
                }
            }
        }
    }

    private void ProcessReviveLogic(HeroController heroToRevive)
    {
        // The hero is reactivated and set to _stolenHpOnRevive first, so it counts as living in
        // SetPlayerDropInState but cannot be the donor, whose HP must be strictly greater.
        heroToRevive.gameObject.SetActive(true);
        heroToRevive.GetDamageableBehaviour().ChangeHpValue(_stolenHpOnRevive);
        SetPlayerDropInState(heroToRevive);
        
        //Take the hp form other player (for now, only one of the operational players lost hp, it's the game rule)
        HeroController alivePlayerThatLostHp = GetAllLivesHeroController().Find(x => x.GetDamageableBehaviour().Hp > _stolenHpOnRevive);
        // ChangeHpValue gets the resulting HP here, not a delta.
        alivePlayerThatLostHp.GetDamageableBehaviour().ChangeHpValue(alivePlayerThatLostHp.GetDamageableBehaviour().Hp - _stolenHpOnRevive);

        //Trigger generical Revive event, and custom revive event specific for the player that was revived
        heroToRevive.OnRevive.Trigger();
        // Setup stores the payload before Trigger fires it, as when pausing or adding a player.
        OnPlayerRevive.Setup(heroToRevive);
        OnPlayerRevive.Trigger();
    }

    private bool CheckPlayerPauseInput(int player)
    {
        Player rewiredPlayer = ReInput.players.GetPlayer(player);
        bool pauseInput = rewiredPlayer.GetButtonDown("Pause");
        return pauseInput;
    }

    private void PauseGame(int player)
    {
        OnPauseCommand.Setup(GetHeroControllerByPlayer(player));
        OnPauseCommand.Trigger();
    }

    public HeroController CreateHeroPlayer(Hero selectedHero)
    {
        HeroController newHero = CreateHero(selectedHero);
        // The key is the count before adding, matching the P1, P2 name CreateHero gave from the
        // same count.
        _heroes.Add(_heroes.Count, newHero);
        
        OnAddPlayerInGame.Setup(newHero);
        OnAddPlayerInGame.Trigger();
        
        newHero.GetDamageableBehaviour().OnDie.Register(info =>
        {
            bool tPlayerAlive = TherePlayerAlive();
            AnyPlayerAlive.SetValue(tPlayerAlive);
        });
        
        return newHero;
    }
    
    private HeroController CreateHero(Hero selectedCharacter)
    {
        // Only the first hero sets this; forcing the notify runs listeners even when the value is
        // unchanged.
        if (_heroes.Count == 0) P1IsRacketBoy.SetValueAndForceNotify(selectedCharacter == Hero.RacketBoy);
        
        HeroController hero = Create.Object(GetHeroPrefab(selectedCharacter), null).GetComponent<HeroController>();

        hero.Player = "P" + (_heroes.Count + 1);
        hero.Hero = selectedCharacter;
        return hero;
    }

    private GameObject GetHeroPrefab(Hero selectedHero)
    {
        GameObject prefab = null;
        switch (selectedHero)
        {
            case Hero.RacketBoy:
                prefab = _racketBoyPrefab;
                break;
            case Hero.RacketGirl:
                prefab = _racketGirlPrefab;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(selectedHero), selectedHero, null);
        }

        return prefab;
    }

    private void SetPlayerDropInState(HeroController newPlayer)
    {
        int currentLivesPlayers = GetAllLivesHeroController().Count;
        // With exactly one living hero there is nobody to copy, so the hero keeps its spawn state
        // and position.
        if (currentLivesPlayers == 1) return;

        HeroController characterBeingControlled = GetAllLivesHeroController().Find(x => !x.Player.Equals(newPlayer.Player));
        if (characterBeingControlled == null) return;

        // The newcomer copies the partner's cinematic state, otherwise gets Normal, plus its input
        // enablement and skip ability, so both stay in step.
        newPlayer.SetState(characterBeingControlled.State == HeroController.HeroState.Cinematic ? HeroController.HeroState.Cinematic : HeroController.HeroState.Normal);

        newPlayer.UserInput.enabled = characterBeingControlled.UserInput.enabled;
        newPlayer.UserInput.SkipInputController.SetCanDoSkip(characterBeingControlled.UserInput.SkipInputController.CanDoSkip);

        // On a revive this is still the last index, not the revived hero's own one.
        newPlayer.gameObject.transform.position = _playersDropInPosition[_heroes.Count - 1];   //count already updated
        newPlayer.EnableInvunerableTime();
    }

    private bool HasPlayerInCinematic()
    {
        bool playerInCinematic = false;
        List<HeroController> allLives = GetAllLivesHeroController();
        foreach (HeroController c in allLives)
        {
            playerInCinematic = c.State == HeroController.HeroState.Cinematic;
            if(playerInCinematic) break;
        }

        return playerInCinematic;
    }

    public List<HeroController> GetAllActivesHeroController()
    {
        return _heroes.Values.ToList().FindAll(x => x.isActiveAndEnabled);
    }

    public List<HeroController> GetAllLivesHeroController()
    {
        // GetAllActivesHeroController applies the same test without the HP check.
        return _heroes.Values.ToList().FindAll(x => x.isActiveAndEnabled && x.GetDamageableBehaviour().Hp > 0);
    }

    public bool TherePlayerAlive()
    {
        // The list is rebuilt for each check; returns true at the first living hero not flagged
        // IsDie.
        for (int i = 0; i < GetAllLivesHeroController().Count; i++)
        {
            if (!GetAllLivesHeroController()[i].GetDamageableBehaviour().IsDie) return true;
        }

        return false;
    }

    public HeroController GetHeroControllerByPlayer(int player)
    {
        // Dictionary indexer, so an unknown index throws KeyNotFoundException.
        return _heroes[player];
    }

    public void CanProcessInput(bool canProcessInput)
    {
        _canProcessInput = canProcessInput;

        foreach (HeroController hero in _heroes.Values)
        {
            // Null and inactive heroes are skipped and keep their previous input setting.
            if (hero == null || !hero.isActiveAndEnabled) continue;

            hero.gameObject.GetComponent<UserInput>().enabled = _canProcessInput;

            if (!_canProcessInput)
            {
                hero.Dash.ForceStop();
                hero.GetMotor().Stop();
            }
        }
    }

    public void ForcePlayersToNormalState()
    {
        foreach (HeroController hero in _heroes.Values)
        {
            hero.SetState(HeroController.HeroState.Normal);
        }
    }
}
