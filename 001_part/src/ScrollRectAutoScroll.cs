/*
 * Moves a rect's anchored position from its current value toward a target computed from two marker
 * rects, over a set duration per axis. StartScroll launches ScrollRoutine. The routine computes
 * start and target once and raises OnStartScroll. It then interpolates linearly on each fixed
 * update until the longer enabled duration passes, applies the end value and raises
 * OnFinishScroll. _isScrolling blocks a second run while one is active.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectAutoScroll : MonoBehaviour
{
    [SerializeField]
    private ScrollRect _scrollRect = null;

    [SerializeField]
    private bool _lerpVertical = false;

    [SerializeField]
    private float _scrollVerticalDuration = 0;

    [SerializeField]
    private bool _lerpHorizontal = false;

    [SerializeField]
    private float _scrollHorizontalDuration = 0;

    [SerializeField]
    private bool _scrollOnStart = false;

    [SerializeField]
    private RectTransform _firstObjectRect = null;

    [SerializeField]
    private RectTransform _lastObjectRect = null;

    [SerializeField]
    private Vector2 _targetCustomOffset;

    public VoidGameEvent OnStartScroll;

    public VoidGameEvent OnFinishScroll;

    private float _initialX;

    private float _targetX;

    private float _initialY;

    private float _targetY;

    private bool _isScrolling = false;

    private void OnEnable()
    {
        // Coroutines stop when the object is disabled. Without this reset, a scroll interrupted
        // that way would leave the flag set and block StartScroll.
        _isScrolling = false;
    }

    private void Start()
    {
        if (_scrollOnStart)
        {
            StartScroll();
        }

    }

    public void StartScroll()
    {
        if (_isScrolling)
            return;

        // The coroutine runs up to its first yield inside this call, so _isScrolling is already
        // true when StartScroll returns.
        StartCoroutine("ScrollRoutine");
    }

    private IEnumerator ScrollRoutine()
    {
        _targetX = 0.0f;
        _targetY = 0.0f;
        _isScrolling = true;
        CalcTargetValues();

        OnStartScroll.Trigger();

        float scrollLerpTime = 0.0f;
        // The loop lasts as long as the longer enabled duration. With vertical 1 and horizontal
        // 0.5 it runs one second, and the horizontal axis holds its target for the second half.
        float maxLerpDuration = 0.0f;
        if (_lerpVertical)
        {
            if (maxLerpDuration < _scrollVerticalDuration)
            {
                maxLerpDuration = _scrollVerticalDuration;
            }
        }

        if (_lerpHorizontal)
        {
            if (maxLerpDuration < _scrollHorizontalDuration)
            {
                maxLerpDuration = _scrollHorizontalDuration;
            }
        }


        while (scrollLerpTime < maxLerpDuration)
        {
            if (_lerpVertical)
            {
                ScrollVerticaLogic(scrollLerpTime);
            }

            if (_lerpHorizontal)
            {
                ScrollHorizontalLogic(scrollLerpTime);
            }

            scrollLerpTime += Time.fixedDeltaTime;

            if (scrollLerpTime > maxLerpDuration)
            {
                // Clamped, so the final value applied after the loop lands exactly on the target.
                scrollLerpTime = maxLerpDuration;
            }

            yield return new WaitForFixedUpdate();
        }

        // When no axis is enabled or the durations are zero, the loop never runs and nothing is
        // applied. This also keeps the interpolation from dividing by a zero duration.
        if (maxLerpDuration > 0.0f)
        {
            if (_lerpVertical)
            {
                ScrollVerticaLogic(maxLerpDuration);
            }

            if (_lerpHorizontal)
            {
                ScrollHorizontalLogic(maxLerpDuration);
            }
        }

        _isScrolling = false;

        OnFinishScroll.Trigger();
    }

    private void CalcTargetValues()
    {
        if (_lerpVertical)
        {
            _initialY = _firstObjectRect.anchoredPosition.y;
            // The target moves the first rect by its gap to the last one plus the offset: first y
            // 0, last y -500 and offset 20 give 520.
            _targetY = _firstObjectRect.anchoredPosition.y - _lastObjectRect.anchoredPosition.y + _targetCustomOffset.y;
        }

        if (_lerpHorizontal)
        {
            _initialX = _firstObjectRect.anchoredPosition.x;
            _targetX = _firstObjectRect.anchoredPosition.x - _lastObjectRect.anchoredPosition.x + _targetCustomOffset.x;
        }
    }

    private void ScrollVerticaLogic(float scrollLerpTime)
    {
        // Clamping to this axis's own duration makes the fraction reach 1 and stay there while the
        // other axis runs longer.
        float delta = scrollLerpTime > _scrollVerticalDuration ? _scrollVerticalDuration : scrollLerpTime;
        _firstObjectRect.anchoredPosition = _firstObjectRect.anchoredPosition.WithY(Mathf.Lerp(_initialY, _targetY, delta/_scrollVerticalDuration));
    }

    private void ScrollHorizontalLogic(float scrollLerpTime)
    {
        float delta = scrollLerpTime > _scrollHorizontalDuration ? _scrollHorizontalDuration : scrollLerpTime;
        _firstObjectRect.anchoredPosition = _firstObjectRect.anchoredPosition.WithX(Mathf.Lerp(_initialX, _targetX, delta / _scrollHorizontalDuration));
    }
}
