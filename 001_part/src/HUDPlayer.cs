/*
 * Builds the per-player HUD and drives the drop-in and revive prompt. Setup creates an HP widget
 * and a power-up item panel for each living hero and for every hero added later, then re-evaluates
 * the prompt whenever CanDropIn or CanRevive changes. Update lets the relevant player's button
 * press bring the prompt back. ShowCanDropInAndReviveLogic picks which prompt to show and for how
 * long, and hands the timing to the ProcessReviveDropInTime coroutine, which hides the prompt when
 * the time runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class HUDPlayer : MonoBehaviour
{
    [SerializeField]
    private GameObject _racketBoyHealthPrefab;
    [SerializeField]
    private GameObject _racketGirlHealthPrefab;
    [SerializeField]
    private GameObject _playerItemPrefab;
    [SerializeField]
    private List<Sprite> _playersItemBgSprites;
    [SerializeField]
    private Transform _playersItemGroup;
    [SerializeField]
    private AnimatorManager _dropInAndReviveAnimator;
    [SerializeField]
    private GameObject _dropInGameObject;
    [SerializeField]
    private GameObject _p1ReviveGameObject;
    [SerializeField]
    private GameObject _p2ReviveGameObject;
    [SerializeField]
    private float _startShowCanDropInTime = 35;
    [SerializeField]
    private float _startShowCanReviveTime = 15;
    [SerializeField]
    private float _otherReviveDropInShowCanDropInTime = 6;
    /// <summary>
    /// Records which prompt is currently on screen: true for drop-in, false for revive.
    /// </summary>
    private bool _lastShowDropIn;
    /// <summary>
    /// The first-time flags allow one automatic prompt per kind, and per player for revive; after
    /// that a prompt only reappears on button input.
    /// </summary>
    private bool _firstTimeDropIn;
    private bool _firstTimeReviveP1;
    private bool _firstTimeReviveP2;
    CompositeDisposable _disposable = new CompositeDisposable();

    public BoolReactiveScriptable CanDropIn;
    public BoolReactiveScriptable CanRevive;

    public IntReactiveScriptable PlayerThatCanRevive;

    public void Setup(PlayerManager playerManager)
    {
        List<HeroController> heros = playerManager.GetAllLivesHeroController();
        foreach (HeroController hero in heros)
        {
            OnAddPlayerInGame(hero);
        }

        // The condition turns true once this component has been destroyed.
        playerManager.OnAddPlayerInGame.Register(OnAddPlayerInGame, () => this == null);

        // The flags are set before the subscriptions below, so any evaluation those subscriptions
        // trigger sees them already reset.
        _firstTimeDropIn = true;
        _firstTimeReviveP1 = true;
        _firstTimeReviveP2 = true;

        _disposable.Add(CanDropIn.Subscribe(b => ShowCanDropInAndReviveLogic()));
        _disposable.Add(CanRevive.Subscribe(b => ShowCanDropInAndReviveLogic()));
    }

    public void OnAddPlayerInGame(HeroController hero)
    {
        ConfigurePlayerHpHup(hero);
        ConfigurePlayerItemHud(hero);
    }

    private void ConfigurePlayerHpHup(HeroController hero)
    {   
        // Any hero other than RacketBoy gets the girl prefab.
        GameObject _healthPrefab = hero.Hero.Equals(PlayerManager.Hero.RacketBoy) ? _racketBoyHealthPrefab : _racketGirlHealthPrefab;

        HUDHpFollowBehaviour heroHp = Instantiate(_healthPrefab, transform).GetComponent<HUDHpFollowBehaviour>();
        heroHp.Setup(hero.Visual.transform, hero.GetDamageableBehaviour().Hp, hero.GetDamageableBehaviour().MaxHp);
        hero.GetDamageableBehaviour().OnHpChange.Register(value => 
        {
            heroHp.ChangeHp(value);
        });
    }

    private void ConfigurePlayerItemHud(HeroController hero)
    {
        Sprite itemBg;

        // P1 uses the first sprite and P2 the second; any other player string falls back to the
        // first, so the list needs at least two entries.
        switch (hero.Player)
        {
            case "P1":
                itemBg = _playersItemBgSprites[0];
                break;
            case "P2":
                itemBg = _playersItemBgSprites[1];
                break;
            default:
                itemBg = _playersItemBgSprites[0];
                break;
        }

        HUDItem item = Instantiate(_playerItemPrefab, _playersItemGroup).GetComponent<HUDItem>();
        item.Setup(itemBg);
        hero.PupManager.OnPowerupChange.Register(powerUp =>
        {
            item.AddItem(powerUp.HudSprite);
        });
        hero.PupManager.OnPowerupUse.Register(powerUp =>
        {
            item.UsePowerUp(powerUp);
        });
    }

    private void Update()
    {
        // Prompt input is ignored while time is slowed or paused, for example at a timeScale of 0.
        if (UnityEngine.Time.timeScale < 1)
            return;

        // Drop-in takes priority: while it is allowed, only P2's input counts and revive input is
        // not checked. A press reshows the prompt unless its Show animation is already playing.
        if (CanDropIn.Value)
        {
            if(Singleton<GameInput>.Instance.InputP2.GetAnyButtonDown() && !_dropInAndReviveAnimator.IsPlaying("Show"))
            {
                ShowCanDropInAndReviveLogic(true);
            }

            return;
        }

        if (CanRevive.Value)
        {
            // PlayerThatCanRevive selects whose buttons count: 1 for P1, 2 for P2.
            if (PlayerThatCanRevive.Value == 1 && Singleton<GameInput>.Instance.InputP1.GetAnyButtonDown() && !_dropInAndReviveAnimator.IsPlaying("Show"))
            {
                ShowCanDropInAndReviveLogic(true);
            }

            if (PlayerThatCanRevive.Value == 2 && Singleton<GameInput>.Instance.InputP2.GetAnyButtonDown() && !_dropInAndReviveAnimator.IsPlaying("Show"))
            {
                ShowCanDropInAndReviveLogic(true);
            }

            return;
        }
    }

    private void ShowCanDropInAndReviveLogic(bool byPlayerInput = false)
    {
        // With neither allowed, the timer is stopped and every prompt is hidden.
        if (!CanDropIn.Value && !CanRevive.Value)
        {
            StopCoroutine("ProcessReviveDropInTime");
            _p1ReviveGameObject.SetActive(false);
            _p2ReviveGameObject.SetActive(false);
            _dropInGameObject.SetActive(false);
            _dropInAndReviveAnimator.SetBool("Show", false);
            return;
        }

        // If the prompt already on screen is still the valid kind, it and its timer are left
        // alone; if the kind changed, execution falls through and switches prompts.
        if (_dropInAndReviveAnimator.IsPlaying("Show"))
        {
            if (CanDropIn.Value && _lastShowDropIn)
            {
                return;
            }

            if (CanRevive.Value && !_lastShowDropIn)
            {
                return;
            }
        }
        
        if (CanDropIn.Value)
        {
            // Automatic calls from the reactive values show drop-in only the first time; later
            // showings need a button press.
            if (!byPlayerInput && !_firstTimeDropIn)
                return;

            // The coroutine was started by name, which is what lets StopCoroutine by name cancel
            // the running timer before a new one starts.
            StopCoroutine("ProcessReviveDropInTime");

            _lastShowDropIn = true;

            _p1ReviveGameObject.SetActive(false);
            _p2ReviveGameObject.SetActive(false);
            _dropInGameObject.SetActive(true);
            _dropInAndReviveAnimator.SetBool("Show", true);

            // The first drop-in prompt stays up for _startShowCanDropInTime (35 s by default) and
            // later ones for _otherReviveDropInShowCanDropInTime (6 s).
            if (_firstTimeDropIn)
            {
                _firstTimeDropIn = false;
                StartCoroutine("ProcessReviveDropInTime", _startShowCanDropInTime);
            }
            else
            {
                StartCoroutine("ProcessReviveDropInTime", _otherReviveDropInShowCanDropInTime);
            }

            return;
        }

        if (CanRevive.Value)
        {
            // Without input, execution continues only when the player who can revive has not yet
            // had an automatic prompt. For example, P2 reviving while _firstTimeReviveP2 is still
            // true passes; every other case returns.
            if (!byPlayerInput)
            {
                if (!_firstTimeReviveP1 || PlayerThatCanRevive.Value != 1)
                {
                    if (!_firstTimeReviveP2 || PlayerThatCanRevive.Value != 2)
                    {
                        return;
                    }
                }
            }

            StopCoroutine("ProcessReviveDropInTime");

            _lastShowDropIn = false;

            _p1ReviveGameObject.SetActive(PlayerThatCanRevive.Value == 1);
            _p2ReviveGameObject.SetActive(PlayerThatCanRevive.Value == 2);
            _dropInGameObject.SetActive(false);
            _dropInAndReviveAnimator.SetBool("Show", true);

            // && binds tighter than ||, so this reads as a first-time P1 revive or a first-time P2
            // revive.
            if (_firstTimeReviveP1 && PlayerThatCanRevive.Value == 1 || _firstTimeReviveP2 && PlayerThatCanRevive.Value == 2)
            {
                if (PlayerThatCanRevive.Value == 1)
                    _firstTimeReviveP1 = false;

                if (PlayerThatCanRevive.Value == 2)
                    _firstTimeReviveP2 = false;

                StartCoroutine("ProcessReviveDropInTime", _startShowCanReviveTime);
            }
            else
            {
                StartCoroutine("ProcessReviveDropInTime", _otherReviveDropInShowCanDropInTime);
            }

            return;
        }

    }

    /// <summary>
    /// Counts fixed-step time rather than frames: with a 0.02 s fixed step, a 15 s duration takes
    /// 750 iterations. Because it sets Show to true itself, starting it also reshows the prompt.
    /// </summary>
    private IEnumerator ProcessReviveDropInTime(float duration)
    {
        _dropInAndReviveAnimator.SetBool("Show", true);
        WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();
        float curDelay = 0;
        while (curDelay < duration)
        {
            curDelay += Time.fixedDeltaTime;
            yield return waitForFixedUpdate;
        }
        _dropInAndReviveAnimator.SetBool("Show", false);
    }
    
    /// <summary>
    /// Stops the prompt timer and drops both reactive subscriptions; handlers added with Register
    /// are not touched here.
    /// </summary>
    private void OnDisable()
    {
        StopAllCoroutines();
        _disposable.Clear();
    }
}
