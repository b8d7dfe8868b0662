/*
 * Squash-and-stretch effect: the target's local scale starts at a percentage of its original size
 * on each axis. It then springs back each fixed update through an implicitly integrated damped
 * spring, until every enabled axis is within _minVariation of the original. The original scale is
 * kept per target in _objectsOriginalScale. That entry also blocks a second run on the same target
 * until the first one ends, is stopped or has its holder destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NumericSpringTransformScaleEffect", menuName = "GameObjectEffects/NumericSpringTransformScaleEffect")]
public class NumericSpringTransformScaleEffect : GameObjectEffect
{
    /// <summary>
    /// Damping ratio ζ; values below 1 overshoot and oscillate before settling.
    /// </summary>
    [Range(0, 1)] [SerializeField] private float _dampingRatio = 0.2f;
    /// <summary>
    /// Angular frequency ω in radians per second; higher values settle faster.
    /// </summary>
    [SerializeField] private float _angularFrequency = 20f;

    [SerializeField] private bool _applyInHeight = true;
    /// <summary>
    /// Start sizes are given as percent of the original: with a scale of 1, 50 gives a height of
    /// 0.5 and 150 gives a width of 1.5.
    /// </summary>
    [SerializeField] private float _startHeightPercent = 50f;

    [SerializeField] private bool _applyInWidth = true;
    [SerializeField] private float _startWidthPercent = 150f;
    
    /// <summary>
    /// The distance from the original scale at which an axis counts as settled.
    /// </summary>
    [SerializeField] private float _minVariation = .01f;

    protected Dictionary<GameObject, Vector2> _objectsOriginalScale = new Dictionary<GameObject, Vector2>();

    protected override IEnumerator ExecuteEffectRoutine(GameObjectEffectInfo gameObjectEffectInfo)
    {
        var targetObjectTransform = gameObjectEffectInfo.targetObject.transform;

        var originalScale = new Vector2(targetObjectTransform.localScale.x, targetObjectTransform.localScale.y);

        // Add throws on a duplicate key; CanExecuteEffectLogic keeps a second run from getting
        // here.
        _objectsOriginalScale.Add(targetObjectTransform.gameObject, originalScale);

        float xWidth = originalScale.x * (_startWidthPercent / 100f);
        float vWidth = 0f;

        float xHeight = originalScale.y * (_startHeightPercent / 100f);
        float vHeight = 0f;

        // Stops early if the target is destroyed or deactivated.
        while (targetObjectTransform != null && targetObjectTransform.gameObject.activeInHierarchy)
        {
            if (_applyInWidth && xWidth != originalScale.x)
            {
                DoEffectInWidth(ref xWidth, ref vWidth, targetObjectTransform, originalScale.x);
            }

            if (_applyInHeight && xHeight != originalScale.y)
            {
                DoEffectInHeight(ref xHeight, ref vHeight, targetObjectTransform, originalScale.y);
            }

            // With both axes enabled, the loop ends once both are within _minVariation of the
            // original.
            if (_applyInWidth && _applyInHeight)
            {
                if ((xHeight == originalScale.y || Mathf.Abs(xHeight - originalScale.y) < _minVariation) &&
                    xWidth == originalScale.x)
                {
                    break;
                }

                if ((xWidth == originalScale.x || Mathf.Abs(xWidth - originalScale.x) < _minVariation) &&
                    (xHeight == originalScale.y || Mathf.Abs(xHeight - originalScale.y) < _minVariation))
                {
                    break;
                }
            }
            else if (_applyInWidth &&
                     (xWidth == originalScale.x || Mathf.Abs(xWidth - originalScale.x) < _minVariation))
            {
                break;
            }
            else if (_applyInHeight &&
                     (xHeight == originalScale.y || Mathf.Abs(xHeight - originalScale.y) < _minVariation))
            {
                break;
            }

            yield return new WaitForFixedUpdate();
        }


        // The scale is restored before its entry is removed, because ResetToOriginalScale reads
        // that entry. OnFinishEffectRoutine then untracks the target and destroys the holder.
        ResetToOriginalScale(gameObjectEffectInfo);

        gameObjectEffectInfo.OnFinishEffectRoutine.Invoke(gameObjectEffectInfo);

        _objectsOriginalScale.Remove(gameObjectEffectInfo.targetObject.gameObject);
    }

    private void DoEffectInWidth(ref float x, ref float v, Transform targetObjectTransform, float initialWidth)
    {
        if (targetObjectTransform == null) return;

        DoSpringEffect(ref x, ref v, initialWidth, Time.fixedDeltaTime);

        targetObjectTransform.localScale = targetObjectTransform.localScale.WithX(x);
    }
    private void DoEffectInHeight(ref float x, ref float v, Transform targetObjectTransform, float initialHeight)
    {
        if (targetObjectTransform == null) return;
        
        DoSpringEffect(ref x, ref v, initialHeight, Time.fixedDeltaTime);
        
        targetObjectTransform.localScale = targetObjectTransform.localScale.WithY(x);
    }

    private void ResetToOriginalScale(GameObjectEffectInfo gameObjectEffectInfo)
    {
        // Does nothing for a destroyed target or for one with no recorded scale.
        if (gameObjectEffectInfo.targetObject == null ||
            _objectsOriginalScale.ContainsKey(gameObjectEffectInfo.targetObject.gameObject) == false) return;

        var originalScale = _objectsOriginalScale[gameObjectEffectInfo.targetObject.gameObject];

        gameObjectEffectInfo.targetObject.transform.localScale =
            gameObjectEffectInfo.targetObject.transform.localScale.WithX(originalScale.x);
        gameObjectEffectInfo.targetObject.transform.localScale =
            gameObjectEffectInfo.targetObject.transform.localScale.WithY(originalScale.y);
    }


    protected override void ForceStopEffectRoutine(GameObjectEffectInfo gameObjectEffectInfo)
    {
        // ExecuteEffect started the routine on the holder, so it is stopped there.
        gameObjectEffectInfo.CoroutineHolder.StopCoroutine(gameObjectEffectInfo.ExecuteEffectRoutine);
        ResetToOriginalScale(gameObjectEffectInfo);
        gameObjectEffectInfo.OnFinishEffectRoutine.Invoke(gameObjectEffectInfo);

        // Removing the entry lets CanExecuteEffectLogic allow the effect again.
        _objectsOriginalScale.Remove(gameObjectEffectInfo.targetObject.gameObject);
    }

    protected override void BeforeOnDestroyFunction(GameObjectEffectInfo gameObjectEffectInfo)
    {
        // With the target gone its key can't be used, so all per-target state in this asset is
        // cleared, including that of other targets.
        if (gameObjectEffectInfo.targetObject == null)
        {
            _objectsOriginalScale.Clear();
            _objectsExecutingEffect.Clear();
            return;
        }

        ResetToOriginalScale(gameObjectEffectInfo);
        _objectsOriginalScale.Remove(gameObjectEffectInfo.targetObject.gameObject);
        _objectsExecutingEffect.Remove(gameObjectEffectInfo.targetObject.gameObject);
    }

    protected override bool CanExecuteEffectLogic(GameObjectEffectInfo gameObjectEffectInfo)
    {
        // Allows a run only when the target has no recorded original scale, that is, while no run
        // is in progress for it.
        return _objectsOriginalScale.ContainsKey(gameObjectEffectInfo.targetObject.gameObject) == false;
    }

    private void DoSpringEffect(ref float x, ref float v, float xt, float h)
    {
        // Implicit Euler step toward xt. Example with h 0.02, ζ 0.2, ω 20, x 0.5, v 0 and xt 1: f
        // is 1.16, hoo is 8, hhoo is 0.16 and detInv is about 0.758. So x becomes 0.74 × 0.758 ≈
        // 0.561 and v becomes 4 × 0.758 ≈ 3.03.
        float f = 1.0f + 2.0f * h * _dampingRatio * _angularFrequency;
        float oo = _angularFrequency * _angularFrequency;
        float hoo = h * oo;
        float hhoo = h * hoo;
        // Solving position and velocity together keeps the step stable even for a large ω·h.
        float detInv = 1.0f / (f + hhoo);
        float detX = f * x + h * v + hhoo * xt;
        float detV = v + hoo * (xt - x);
        x = detX * detInv;
        v = detV * detInv;
    }
}
