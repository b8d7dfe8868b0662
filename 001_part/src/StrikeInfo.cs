/*
 * Carries the data of one strike between objects: the source object and position, attack type,
 * force, target, and the flags and values that adjust how the strike is handled. It has no
 * behaviour of its own; the constructor fills every field.
 */
using UnityEngine;

public class StrikeInfo {
    
    public Vector3 FromPosition;
    public AttackType AtkType;
    public int Force;
    public IStrikeObject To;
    public GameObject From;
    public bool DestroyNonStrikeableShots;
    public float StrikeAdicionalForce;
    public RacketDirectionForce RacketDirectionForce;
    public StrikeBehaviour.LayerOverride LayerOverride;
    public bool ForceMinXVelocity;
    public float MinXVelocity;
    public bool IgnoreStrikePhysics;
    
    /// <summary>
    /// All twelve fields are set here, each from the parameter in the matching position.
    /// </summary>
    public StrikeInfo(GameObject fromObj, Vector3 fromPosition, AttackType atkType, int force, IStrikeObject to, bool destroyNonStrikeableShots, float strikeAdicionalForce, RacketDirectionForce racketDirectionForce, StrikeBehaviour.LayerOverride layerOverride, bool forceMinXVelocity, float minXVelocity, bool ignoreStrikePhysics) {
        From = fromObj;
        FromPosition = fromPosition;
        AtkType = atkType;
        Force = force;
        To = to;
        DestroyNonStrikeableShots = destroyNonStrikeableShots;
        StrikeAdicionalForce = strikeAdicionalForce;
        RacketDirectionForce = racketDirectionForce;
        LayerOverride = layerOverride;
        ForceMinXVelocity = forceMinXVelocity;
        MinXVelocity = minXVelocity;
        IgnoreStrikePhysics = ignoreStrikePhysics;
    }
}
