using System;
using UnityEngine;

[Serializable]
public class NonStrikeableBaseEffect
{
    public GameObject Effect;		// Particle effect to be activated on non strikeable
    public Vector3 EffectOffSet;      // Offset to where instance the prefab
    public GameObjectEffect GameObjectEffect;
    public float PushForce;
    
    /// <summary>
    /// Several custom effects can be combined as flags.
    /// </summary>
    [EnumFlags]
    public CustomNonStrikeableEffect CustomEffect;
    
    public VoidGameEvent OnDoEffect;
}

[Serializable]
public class NonStrikeableGenericEffect : NonStrikeableBaseEffect
{
    public LayerMask Layer;               // Layer that will execute this effect 
}

[Serializable]
public class NonStrikeableGameObjectEffect : NonStrikeableBaseEffect
{
    public GameObject ObjectTarget;       // Targets child and root
}
