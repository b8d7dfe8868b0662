/*
 * Slider bound to a float reactive asset without any subscription. The slider takes the asset's
 * value only when UpdateValue is called.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class SliderFloatRSC : RSComponentReader<FloatReactiveScriptable, FloatReactiveProperty, float>
{
    private Slider _slider;

    private void Awake()
    {
        // Caches the required Slider so that UpdateValue doesn't look it up each call.
        _slider = GetComponent<Slider>();
    }

    protected override void SetupAfterStart(TypeReactiveScriptable<FloatReactiveProperty, float> getReactiveScriptable)
    {
    }

    public void UpdateValue()
    {
        _slider.value = _reactiveScriptable.Value;
    }
}
