/*
 * Collects the BackgroundLane components under this object and changes a chosen lane's speed by
 * name. SetLaneName must be called before the speed setters to pick the lane.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Responsable de gestionar a cada uno de los carriles que mandará a instanciar objetos.
/// Sus lanes deberán ser inferiroes
/// </summary>
public class LanesManager : MonoBehaviour
{
    protected List<BackgroundLane> _lanes = new List<BackgroundLane>();
    protected string _laneName = "";

    #region Unity calls
    protected void Awake()
    {
        // GetComponentsInChildren also returns a lane on this object itself and skips inactive
        // ones.
        _lanes = GetComponentsInChildren<BackgroundLane>().ToList();
    }
    #endregion

    #region Modifiers

    public void SetLaneName(string laneName)
    {
        _laneName = laneName;
    }

    public void SetActiveLane(bool enable)
    {
    }

    public void SetLaneXSpeed(float laneXSpeed)
    {
        // Only the lane's stored speed changes; BackgroundObject adds LaneSpeed once, in
        // RegisterOnLane, so only objects spawned afterward move at the new speed.
        if (TryGetLane(out BackgroundLane lane))
            lane.LaneSpeed = lane.LaneSpeed.WithX(laneXSpeed);
    }

    public void SetLaneYSpeed(float laneYSpeed)
    {
        if (TryGetLane(out BackgroundLane lane))
            lane.LaneSpeed = lane.LaneSpeed.WithY(laneYSpeed);
    }

    private bool TryGetLane(out BackgroundLane lane)
    {
        // Names are compared case-insensitively and the first match wins; GetLane below compares
        // exactly.
        lane = _lanes.FirstOrDefault(x => x.name.ToLower().Equals(_laneName.ToLower()));
        if (lane == null)
        {
            Debug.LogError("LaneManager can't find lane with name = " + _laneName);
            return false;
        }
        return true;
    }

    public void SetLaneActivity(bool enable, int index)
    {
    }
    public void SetLaneActivity(bool enable, string name)
    {
    }

    #endregion

    public BackgroundLane GetLane(string laneName)
    {
        return _lanes.FirstOrDefault(x => x.name == laneName);
    }

    public List<BackgroundLane> GetLanes()
    {
        // Refills the list when it is empty, for example when called before Awake.
        if (!_lanes.Any())
            _lanes = GetComponentsInChildren<BackgroundLane>().ToList();
        return _lanes;
    }
}
