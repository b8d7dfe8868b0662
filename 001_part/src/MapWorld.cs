/*
 * Scene data for one map world: camera state, name key, sound, animator and its waypoints.
 * MapWorldConfig is a serializable wrapper that holds one world.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapWorld:MonoBehaviour
{
    public string WorldCamState;
    public string WorldNameKey;
    public PlaySoundComponent PlaySoundComponent;
    public AnimatorManager AnimatorManager;

    public List<BaseMapWayPoint> WayPoints;

    public VoidGameEvent OnStartPreviewLerpFinish;
}
[Serializable]
public class MapWorldConfig
{
    public MapWorld World;
}
