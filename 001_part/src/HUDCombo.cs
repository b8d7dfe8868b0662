/*
 * Drives the combo HUD from global events: a slider for points toward the next multiplier, the
 * multiplier sprites, a hit counter and a reward message. Each handler reads a typed value from
 * GlobalEventInfo and returns without changes when none is present. When a combo finishes with a
 * message, a coroutine hides the counter, shows the reward for its animation plus a delay, hides
 * the reward, and restores the counter. While the counter's "Hide" state plays, new hit counts are
 * stored but not displayed until that restore.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDCombo : MonoBehaviour
{
    [SerializeField] private Slider _comboSlider;
    [SerializeField] private Image _multiplierAmountImg;
    [SerializeField] private Image _multiplierAmountBigImg;
    [SerializeField] private Animator _comboMultiplierAnimator;

    [SerializeField] private GameObject _hitCountParent;
    [SerializeField] private Animator _hitCountAnimator;
    [SerializeField] private Text _hitCountTxt;
    private int _hitCountValue;
    private RectTransform _hitCountParentRectTransform;
    private Vector2 _hitCountParentInitialAnchoredPosition;

    [SerializeField] private float _hitRewardHideDelay = 1f;
    [SerializeField] private GameObject _hitRewardParent;
    [SerializeField] private Animator _hitRewardAnimator;
    [SerializeField] private Text _hitRewardTxt;
    [SerializeField] private Image _hitRewardImg;

    [SerializeField] private ComboMultiplier _initialComboMultiplier;

    public void Start()
    {
        // The initial multiplier is shown at zero points and zero hits before the counter is
        // hidden. Start also caches the counter's anchored position, which the reward sequence
        // later restores.
        UpdateComboMultiplierInfo(_initialComboMultiplier, 0);
        UpdateComboHit(0);

        _hitCountParent.SetActive(false);
        _hitCountParentRectTransform = _hitCountParent.GetComponent<RectTransform>();
        _hitCountParentInitialAnchoredPosition = _hitCountParentRectTransform.anchoredPosition;

        _hitRewardParent.SetActive(false);
    }

    private void UpdateComboMultiplierInfo(ComboMultiplier comboMultiplier, int currentPoints)
    {
        _comboSlider.value = currentPoints;
        _comboSlider.maxValue = comboMultiplier.PointsToUpgrade;
        _multiplierAmountImg.sprite = comboMultiplier.MultiplierAmountSprite;
        _multiplierAmountBigImg.sprite = comboMultiplier.MultiplierAmountSpriteBig;
    }

    private void UpdateComboHit(int currentHit)
    {
        // The counter is only revealed from two hits; a single hit updates the text but does not
        // show it.
        if (currentHit > 1)
        {
            _hitCountParent.SetActive(true);
        }
        
        _hitCountValue = currentHit;
        // During the counter's Hide state, the text and Hit trigger are skipped. The stored value
        // is shown when the reward sequence ends.
        if (!_hitCountAnimator.IsPlaying("Hide"))
        {
            _hitCountTxt.text = _hitCountValue.ToString();
            _hitCountAnimator.SetTrigger("Hit");
        }
    }

    public void OnComboMultiplierDowngrade(GlobalEventInfo info)
    {
        if (!info.TryGetCallerValue(out ComboMultiplier comboMultiplier)) return;

        // After a downgrade, the slider shows the lower multiplier as full, with points equal to
        // its PointsToUpgrade.
        UpdateComboMultiplierInfo(comboMultiplier, comboMultiplier.PointsToUpgrade);
    }

    public void OnComboMultiplierUpgrade(GlobalEventInfo info)
    {
        if (!info.TryGetCallerValue(out ComboMultiplier comboMultiplier)) return;

        _comboMultiplierAnimator.SetTrigger("Shine");

        UpdateComboMultiplierInfo(comboMultiplier, 0);
    }

    public void OnCurrentPointsInMultiplierChange(GlobalEventInfo info)
    {
        if (!info.TryGetCallerValue(out float currentPoints)) return;

        // The Hit animation plays only when points rose and are still below the maximum. Reaching
        // the maximum is left to OnComboIsMaximized.
        if (_comboSlider.value < currentPoints)
        {
            if (currentPoints < _comboSlider.maxValue)
            {
                _comboMultiplierAnimator.SetTrigger("Hit");
            }
        }

        // Any value below the maximum clears IsMaximized, for example after points drop.
        if (currentPoints < _comboSlider.maxValue)
        {
            _comboMultiplierAnimator.SetBool("IsMaximized", false);
        }

        _comboSlider.value = currentPoints;
    }

    public void OnComboHitChange(GlobalEventInfo info)
    {
        if (!info.TryGetCallerValue(out float currentHit)) return;

        // The hit count arrives as a float and is truncated, so 3.9 shows 3.
        UpdateComboHit((int)currentHit);
    }

    public void OnComboIsMaximized(GlobalEventInfo info)
    {
        _comboMultiplierAnimator.SetBool("IsMaximized", true);
    }

    public void OnComboHitFinish(GlobalEventInfo info)
    {
        // Ignored while the counter is hiding, so a finish during a running reward sequence does
        // not start a second one.
        if (_hitCountAnimator.IsPlaying("Hide")) return;

        // A finish with no message resets the counter to 0 and hides it without any reward.
        if (!info.TryGetCallerValue(out ComboHitMessage comboHitMessage))
        {
            _hitCountValue = 0;
            _hitCountTxt.text = _hitCountValue.ToString();

            _hitCountParent.SetActive(false);
            return;
        }

        _hitRewardImg.sprite = comboHitMessage.MessageSprite;
        _hitRewardTxt.text = comboHitMessage.ScorePoints.ToString();
        StartCoroutine(ProcessHitRewardDisplayLogic());
    }

    private System.Collections.IEnumerator ProcessHitRewardDisplayLogic()
    {
        _hitCountAnimator.SetBool("Hide", true);
        // Waiting for end of frame lets the animator enter the new state before its length is
        // read. The wait is length plus normalizedTime, so 0.5 and 0.1 give 0.6 seconds.
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(_hitCountAnimator.GetCurrentAnimatorStateInfo(0).length +
                                        _hitCountAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);

        _hitRewardParent.SetActive(true);
        _hitRewardAnimator.SetTrigger("Show");
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(_hitRewardAnimator.GetCurrentAnimatorStateInfo(0).length +
                                        _hitRewardAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);

        yield return new WaitForSeconds(_hitRewardHideDelay);
        _hitRewardAnimator.SetTrigger("Hide");
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(_hitRewardAnimator.GetCurrentAnimatorStateInfo(0).length +
                                        _hitRewardAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);

        _hitRewardParent.SetActive(false);
        _hitCountAnimator.SetBool("Hide", false);
        // Resets the counter to the anchored position cached in Start.
        _hitCountParentRectTransform.anchoredPosition = _hitCountParentInitialAnchoredPosition;

        _hitCountTxt.text = _hitCountValue.ToString();

        // Hits counted during the sequence are now displayed. A value of 0 or 1 hides the counter
        // again.
        if (_hitCountValue <= 1)
        {
            _hitCountParent.SetActive(false);
        }
    }
}
