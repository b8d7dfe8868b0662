using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets a slider act as a pair of buttons: a step up raises OnIncrease and a step down raises
/// OnDecrease, compared with the previous whole value.
/// </summary>
public class SliderToButtonHelper : MonoBehaviour
{
    [SerializeField] private Slider _slider;

    public VoidGameEvent OnIncrease;
    public VoidGameEvent OnDecrease;

    private int _previousValue;

    public Slider Slider => _slider;

    private void OnEnable()
    {
        _slider.onValueChanged.AddListener(OnSliderValueChanged);
    }

    private void OnDisable()
    {
        _slider.onValueChanged.RemoveListener(OnSliderValueChanged);
    }

    public void UpdatePreviousValue(int value)
    {
        _previousValue = value;
    }

    private void OnSliderValueChanged(float value)
    {
        int currentValue = (int)value;
        if (currentValue > _previousValue)
        {
            OnIncrease.Trigger();
        }
        else if (currentValue < _previousValue)
        {
            OnDecrease.Trigger();
        }

        _previousValue = currentValue;
    }
}
