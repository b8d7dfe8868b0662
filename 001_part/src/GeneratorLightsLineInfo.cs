/*
 * Holds one row's two lights, its laser and its player-detection region. SetBroken stores the
 * state and raises OnBrokenTwoLights each time it is set to true, including repeats.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GeneratorLightsLineInfo
{
    public AnimatorManager PinballLightDown;
    public AnimatorManager PinballLightUp;
    public AnimatorManager Laser;
    public TriggerColliderRegion ViewTriggerCollider;

    private bool _isBroken = false;

    public VoidGameEvent OnBrokenTwoLights;

    public void SetBroken(bool broken)
    {
        _isBroken = broken;
        if (_isBroken)
        {
            OnBrokenTwoLights.Trigger();
        }
    }
}
