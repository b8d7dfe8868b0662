/*
 * Shared base for map waypoints. Each one holds an ID, a pivot where the player marker stops, and
 * an animator whose "Locked" state marks it as unavailable. It also holds move data for each
 * direction, naming the neighbouring waypoint and the track to follow. Subclasses override Setup
 * to react to a level's saved data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseMapWayPoint : MonoBehaviour
{
    [Header("WayPoint Config")]
    public string WayPointUID;
    public Transform PlayerPivot;
    public AnimatorManager AnimatorManager;

    [Header("Unlock Config")]
    public List<DotTrackRender> TracksToUnlock;

    [Header("Move Config")]
    public MoveBaseMapWayPointData Left;
    public MoveBaseMapWayPointData Right;
    public MoveBaseMapWayPointData Up;
    public MoveBaseMapWayPointData Down;

    [Header("Secret Waypoint Config")]
    public bool SecretWayPoint;

    public string SecretCamAnimatorState;
    public float SecretWayPointRevealAnimationTime;

    public bool ForceChangeObjectDirectionOnFinishMove = true;
    public bool ObjectFaceRightAtFinish = true;

    public VoidGameEvent OnStartSecretWayPointPreview;
    public VoidGameEvent OnLoadWithSecretWayPointAvaliable;

    public bool IsAvaliable()
    {
        // A waypoint is available whenever its animator is not playing the "Locked" state.
        return !AnimatorManager.IsPlaying("Locked");
    }

    public virtual void Setup(SavedGameLevel savedGameLevel) { }

    //Used to setupWayPoint on scene creation
    [InspectorButton]
    protected void GenerateUID()
    {
        // Each call replaces the current ID with a fresh GUID.
        WayPointUID = Guid.NewGuid().ToString();
    }
}

[Serializable]
public class MoveBaseMapWayPointData
{
    public BaseMapWayPoint TargetWayPoint;
    public DotTrackRender TargetTrack;
    public bool DoInverseMove;

    /// <summary>
    /// A move in this direction needs both a target waypoint and a track; if either is null the
    /// data is not valid.
    /// </summary>
    public bool HasValidValue()
    {
        return TargetWayPoint != null &&
               TargetTrack != null;
    }
}
