/*
 * Slides a UI group's anchored position between an off-screen offset and zero. ShowRoutine and
 * CloseRoutine fire the script's start event, run one directional tween chosen by the configured
 * direction, then fire the finish event that UIGroup waits for to complete its own show or close.
 * Each tween steps once per fixed update, advancing time by Time.fixedDeltaTime and lerping over
 * _duration. A zero duration skips movement and finishes at once.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIGroupTweenPositionAnimationScript : UIGroupAnimationScript
{
    /// <summary>
    /// Tween length in seconds of fixed-step time; zero means no movement.
    /// </summary>
    [SerializeField] private float _duration = 0.5f;
    /// <summary>
    /// Defaults to LeftToRight, the first enum member.
    /// </summary>
    [SerializeField] private Direction _showDirection;
    [SerializeField] private Direction _hideDirection = Direction.RightToLeft;

    public override IEnumerator ShowRoutine(UIGroup uiGroup)
    {
        OnStartShow.Setup(uiGroup);
        OnStartShow.Trigger();

        // Zero skips the tween, which divides by _duration, and fires finish at once with the
        // position unchanged.
        if (_duration == 0)
        {
            OnFinishShow.Setup(uiGroup);
            OnFinishShow.Trigger();
            yield break;
        }

        // Yielding the nested IEnumerator makes Unity run it to the end before the finish event
        // below fires.
        switch (_showDirection)
        {
            case Direction.LeftToRight:
                yield return ShowLeftToRightLogic(uiGroup);
                break;
            case Direction.RightToLeft:
                yield return ShowRightToLeftLogic(uiGroup);
                break;
            case Direction.TopToBotton:
                yield return ShowTopToBottonLogic(uiGroup);
                break;
            case Direction.BottonToTop:
                yield return ShowBottonToTopLogic(uiGroup);
                break;
            default:
                // Reached only for a value outside the four Direction members.
                throw new ArgumentOutOfRangeException();
        }

        OnFinishShow.Setup(uiGroup);
        OnFinishShow.Trigger();
    }

    private IEnumerator ShowLeftToRightLogic(UIGroup uiGroup)
    {
        float lerpTime = 0;
        // Starts one full width left of the resting x of 0, with the size read once here. With
        // width 800, duration 0.5 and fixed step 0.02, x is -800 at time 0, -400 at 0.25 and 0
        // from 0.5 on, after about 26 steps.
        float startXPosition = -uiGroup.RectTransform.rect.width;

        // Time advances by fixedDeltaTime once per physics step. The loop runs one step past the
        // duration, where Lerp clamps, so the last step lands on the target.
        while (lerpTime < _duration + Time.fixedDeltaTime)
        {
            uiGroup.RectTransform.anchoredPosition =
                uiGroup.RectTransform.anchoredPosition.WithX(Mathf.Lerp(startXPosition, 0, lerpTime / _duration));
            yield return new WaitForFixedUpdate();
            lerpTime += Time.fixedDeltaTime;
        }
    }

    private IEnumerator ShowRightToLeftLogic(UIGroup uiGroup)
    {
        float lerpTime = 0;
        // Mirror of the left-to-right case, starting one width to the right.
        float startXPosition = uiGroup.RectTransform.rect.width;

        while (lerpTime < _duration + Time.fixedDeltaTime)
        {
            uiGroup.RectTransform.anchoredPosition =
                uiGroup.RectTransform.anchoredPosition.WithX(Mathf.Lerp(startXPosition, 0, lerpTime / _duration));
            yield return new WaitForFixedUpdate();
            lerpTime += Time.fixedDeltaTime;
        }
    }

    private IEnumerator ShowTopToBottonLogic(UIGroup uiGroup)
    {
        float lerpTime = 0;
        // Positive height puts the start above rest, since anchored y grows upward, so the group
        // moves down into place.
        float startYPosition = uiGroup.RectTransform.rect.height;

        while (lerpTime < _duration + Time.fixedDeltaTime)
        {
            uiGroup.RectTransform.anchoredPosition =
                uiGroup.RectTransform.anchoredPosition.WithY(Mathf.Lerp(startYPosition, 0, lerpTime / _duration));
            yield return new WaitForFixedUpdate();
            lerpTime += Time.fixedDeltaTime;
        }
    }

    private IEnumerator ShowBottonToTopLogic(UIGroup uiGroup)
    {
        float lerpTime = 0;
        // Starts one height below and rises to 0.
        float startYPosition = -uiGroup.RectTransform.rect.height;

        while (lerpTime < _duration + Time.fixedDeltaTime)
        {
            uiGroup.RectTransform.anchoredPosition =
                uiGroup.RectTransform.anchoredPosition.WithY(Mathf.Lerp(startYPosition, 0, lerpTime / _duration));
            yield return new WaitForFixedUpdate();
            lerpTime += Time.fixedDeltaTime;
        }
    }

    /// <summary>
    /// Mirrors ShowRoutine, using _hideDirection and the close events.
    /// </summary>
    public override IEnumerator CloseRoutine(UIGroup uiGroup)
    {
        OnStartClose.Setup(uiGroup);
        OnStartClose.Trigger();

        // Zero duration fires finish at once and leaves the group where it is.
        if (_duration == 0)
        {
            OnFinishClose.Setup(uiGroup);
            OnFinishClose.Trigger();
            yield break;
        }

        switch (_hideDirection)
        {
            case Direction.LeftToRight:
                yield return CloseLeftToRightLogic(uiGroup);
                break;
            case Direction.RightToLeft:
                yield return CloseRightToLeftLogic(uiGroup);
                break;
            case Direction.TopToBotton:
                yield return CloseTopToBottonLogic(uiGroup);
                break;
            case Direction.BottonToTop:
                yield return CloseBottonToTopLogic(uiGroup);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        OnFinishClose.Setup(uiGroup);
        OnFinishClose.Trigger();
    }

    /// <summary>
    /// Close tweens move from 0 toward plus or minus the size, and the target size is read again on
    /// every step. The final step lands on the full offset.
    /// </summary>
    private IEnumerator CloseLeftToRightLogic(UIGroup uiGroup)
    {
        float lerpTime = 0;

        while (lerpTime < _duration + Time.fixedDeltaTime)
        {
            // With width 800 and duration 0.5, x goes 0, then 400 at time 0.25, then 800, moving
            // the group right.
            uiGroup.RectTransform.anchoredPosition =
                uiGroup.RectTransform.anchoredPosition.WithX(Mathf.Lerp(0, uiGroup.RectTransform.rect.width,
                    lerpTime / _duration));
            yield return new WaitForFixedUpdate();
            lerpTime += Time.fixedDeltaTime;
        }
    }

    private IEnumerator CloseRightToLeftLogic(UIGroup uiGroup)
    {
        float lerpTime = 0;

        while (lerpTime < _duration + Time.fixedDeltaTime)
        {
            // Ends one width to the left, at minus the width.
            uiGroup.RectTransform.anchoredPosition =
                uiGroup.RectTransform.anchoredPosition.WithX(Mathf.Lerp(0, -uiGroup.RectTransform.rect.width,
                    lerpTime / _duration));
            yield return new WaitForFixedUpdate();
            lerpTime += Time.fixedDeltaTime;
        }
    }

    private IEnumerator CloseTopToBottonLogic(UIGroup uiGroup)
    {
        float lerpTime = 0;

        while (lerpTime < _duration + Time.fixedDeltaTime)
        {
            // Ends one height below rest, so the group moves down.
            uiGroup.RectTransform.anchoredPosition =
                uiGroup.RectTransform.anchoredPosition.WithY(Mathf.Lerp(0, -uiGroup.RectTransform.rect.height,
                    lerpTime / _duration));
            yield return new WaitForFixedUpdate();
            lerpTime += Time.fixedDeltaTime;
        }
    }

    private IEnumerator CloseBottonToTopLogic(UIGroup uiGroup)
    {
        float lerpTime = 0;

        while (lerpTime < _duration + Time.fixedDeltaTime)
        {
            // Ends one height above rest, so the group moves up.
            uiGroup.RectTransform.anchoredPosition =
                uiGroup.RectTransform.anchoredPosition.WithY(Mathf.Lerp(0, uiGroup.RectTransform.rect.height,
                    lerpTime / _duration));
            yield return new WaitForFixedUpdate();
            lerpTime += Time.fixedDeltaTime;
        }
    }

    /// <summary>
    /// Direction of travel on screen, used by both show and close.
    /// </summary>
    public enum Direction
    {
        LeftToRight,
        RightToLeft,
        TopToBotton,
        BottonToTop
    }
}
