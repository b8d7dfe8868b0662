/*
 * Gives a linear value per level, BaseValue plus IncrementValue times level. For example, base 5,
 * increment 2 and level 3 give 11.
 */
using System;
using UnityEngine;

[Serializable]
public class IncrementalFloat
{
    public float BaseValue;
    public float IncrementValue;

    public IncrementalFloat()
    {
    }

    public IncrementalFloat(float baseValue, float incrementValue)
    {
        BaseValue = baseValue;
        IncrementValue = incrementValue;
    }

    public bool IsZero
    {
        // An exact float test of the level-1 value, base plus one increment.
        get { return BaseValue + IncrementValue == 0; }
    }

    public float GetValueByIncrement(int level)
    {
        return BaseValue + IncrementValue * level;
    }

    public float GetValueByIncrement(float level)
    {
        return BaseValue + IncrementValue * level;
    }
}
