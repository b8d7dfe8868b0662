/*
 * Keeps a hero's single current buddy in step with the saved game and with the hero's attack
 * inputs. Awake caches the HeroController. Its Profile.CurrentBuddy is the shared state that the
 * other methods read and write. Start loads the buddy recorded for this player from the first save
 * value. At play time, CatchBuddy, GetCapsule and the change-buddy action replace or upgrade that
 * buddy. Each new buddy passes through SetupBuddy, which binds the configured attack trigger and
 * relays the buddy's events. Each change is written back through UpdateBuddySaveInfos, where an
 * empty id means no buddy.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;

public class BuddyOwner : MonoBehaviour, IBuddyOwner
{

    protected HeroController _hero;

    GameObject IBuddyOwner.gameObject => gameObject;

    public bool HasBuddy => _hero.Profile.CurrentBuddy != null;

    [SerializeField]
    private ReactiveSavedGame _save;

    private StorySave _currentSave;

    [SerializeField]
    private BuddyDataBase _buddies;

    [SerializeField] private GameCondition _player1HasBuddy;

    [SerializeField]
    private ChangeBuddyAction _changeBuddyAction;

    [SerializeField]
    private IBuddyGameEvent _onBuddyUpgrade;
    public IBuddyGameEvent OnBuddyUpgrade => _onBuddyUpgrade;

    [SerializeField]
    private IBuddyGameEvent _onBuddyGet;
    public IBuddyGameEvent OnBuddyGet => _onBuddyGet;

    [SerializeField]
    private IBuddyGameEvent _onBuddyDie;
    public IBuddyGameEvent OnBuddyDie => _onBuddyDie;

    [SerializeField]
    private IBuddyGameEvent _onBuddyRelease;
    public IBuddyGameEvent OnBuddyRelease => _onBuddyRelease;

    public IBuddyGameEvent OnBuddyTryAttack;

    public IBuddyGameEvent OnBuddyStartLogic;

    public IBuddyGameEvent OnBuddyReadyToAtk;

    public VoidGameEvent OnPickRepeatBuddyInMaxLevel;

    [SerializeField]
    private BuddyAttackControlType _buddyAttackControlType = BuddyAttackControlType.CHARGE_RACKET;

    [SerializeField]
    private float _coolDown = 0.5f;

    private bool _readyBuddyAttackBtn;
    /// <summary>
    /// The raw flag is true only in CUSTOM_BUTTOM mode, set in Awake and again by SetupBuddy. This
    /// property is therefore true only when that mode is active and a buddy exists.
    /// </summary>
    public bool ReadyBuddyAttackBtn => _readyBuddyAttackBtn && _hero.Profile.CurrentBuddy != null;

    public bool BuddyProtectTakePush => _hero.Profile.CurrentBuddy != null && _hero.Profile.CurrentBuddy.BuddyProtectTakePush();

    /// <summary>
    /// Set by TryUseBuddyAttack and cleared by FixedUpdate once _cDuration passes _coolDown;
    /// Attacking exposes it.
    /// </summary>
    private bool _Atking;

    private float _cDuration;

    private UniRx.CompositeDisposable _disposable = new UniRx.CompositeDisposable();

    public bool Attacking => _Atking;

    private void OnDestroy()
    {
        _disposable.Dispose();
    }

    protected void Awake()
    {
        _hero = GetComponent<HeroController>();
        _readyBuddyAttackBtn = _buddyAttackControlType == BuddyAttackControlType.CUSTOM_BUTTOM;
        _Atking = false;
        _cDuration = 0;

        // The second delegate ends this registration once the component is destroyed or disabled,
        // so a gone or inactive owner no longer reacts to the action.
        _changeBuddyAction.AfterExecute.Register((eventInfo) =>
        {
            OnChangeBuddyAction();
        },()=>this==null||!isActiveAndEnabled);
    }

    private void FixedUpdate()
    {
        if (GameEnvironment.Paused) return;

        // Unscaled time is used, so the time scale does not slow the clock. The clock keeps
        // running between attacks, stops while paused, and is reset to zero by TryUseBuddyAttack.
        _cDuration += Time.unscaledDeltaTime;

        if (!_Atking) return;

        // Example: with _coolDown 0.5, Attacking stays true until more than 0.5 unscaled seconds
        // of unpaused time have accumulated since the last attack.
        if (_cDuration > _coolDown)
        {
            _Atking = false;
        }



    }

    /// <summary>
    /// Acts only once a story save is known. If the saved buddy id already matches the active
    /// buddy, that buddy is kept. Otherwise the active buddy is destroyed and the saved one is
    /// spawned in its place.
    /// </summary>
    private void OnChangeBuddyAction()
    {
        if (_currentSave!=null)
        {
            SavedBuddy cBuddy = _currentSave.GetSavedBuddyByPlayerId(_hero.Player);
            if ((_hero.Profile.CurrentBuddy!=null)&&(_hero.Profile.CurrentBuddy.Profile.isActiveAndEnabled))
            {
                if (cBuddy.BuddyUID.Equals(_hero.Profile.CurrentBuddy.Profile.Id)) return;
                _hero.Profile.CurrentBuddy.ForceDestroy();
            }

            LoadBuddyFromStorySave(_currentSave.GetSavedBuddyByPlayerId(_hero.Player));
        }
    }

    protected IEnumerator Start()
    {
        yield return new WaitForFixedUpdate();

        if (_save!=null)
        {

            bool loadedBuddy = false;
            _disposable.Add(_save.Subscribe(data =>
            {
                // Only the first save value loads a buddy. The flag is set even when no story save
                // is found, so that first value decides. The subscription itself stays alive until
                // OnDestroy disposes it.
                if (loadedBuddy) return;
                if (data.TryGetCurrentStorySave(out _currentSave))
                {

                    if (_currentSave.ArcadeModeInfo.SessionInfo.InArcadeMode)
                    {
                        // Any player id other than "P1" reads the second player's arcade buddy.
                        string bId = _hero.Player == "P1"
                            ? _currentSave.ArcadeModeInfo.SessionInfo.P1Buddy
                            : _currentSave.ArcadeModeInfo.SessionInfo.P2Buddy;
                        LoadBuddyFromArcadeSave(bId);
                    }
                    else
                    {
                        LoadBuddyFromStorySave(_currentSave.GetSavedBuddyByPlayerId(_hero.Player));
                    }

                }

                loadedBuddy = true;
            }));

            
        }

        // Writes the current state straight back: the buddy's id, or an empty id when there is
        // none. For player one this also updates the has-buddy condition.
        UpdateBuddySaveInfos(_hero.Profile.CurrentBuddy == null ? "" : _hero.Profile.CurrentBuddy.Profile.Id);


    }

    private void LoadBuddyFromStorySave(SavedBuddy savedBuddy)
    {
        // A null record, or one without a buddy, clears the hero's buddy instead of spawning one.
        if (savedBuddy==null||!savedBuddy.HaveBuddy)
        {
            _hero.Profile.CurrentBuddy = null;
            return;
        }

        BuddyBase bddy = _buddies.GetInGameBuddyById(savedBuddy.BuddyUID);

        Vector3 bPos = _hero.transform.position;

        // Spawns the buddy offset from the hero by its profile offset. Example: hero at (3, 1)
        // with offset (0.5, -1) gives (2.5, 2), with z unchanged.
        bPos.x -= bddy.Profile.OffSet.x;
        bPos.y -= bddy.Profile.OffSet.y;


        ForceCatchBuddy(bddy, bPos);
    }

    private void LoadBuddyFromArcadeSave(string buddyId)
    {
        // A null or empty arcade id means no buddy.
        if (string.IsNullOrEmpty(buddyId))
        {
            _hero.Profile.CurrentBuddy = null;
            return;
        }

        BuddyBase bddy = _buddies.GetInGameBuddyById(buddyId);

        Vector3 bPos = _hero.transform.position;

        bPos.x -= bddy.Profile.OffSet.x;
        bPos.y -= bddy.Profile.OffSet.y;

        ForceCatchBuddy(bddy, bPos);
    }

    /// <summary>
    /// Needs a current buddy, since it is dereferenced without a check. Resetting _cDuration
    /// restarts the cooldown that FixedUpdate measures.
    /// </summary>
    public void TryUseBuddyAttack()
    {
        _hero.Profile.CurrentBuddy.TryAttack();
        _Atking = true;
        _cDuration = 0;

        OnBuddyTryAttack.Setup(_hero.Profile.CurrentBuddy);
        OnBuddyTryAttack.Trigger();
    }

    /// <summary>
    /// Bound to charge end in CHARGE_RACKET mode. The charge level is unused. Only a release
    /// attacks, and it does not set Attacking or raise OnBuddyTryAttack.
    /// </summary>
    public void TryUseChargeRacketBuddyAttack(ChargeConfig.ChargeLevel level, bool release)
    {
        if (release)
        {
            _hero.Profile.CurrentBuddy.TryAttack();   
        }
    }

    /// <summary>
    /// Used when loading from a save. The buddy is spawned, targeted at this owner and forced ready
    /// at once, whereas CatchBuddy makes the new buddy follow instead.
    /// </summary>
    private void ForceCatchBuddy(IBuddy reference, Vector3 referencePoint)
    {
        _hero.Profile.CurrentBuddy = Create.Object((reference as BuddyBase), referencePoint, null);

        _hero.Profile.CurrentBuddy.SetupTarget(this);

        OnBuddyGet.Setup(_hero.Profile.CurrentBuddy);
        OnBuddyGet.Trigger();

        // Set up before the forced ready, so an auto-attack buddy hears it.
        SetupBuddy();

        _hero.Profile.CurrentBuddy.ForceReadyToAtk();
        UpdateBuddySaveInfos(_hero.Profile.CurrentBuddy.Profile.Id);
    }

    public void CatchBuddy(IBuddy reference, Vector3 referencePoint)
    {


        // Picking up the same kind of buddy never spawns a second one. It may upgrade. The repeat
        // event and the attack-timer refresh run whether or not the upgrade branch ran.
        if (_hero.Profile.CurrentBuddy != null)
        {
            if (_hero.Profile.CurrentBuddy.CheckIsTheSameBuddy(reference))
            {
                if (_hero.Profile.CurrentBuddy.CheckCanUpgrade(reference))
                {
                    _hero.Profile.CurrentBuddy.TryUpgrade(reference, delegate (IBuddy newBuddy)
                    {
                        if (newBuddy == null) return;

                        // Replacing CurrentBuddy ends the old buddy's registrations, and
                        // SetupBuddy then binds the upgraded one.
                        _hero.Profile.CurrentBuddy = newBuddy;
                        SetupBuddy();

                        OnBuddyUpgrade.Setup(_hero.Profile.CurrentBuddy);
                        OnBuddyUpgrade.Trigger();
                    });
                }

                OnPickRepeatBuddyInMaxLevel.Trigger();
                _hero.Profile.CurrentBuddy.RefreshAttackTimer();
                return;
            }

            // A different buddy makes the current one leave before the new one is spawned at the
            // pickup point.
            _hero.Profile.CurrentBuddy.Leave();
        }

        _hero.Profile.CurrentBuddy = Create.Object((reference as BuddyBase), referencePoint, null);

        OnBuddyGet.Setup(_hero.Profile.CurrentBuddy);
        OnBuddyGet.Trigger();
        _hero.Profile.CurrentBuddy.StartFollow(this);

        SetupBuddy();
        UpdateBuddySaveInfos(_hero.Profile.CurrentBuddy.Profile.Id);
    }

    private void SetupBuddy()
    {
        // current is captured so that each end condition below compares against this particular
        // buddy.
        var current = _hero.Profile.CurrentBuddy;
        switch (_buddyAttackControlType)
        {
            // AUTO_ATTACK attacks whenever the buddy reports it is ready. CHARGE_RACKET attacks on
            // a charge release. RACKET attacks on every racket swing. CUSTOM_BUTTOM only raises
            // the flag read through ReadyBuddyAttackBtn.
            case BuddyAttackControlType.AUTO_ATTACK:

                // Every registration ends once CurrentBuddy is no longer this buddy, so listeners
                // from a previous buddy stop on loss, death, swap or upgrade.
                _hero.Profile.CurrentBuddy.OnReadyForAttack.Register(delegate (IBuddy buddy) {TryUseBuddyAttack();},
                    () => _hero.Profile.CurrentBuddy != current);

                break;


            case BuddyAttackControlType.CHARGE_RACKET:

                _hero.ChargeBehaviour.OnChargeEnd.Register(TryUseChargeRacketBuddyAttack, () => _hero.Profile.CurrentBuddy != current );

                break;

            case BuddyAttackControlType.RACKET:

                _hero.Racket.OnRacket.Register(racket => TryUseBuddyAttack(), () => _hero.Profile.CurrentBuddy != current);

                break;

            case BuddyAttackControlType.CUSTOM_BUTTOM:

                _readyBuddyAttackBtn = true;

                break;


            default:
                // A value outside the four modes throws.
                throw new ArgumentOutOfRangeException();
        }

        // In every mode, the buddy's ready and start-logic events are relayed to this owner's
        // public events, tagged with the buddy.
        _hero.Profile.CurrentBuddy.OnReadyForAttack.Register(
            delegate (IBuddy buddy)
            {
              OnBuddyReadyToAtk.Setup(buddy);
              OnBuddyReadyToAtk.Trigger();
            },
            () => _hero.Profile.CurrentBuddy != current);

        _hero.Profile.CurrentBuddy.OnStartLogic.Register(
           delegate (IBuddy buddy)
           {
               OnBuddyStartLogic.Setup(buddy);
               OnBuddyStartLogic.Trigger();
           },
           () => _hero.Profile.CurrentBuddy != current);
    }

    public void ProtectTakePush(IBuddy buddy)
    {
        // The damage info names this owner's gameObject as both of its object arguments.
        buddy.ProtectOwner(DamageInfo.CreateDamageInfo(1, gameObject, gameObject, AttackType.None));
    }

    public void RelaseBuddy(IBuddy buddy)
    {
        OnBuddyRelease.Setup(buddy);
        OnBuddyRelease.Trigger();
    }

    public void BuddyDie(IBuddy buddy)
    {
        // The event fires before CurrentBuddy is cleared. Clearing it ends every registration made
        // in SetupBuddy, and the empty id records the loss in the save.
        OnBuddyDie.Setup(buddy);
        OnBuddyDie.Trigger();
        _hero.Profile.CurrentBuddy = null;

        UpdateBuddySaveInfos("");
    }

    /// <summary>
    /// Only player "P1" updates the has-buddy condition, and any other id writes the second
    /// player's slot. Arcade sessions store the id in the session info, while story mode stores it
    /// in the player's buddy record. Nothing is written before a story save is loaded.
    /// </summary>
    private void UpdateBuddySaveInfos(string buddyId)
    {
        if (_hero.Player.Equals("P1"))
        {
            _player1HasBuddy.SetValue(!string.IsNullOrEmpty(buddyId));
            if (_currentSave != null)
            {
                if (_currentSave.ArcadeModeInfo.SessionInfo.InArcadeMode)
                {
                    _currentSave.ArcadeModeInfo.SessionInfo.P1Buddy = buddyId;


                }
                else
                {
                    _currentSave.Player1Infos.Buddy.BuddyUID = buddyId;
                }
            }
        }
        else
        {
            if (_currentSave != null)
            {
                if (_currentSave.ArcadeModeInfo.SessionInfo.InArcadeMode)
                {
                    _currentSave.ArcadeModeInfo.SessionInfo.P2Buddy = buddyId;


                }
                else
                {
                    _currentSave.Player2Infos.Buddy.BuddyUID = buddyId;
                }
            }
        }
    }

    public void GetCapsule(BuddyCapsule buddyCapsule)
    {
        // A null capsule is ignored; otherwise its buddy is caught at the capsule's position.
        if (buddyCapsule == null) return;

        BuddyBase bud = buddyCapsule.GetBuddyReference();

        CatchBuddy(bud, buddyCapsule.transform.position);
    }

    public void ForceBuddyReadyToAtk()
    {
        if (!HasBuddy) return;
        _hero.Profile.CurrentBuddy.ForceReadyToAtk();
    }


    private enum BuddyAttackControlType
    {
        AUTO_ATTACK,
        CHARGE_RACKET,
        RACKET,
        CUSTOM_BUTTOM
    }
}
