using System;
using UnityEngine;

/// <summary>
/// What one wave object runs: its three paths, the tile it lands on, the event that sends it off
/// and how often the mid path repeats.
/// </summary>
[Serializable]
public class WaveObjectSetup
{
    public TilePathCurve EntryPath = new TilePathCurve();
    public TilePathCurve MidPath = new TilePathCurve();
    public TilePathCurve EndPath = new TilePathCurve();
    public Vector3 TilePosition;
    public GlobalEvent FinishEvent;
    public WaveTile FromTile;

    [Header("Mid Path Loop")]
    public bool InfinityLoopMidPath;
    public int LoopNumberMidPath;
    public int LoopCountMidPath = 1;
}
