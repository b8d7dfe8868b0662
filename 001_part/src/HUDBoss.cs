/*
 * Shows the boss introduction and boss health bar. Setup subscribes to the manager's presentation
 * event. OnOpenPresentation binds the boss's hp and kill events and sizes the bar.
 * ProcessPresentation optionally plays the versus screen for _introTime seconds, then reveals the
 * info group and tweens the bar up. EndApresentation waits _endApresentationDelay, hides the
 * versus screen, then calls the finish callback before the boss's finish event. A kill stops every
 * coroutine on this component and hides the group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HUDBoss : MonoBehaviour
{
    private BossEnemy _boss;
    [SerializeField] private GameObject _bossInfoGroup;
    [SerializeField] private Slider _bossLife;
    [SerializeField] private Text _bossName;
    [SerializeField] private Image _bossIcon;
    [SerializeField] private Sprite _defaultIcon;
    [SerializeField] private float _introTime = 3f;
    [SerializeField] private float _endApresentationDelay = 2f;
    [SerializeField] private float _changeHpSpeed = 3f;
	[SerializeField] private VoidGameEvent _onProcessPresentation = new VoidGameEvent();
	private LevelBackground gameBg;
	private Coroutine _lifeChangeRoutine;


	public void Setup(BossManager bossManager, LevelBackground bg)
    {
	    gameBg = bg;	
	    
	    bossManager.OnOpenApresentation.Register(OnOpenPresentation, () => this == null);
    }

	private void OnOpenPresentation(BossEnemy boss, Action finishAction)
	{
        _boss = boss;
        _boss.SharedDamageable.OnHpChange.Register(OnLifeChange);
        _boss.OnBossKilled.Register(OnBossKilled);

        // The bar starts empty and its maximum is the boss hp at opening, so the first tween fills
        // it from 0 to full.
        _bossLife.minValue = _bossLife.value = 0f;
        _bossLife.maxValue = _boss.SharedDamageable.Hp;

        _bossName.text = _boss.BossName;
        // A null BossIcon falls back to the default sprite.
        _bossIcon.sprite = _boss.BossIcon ?? _defaultIcon;
        // The group stays hidden while the versus screen plays and is shown after it.
        _bossInfoGroup.SetActive(false);
        StartCoroutine(ProcessPresentation(boss, finishAction));
    }

    private IEnumerator ProcessPresentation(BossEnemy boss, Action finishAction)
    {
	    _boss.OnStartApresentation.Trigger();

        BossVersusScreen versusScreen = null;
        if (_boss.BossVersusScreen != null)
        {
            versusScreen = Create.UI<BossVersusScreen>(_boss.BossVersusScreen.gameObject, transform as RectTransform);

            versusScreen.OnTriggerInternalEvent.Register(() =>
            {
	            // The background switches when the versus screen raises its internal event, not at
	            // a fixed time; gameBg may be null.
	            gameBg?.Setup2Boss(true);
            });
            
            versusScreen.Play("Open");

            // Without a versus screen there is no wait, and the bar appears in the same frame.
            yield return new WaitForSeconds(_introTime);       
            versusScreen.Play("Close");
        }
        
        _onProcessPresentation.Trigger();
        
        _bossInfoGroup.SetActive(true);
        
        // Two coroutines are started here; a later hp change restarts only the bar tween.
        OnLifeChange(_boss.SharedDamageable.Hp);
        StartCoroutine(EndApresentation(versusScreen, finishAction));
    }

    private IEnumerator EndApresentation(BossVersusScreen versusScreen, Action finishAction)
    {
        yield return new WaitForSeconds(_endApresentationDelay);

        if (versusScreen != null)
        {
	        versusScreen.gameObject.SetActive(false);
        }
        
        finishAction?.Invoke();
        
        _boss.OnFinishApresentation.Trigger();
    }

    private void OnLifeChange(int currenLife)
    {
        // Each hp change cancels the running tween, so the bar always chases the latest value.
        if (_lifeChangeRoutine != null) StopCoroutine(_lifeChangeRoutine);
        _lifeChangeRoutine = StartCoroutine(ProcessLifeChange(currenLife));
    }

    private IEnumerator ProcessLifeChange(int currenLife)
    {
        // Hp outside the bar's range is clamped: with maxValue 50, hp 60 targets 50 and hp -5
        // targets 0.
        float target = Mathf.Clamp(currenLife, _bossLife.minValue, _bossLife.maxValue);
        while (_bossLife.value != target)
        {
            yield return null;
            float previous = _bossLife.value;
            _bossLife.value = iTween.FloatUpdate(previous, target, _changeHpSpeed);
            // If a frame with elapsed time made no progress, the value snaps to the target so the
            // loop ends.
            if (_bossLife.value == previous && Time.deltaTime > 0f)
                _bossLife.value = target;
        }
    }

    private void OnBossKilled(BossEnemy boss)
    {
        // This also stops the presentation coroutines, so a boss killed during the intro skips
        // finishAction and OnFinishApresentation.
        StopAllCoroutines();
        _bossInfoGroup.SetActive(false);
    }
}
