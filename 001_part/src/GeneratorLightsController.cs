/*
 * Animates rows of paired lights in a repeating sweep and periodically turns the sweep into a
 * laser attack on one row and its neighbours. Start resets to row 0 and begins the sweep. If
 * attacks are allowed, it also starts a cooldown that sets _isAttacking, which halts the sweep,
 * and schedules the attack. The attack picks a row, telegraphs it, then fires the lasers. An
 * external FinishAttack call resets to row 0 and restarts both the sweep and the cooldown. Delayed
 * steps use Invoke and coroutines, and each one checks _isStoped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class GeneratorLightsController : MonoBehaviour
{
    [SerializeField] private bool _useLineViewToAttackPlayer = true;
    [SerializeField] private bool _activePreviouLineOnAttack = true;
    [SerializeField] private bool _activeNextLineOnAttack = true;
    [SerializeField] private bool _randomLightToAttackPlayer = false;
    /// <summary>
    /// When true, a row counts as broken only once both of its lights are dead; when false, one
    /// dead light is enough.
    /// </summary>
    [SerializeField] private bool _brokenOnlyTwoLightsDie = true;

    [SerializeField] private bool _canAttack = true;

    [SerializeField] private float _turnOnNextLineDelay = 0.3f;
    [SerializeField] private float _attackDelay = 0.3f;
    [SerializeField] private float _attackCooldownTime = 2f;
    [SerializeField] private float _attackTelegraphTime = 1f;

    private bool _isAttacking = false;
    /// <summary>
    /// Delayed calls made through Invoke are not cancelled by StopAllCoroutines, so every invoked
    /// step checks this flag.
    /// </summary>
    private bool _isStoped = true;

    [SerializeField] private List<GeneratorLightsLineInfo> _lines;

    private int _currentLineIndex;

    [InspectorButton]
    public void StartLightRoutine()
    {
        if (_lines.Count == 0)
        {
            Debug.LogError("Try Start Generator Lights Routine without _lines definition");
            return;
        }
        _isStoped = false;
        _currentLineIndex = 0;
        TurnOnAndTurnOffCurrentLine();
        if (_canAttack)
        {
            StartCoroutine(WaitAndAttackRoutine());
        }
    }

    public void StopLightRoutine()
    {
        _isStoped = true;
        StopAllCoroutines();
    }

    /// <summary>
    /// Turn-on and turn-off are triggered together, and the animators play them out. The next row
    /// is scheduled after _turnOnNextLineDelay and wraps around, so with 3 rows the sweep goes 0,
    /// 1, 2, 0, and so on.
    /// </summary>
    void TurnOnAndTurnOffCurrentLine()
    {
        TurnOnCurrentLine();
        TurnOffCurrentLine();
        GoToNextLine();
    }

    void TurnOnCurrentLine()
    {
        _lines[_currentLineIndex].PinballLightUp._TriggerAnimatorParam("TurnOn");
        _lines[_currentLineIndex].PinballLightDown._TriggerAnimatorParam("TurnOn");
    }

    void TurnOffCurrentLine()
    {
        _lines[_currentLineIndex].PinballLightUp._TriggerAnimatorParam("TurnOff");
        _lines[_currentLineIndex].PinballLightDown._TriggerAnimatorParam("TurnOff");
    }

    IEnumerator WaitAndAttackRoutine()
    {
        yield return new WaitForSeconds(_attackCooldownTime);
        if (_isStoped) {
            yield break;
        }
        // Setting this flag halts the sweep at its next scheduled step, so the lights freeze while
        // the attack is telegraphed.
        _isAttacking = true;
        Invoke("DoAttackLogic", _attackDelay);
    }

    void DoAttackLogic()
    {
        if (_isStoped) {
            return;
        }
        _isAttacking = true;
        int lineWithPlayerIndex = -1;
        // The row holding the player is chosen first. Otherwise a random row is chosen if that
        // option is enabled, and failing both, the attack stays on the row where the sweep
        // stopped.
        if (_useLineViewToAttackPlayer && TryGetLineWithPlayer(out lineWithPlayerIndex))
        {
            _currentLineIndex = lineWithPlayerIndex;
        }
        else if (_randomLightToAttackPlayer)
        {
            _currentLineIndex = UnityEngine.Random.Range(0, _lines.Count);
        }

        // The neighbours are bounds-checked: row 0 has no previous row, and the last row has no
        // next row.
        if (_activePreviouLineOnAttack && _currentLineIndex > 0)
        {
            _lines[_currentLineIndex - 1].PinballLightDown._TriggerAnimatorParam("TelegraphAttack");
            _lines[_currentLineIndex - 1].PinballLightUp._TriggerAnimatorParam("TelegraphAttack");
        }
        if (_activeNextLineOnAttack && _currentLineIndex + 1 < _lines.Count)
        {
            _lines[_currentLineIndex + 1].PinballLightDown._TriggerAnimatorParam("TelegraphAttack");
            _lines[_currentLineIndex + 1].PinballLightUp._TriggerAnimatorParam("TelegraphAttack");
        }
        _lines[_currentLineIndex].PinballLightDown._TriggerAnimatorParam("TelegraphAttack");
        _lines[_currentLineIndex].PinballLightUp._TriggerAnimatorParam("TelegraphAttack");

        // After the telegraph time, the same rows switch to the attack animation and turn their
        // lasers on.
        Invoke("FinishTelegraphAttack", _attackTelegraphTime);
    }

    void FinishTelegraphAttack()
    {
        if (_isStoped) {
            return;
        }
        if (_activePreviouLineOnAttack && _currentLineIndex > 0)
        {
            _lines[_currentLineIndex - 1].PinballLightDown._TriggerAnimatorParam("StartAttack");
            _lines[_currentLineIndex - 1].PinballLightUp._TriggerAnimatorParam("StartAttack");
            _lines[_currentLineIndex - 1].Laser._TriggerAnimatorParam("On");
        }
        if (_activeNextLineOnAttack && _currentLineIndex + 1 < _lines.Count)
        {
            _lines[_currentLineIndex + 1].PinballLightDown._TriggerAnimatorParam("StartAttack");
            _lines[_currentLineIndex + 1].PinballLightUp._TriggerAnimatorParam("StartAttack");
            _lines[_currentLineIndex + 1].Laser._TriggerAnimatorParam("On");
        }
        _lines[_currentLineIndex].PinballLightDown._TriggerAnimatorParam("StartAttack");
        _lines[_currentLineIndex].PinballLightUp._TriggerAnimatorParam("StartAttack");
        _lines[_currentLineIndex].Laser._TriggerAnimatorParam("On");
    }

    /// <summary>
    /// Scans the rows in list order and returns the first one whose view region contains an object
    /// with a HeroController.
    /// </summary>
    bool TryGetLineWithPlayer(out int lineIndex)
    {
        lineIndex = -1;
        for (int i = 0; i < _lines.Count; i++) {
            foreach (var collider2D in _lines[i].ViewTriggerCollider.GetObjectsInColliderRegion()) {
                if (collider2D.GetComponent<HeroController>() != null) {
                    lineIndex = i;
                    return true;
                }
            }
        }
        return false;
    } 

    public void FinishAttack()
    {
        // Calls made outside an attack, or after stopping, are ignored, so repeated calls cannot
        // start extra cooldowns.
        if (!_isAttacking || _isStoped) {
            return;
        }
        _currentLineIndex = 0;
        _isAttacking = false;
        TurnOnAndTurnOffCurrentLine();
        StartCoroutine("WaitAndAttackRoutine");
    }

    public void GoToNextLine()
    {
        if (_isAttacking || _isStoped) {
            return;
        }
        Invoke("TurnOnNextLineLogic", _turnOnNextLineDelay);
    }

    void TurnOnNextLineLogic()
    {
        if (_isAttacking || _isStoped) {
            return;
        }
        // Advances one row and wraps to 0 after the last row.
        _currentLineIndex = _currentLineIndex + 1 < _lines.Count ? _currentLineIndex + 1 : 0;
        TurnOnAndTurnOffCurrentLine();
    }

    public void OnLightDie(DamageInfo damageInfo)
    {
        // Looks for the row whose active down light is the damaged object, and if none, the row
        // whose active up light is.
        GeneratorLightsLineInfo lightLine = _lines.Find(x => x.PinballLightDown != null && x.PinballLightDown.gameObject != null && x.PinballLightDown.gameObject.activeInHierarchy && x.PinballLightDown.gameObject.Equals(damageInfo.Damaged)) ??_lines.Find(x => x.PinballLightUp != null && x.PinballLightUp.gameObject != null && x.PinballLightUp.gameObject.activeInHierarchy && x.PinballLightUp.gameObject.Equals(damageInfo.Damaged));
        if (_brokenOnlyTwoLightsDie)
        {
            // If the damaged object belongs to no row, nothing changes.
            if (lightLine != null)
            {
                lightLine.SetBroken(lightLine.PinballLightDown.GetComponent<DamageableBehaviour>().IsDie && lightLine.PinballLightUp.GetComponent<DamageableBehaviour>().IsDie);
            }
        }
        else
        {
            lightLine?.SetBroken(lightLine.PinballLightDown.GetComponent<DamageableBehaviour>().IsDie || lightLine.PinballLightUp.GetComponent<DamageableBehaviour>().IsDie);
        }
    }
}
