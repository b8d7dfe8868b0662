/*
 * Inspector settings for one spawn entry; SpawnCount is runtime state, raised for each spawn and
 * reset to 0 after each run.
 */
using System;
using UnityEngine;

[Serializable]
public class SpawnObjectInfo 
{
    public string Key;
    public SpawnSource SpawnSource;
    public Transform SpawnPointTransform;
    public Transform ParentTransform;
    public Transform TransformToCopyXLocalScaleSignal;
    public float SpawnDelay;
    public int SpawnNumber = 1;

    public bool UseDelayOnFirst;

    public bool UseViewPortPosition;
    public Vector3 ViewPortPosition;
    
    [ReadOnly] public int SpawnCount;
}
