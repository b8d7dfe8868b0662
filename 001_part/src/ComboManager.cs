/*
 * Tracks a combo hit count and a point total toward the next tier in an ordered list of
 * multipliers, and reports each change through global events. Contributions arrive through
 * DoComboContribution, add points and can move the combo up one tier, carrying surplus points. If
 * no contribution arrives for a set time, Update ends the hit streak and starts a coroutine that
 * drains points each tick. When the points run out, the combo drops one tier and draining resumes
 * there. While paused, contributions and resets are ignored and the drain coroutine waits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ComboManager : MonoBehaviour
{
    [SerializeField]
    private float _timeToStartDescreasePoints = 5.0f;

    [SerializeField]
    private float _timeBetweenDecreasePoints = 1.0f;

    [SerializeField]
    private float _lostPercentOnDecreasePoints = 10.0f;

    [SerializeField]
    private List<ComboMultiplier> _comboMultipliers;

    [SerializeField]
    private List<ComboHitMessage> _comboHitMessage;

    [SerializeField]
    private bool _ignoreLeftoverValuesOnComboMultiplierChange;

    private bool _isDecreasingPoints;

    private bool _isMaximized;

    private int _currentPointsInMultiplier;
    /// <summary>
    /// Seconds since the last contribution, counted only while points are held.
    /// </summary>
    private float _currentDelayBetweenMakePoints ;
    private ComboMultiplier _currentComboMultiplier;

    private int _currentHitCount;

    // Events
    [SerializeField]
    private GlobalEvent _onComboMultiplayerDowngrade;

    [SerializeField]
    private GlobalEvent _onComboMultiplayerUpgrade;

    [SerializeField]
    private GlobalEvent _onComboHitChange;
    [SerializeField]
    private GlobalEvent _onComboHitFinish;

    [SerializeField]
    private GlobalEvent _onCurrentPointsInMultiplierChange;

    [SerializeField]
    private GlobalEvent _onComboIsMaximized;

    [SerializeField]
    private IntReactiveScriptable _maxCombo;

    private bool _isPaused;

    [InspectorButton]
    public void Pause()
    {
        Debug.Log("ComboManager is Paused");
        _isPaused = true;
    }

    [InspectorButton]
    public void UnPause()
    {
        Debug.Log("ComboManager is Running");
        _isPaused = false;
    }


    private void Awake()
    {
        // Needs at least one multiplier in the list.
        _currentComboMultiplier = _comboMultipliers[0];     
    }

    void Update()
    {
        if(_isPaused)
            return;

        if (_isDecreasingPoints == false)
        {
            VerifyAndProcessStartDecreasePoints();
        }
    }

    private void VerifyAndProcessStartDecreasePoints()
    {
        if (_currentPointsInMultiplier > 0)
        {
            _currentDelayBetweenMakePoints += Time.deltaTime;
            if (_currentDelayBetweenMakePoints >= _timeToStartDescreasePoints)
            {
                _isDecreasingPoints = true;
                _currentDelayBetweenMakePoints = 0.0f;
                _isMaximized = false;
                // The hit streak ends when decay begins, not when a tier is lost.
                FinishComboHit();
                StartCoroutine("StartDecreasePointsRoutine");
            }
        }
    }

    private void FinishComboHit()
    {
        ComboHitMessage comboHitMessage = GetComboHitMessage();
        _onComboHitFinish.Trigger(comboHitMessage);
        _currentHitCount = 0;
        _onComboHitChange.Trigger(_currentHitCount);
    }

    private ComboHitMessage GetComboHitMessage()
    {
        // Picks the first message whose inclusive range holds the count; if none matches, null is
        // passed to the finish event.
        return _comboHitMessage.Find(x => x.Range.Min <= _currentHitCount && x.Range.Max >= _currentHitCount);
    }

    IEnumerator StartDecreasePointsRoutine()
    {
        while (_currentPointsInMultiplier > 0)
        {
            if (_isPaused)
            {
                yield return new WaitUntil(()=>!_isPaused);
            }
            
                // The total can go below zero: at 3 per tick, 4 points become 1, then -2, which
                // ends the loop.
                _currentPointsInMultiplier -= Mathf.CeilToInt(_currentComboMultiplier.PointsToUpgrade * (_lostPercentOnDecreasePoints / 100.0f));

            _onCurrentPointsInMultiplierChange.Trigger(_currentPointsInMultiplier);
            

            yield return new WaitForSeconds(_timeBetweenDecreasePoints);
        }

        // Reached only once points are zero or less.
        VerifyAndProcessComboMultiplierDowngrade();
    }

    private void VerifyAndProcessComboMultiplierDowngrade()
    {
        ComboMultiplier newComboMultiplier = GetPreviousComboMultiplier();
        if (newComboMultiplier == null)
        {
            // At the lowest tier, draining stops and the timer is cleared, so Update can start a
            // new countdown after the next contribution.
            _currentDelayBetweenMakePoints = 0;
            _currentPointsInMultiplier = 0;
            _isDecreasingPoints = false;
            _onCurrentPointsInMultiplierChange.Trigger(_currentPointsInMultiplier);
            return;
        }

        _currentComboMultiplier = newComboMultiplier;

        int leftoverPointsFromUpgrade = 0;

        if (_ignoreLeftoverValuesOnComboMultiplierChange == false)
        {
            leftoverPointsFromUpgrade = _currentPointsInMultiplier;
        }

        // Leftover here is zero or negative, so the lower tier starts nearly full: a threshold of
        // 20 with -2 left gives 18.
        _currentPointsInMultiplier = _currentComboMultiplier.PointsToUpgrade + leftoverPointsFromUpgrade;

        _onComboMultiplayerDowngrade.Trigger(_currentComboMultiplier);

        // Draining continues tier by tier until index 0 is reached.
        StartCoroutine("StartDecreasePointsRoutine");
    }

    private ComboMultiplier GetPreviousComboMultiplier()
    {
        int previousMultiplierIndex = _comboMultipliers.IndexOf(_currentComboMultiplier) - 1;
        if (previousMultiplierIndex < 0)
            return null;

        return _comboMultipliers[previousMultiplierIndex];
    }
    public void DoComboContribution(GlobalEventInfo info)
    {
        if(_isPaused)
            return;
        
        if(info.TryGetCallerValue(out ComboContribution comboContribution))
            MakePoints(comboContribution);
    }

    private void MakePoints(ComboContribution comboContribution)
    {
        if (_isDecreasingPoints)
        {
            // A contribution halts decay but does not restore a lost tier.
            StopAllCoroutines();
            _isDecreasingPoints = false;
        }
        _currentDelayBetweenMakePoints = 0;
        if (comboContribution.CountHit)
        {
            _currentHitCount++;
            _onComboHitChange.Trigger(_currentHitCount);
            if(_currentHitCount > _maxCombo.Value)
                _maxCombo.SetValue(_currentHitCount);
        }

        int contributionPoints = comboContribution.ContributionValue;

        _currentPointsInMultiplier += contributionPoints;

        // At most one tier step per contribution: with a threshold of 10, 8 points plus 15 gives
        // the next tier 13 points, even if its own threshold is 12.
        if (_currentComboMultiplier.PointsToUpgrade <= _currentPointsInMultiplier)
        {
            VerifyAndProcessComboMultiplierUpgrade();
        }
        else
        {
            _onCurrentPointsInMultiplierChange.Trigger(_currentPointsInMultiplier);
        }
    }

    private void VerifyAndProcessComboMultiplierUpgrade()
    {
        ComboMultiplier newComboMultiplier = GetNextComboMultiplier();

        if (newComboMultiplier == null)
        {
            if (_isMaximized == false)
            {
                _isMaximized = true;
                _onComboIsMaximized.Trigger(this);
            }
            // At the top tier, points are clamped to the threshold, and the maximized event fires
            // only once until decay or a reset clears the flag.
            _currentPointsInMultiplier = _currentComboMultiplier.PointsToUpgrade;
            return;
        }

        int leftoverPointsFromUpgrade = 0;

        if (_ignoreLeftoverValuesOnComboMultiplierChange == false)
        {
            leftoverPointsFromUpgrade = (_currentPointsInMultiplier - _currentComboMultiplier.PointsToUpgrade);
        }

        _currentComboMultiplier = newComboMultiplier;
        _currentPointsInMultiplier = leftoverPointsFromUpgrade;

        _onComboMultiplayerUpgrade.Trigger(_currentComboMultiplier);

        _onCurrentPointsInMultiplierChange.Trigger(_currentPointsInMultiplier);
    }

    private ComboMultiplier GetNextComboMultiplier()
    {
        int newMultiplierIndex = _comboMultipliers.IndexOf(_currentComboMultiplier) + 1;
        if (_comboMultipliers.Count <= newMultiplierIndex)
            return null;

        return _comboMultipliers[newMultiplierIndex];
    }

    public void ResetComboMultiplier()
    {
        if(_isPaused)
            return;
        StopAllCoroutines();

        // The downgrade event is raised only when the combo is not already at the base tier.
        if (!_currentComboMultiplier.Equals(_comboMultipliers[0]))
        {
            _currentComboMultiplier = _comboMultipliers[0];
            _onComboMultiplayerDowngrade.Trigger(_currentComboMultiplier);
        }

        // The finish event fires even when the streak is zero.
        FinishComboHit();
        _isMaximized = false;
        _currentPointsInMultiplier = 0;
        _currentDelayBetweenMakePoints = 0;
        _isDecreasingPoints = false;

        _onCurrentPointsInMultiplierChange.Trigger(_currentPointsInMultiplier);
    }

    public void OnBossKilled()
    {
        if(_isPaused)
            return;
        
        FinishComboHit();
        // The combo stays paused until UnPause is called, for example when the hero leaves the
        // cinematic state.
        Pause();
    }

    public void OnHeroChangeState(HeroController hero)
    {
        // Pausing follows the hero's state: entering the cinematic state pauses, and any other
        // state unpauses.
        if (hero.State.Equals(HeroController.HeroState.Cinematic) && !_isPaused)
        {
            Pause();
        }
        else if (!hero.State.Equals(HeroController.HeroState.Cinematic) && _isPaused)
        {
            UnPause();
        }
    }
}
