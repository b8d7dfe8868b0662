/*
 * Edit-mode authoring tool for waves. Child WaveCreatorTile objects are laid out in the scene,
 * CreateData turns them plus the creator's delays and events into a new WaveData instance, and
 * LoadFromWaveData rebuilds the children from an existing WaveData. In play mode, Awake
 * deactivates the object. Update rebuilds Tiles from the children unless Tiles.Count equals
 * _lastCount with no null entry. It also pins the creator at the origin, pushes the gizmo settings
 * to every tile and sets _dirt, which makes GetDuration build fresh data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


[ExecuteInEditMode]
public class WaveCreator : MonoBehaviour
{
    [Header("Wave Creater Aux Variables")]
    public GlobalEvent DefaultLeaveTrigger;
    [Header("Name")]
    public string WaveName;
    public WaveData WaveToLoad;

    [SerializeField]
    public float MinDistanceToRenderGizmos = .1f;
    [SerializeField]
    public bool ShowMovementLines = true;

    [Space]
    public List<WaveCreatorTile> Tiles = new List<WaveCreatorTile>();

    [Space]
    [Header("Delays")]
    public CurveDelay EntryDefaultTileDelay;
    public CurveDelay MidDefaultTileDelay;
    public CurveDelay EndDefaultTileDelay;

    /// <summary>
    /// WaveData multiplies this by each tile's index plus one, so the tile order from ExtractTiles
    /// matters.
    /// </summary>
    public CurveDelay SpawnDelayAccumulativeForTile;


    [InspectorButton]
    public WaveCreatorTile CreateTile()
    {
        // Each new tile is parented to the creator, which Update keeps at the origin.
        GameObject wavePerson = new GameObject("Tile");

        var wave = wavePerson.AddComponent<WaveCreatorTile>();
        wave.transform.SetParent(this.transform);

        wave.MinDistanceToRenderGizmos = MinDistanceToRenderGizmos;
        wave.ShowMovementLines = ShowMovementLines;
        Tiles.Add(wave);
        return wave;
    }


    private WaveData cachedWave;

    /// <summary>
    /// Set by Update and read by GetDuration to decide whether cachedWave must be rebuilt.
    /// </summary>
    private bool _dirt;
    private int _lastCount;

    [Header("Events")]
    public WaveDataGameEvent OnStartEvent;
    public WaveDataGameEvent OnFinishEvent;

    [Header("Trigger To Leave")]
    public GlobalEvent WaveLeaveTrigger;


    private void Awake()
    {
        // ExecuteInEditMode makes Awake run in the editor too, so the object is deactivated only
        // in play mode.
        if (Application.isPlaying)
        {
            StopAllCoroutines();
            this.gameObject.SetActive(false);
        }
    }

    public void Update()
    {
        if (_lastCount == Tiles.Count)
        {
            if (!Tiles.Any(x => x == null))
            {
                return;
            }
        }

        _dirt = true;

        // Keeping the creator at the origin stops its position from offsetting the tile world
        // positions that ExtractTile stores.
        this.transform.position = Vector3.zero;
        // GetComponentsInChildren leaves out inactive children by default, so hidden tiles drop
        // out of the list.
        Tiles = new List<WaveCreatorTile>(GetComponentsInChildren<WaveCreatorTile>());

        foreach (var tile in Tiles)
        {
            // The gizmo spacing is clamped to at least 0.01 so DrawPath's sampling step stays
            // positive.
            if(MinDistanceToRenderGizmos < 0.01f)
            {
                MinDistanceToRenderGizmos = .01f;
            }

            tile.MinDistanceToRenderGizmos = MinDistanceToRenderGizmos;
            tile.ShowMovementLines = ShowMovementLines;
        }
    }

    public WaveData CreateData()
    {
        // Each call builds a new in-memory instance, not a saved asset.
        WaveData data = ScriptableObject.CreateInstance<WaveData>();
        data.Tiles = ExtractTiles();

        data.EntryDefaultDelay = EntryDefaultTileDelay;
        data.MidDefaultDelay = MidDefaultTileDelay;
        data.EndDefaultDelay = EndDefaultTileDelay;

        data.DefaultTriggerToLeave = WaveLeaveTrigger;

        if(data.DefaultTriggerToLeave == null)
        {
            data.DefaultTriggerToLeave = DefaultLeaveTrigger;
        }

        data.OnStartEvent = OnStartEvent;
        data.OnFinishEvent = OnFinishEvent;

        data.SpawnDelayForTileAccumulative = SpawnDelayAccumulativeForTile;

        // The duration is computed here, once the tiles and delays are in place.
        data.ForceCalculateDuration();

        data.name = WaveName;
        return data;
    }

    private WaveTile[] ExtractTiles()
    {
        List<WaveTile> tiles = new List<WaveTile>();

        try
        {
            // Tiles are sorted top to bottom, then left to right, and this order fixes each tile's
            // index. For example, tiles at (0,2), (1,5) and (-1,2) end up ordered (1,5), (-1,2),
            // (0,2). If sorting throws, for example on a destroyed tile, no tiles are returned.
            Tiles = new List<WaveCreatorTile>(Tiles.OrderByDescending(x => x.transform.position.y).ThenBy(y => y.transform.position.x));
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            return new WaveTile[0];
        }

        for (int i = 0; i < Tiles.Count; i++)
        {
            var obj = Tiles[i];
            WaveTile tile = obj.ExtractTile();
            // Tiles without a Source yield null and are skipped, so the data's indexes close up
            // around them.
            if (tile != null)
            {
                tiles.Add(tile);
            }
        }

        return tiles.ToArray();
    }

    #region Loading From WaveData

    [InspectorButton]
    public void LoadWave()
    {
        // This clears the children even when WaveToLoad is null. LoadFromWaveData clears them
        // again after its own null check.
        ClearTiles();

        if(WaveToLoad != null)
        {
            LoadFromWaveData(WaveToLoad);
        }
    }

    public void LoadFromWaveData(WaveData data)
    {
        if(data == null)
        {
            return;
        }

        WaveToLoad = data;
        ClearTiles();

        EntryDefaultTileDelay = data.EntryDefaultDelay;
        MidDefaultTileDelay = data.MidDefaultDelay;
        EndDefaultTileDelay = data.EndDefaultDelay;

        WaveLeaveTrigger = data.DefaultTriggerToLeave;

        OnStartEvent = data.OnStartEvent;
        OnFinishEvent = data.OnFinishEvent;

        WaveName = data.name;
        SpawnDelayAccumulativeForTile = data.SpawnDelayForTileAccumulative;

        // This replaces the list that CreateTile appended to, so Tiles holds exactly the loaded
        // tiles.
        Tiles = CreateTilesFromData(data.Tiles);
    }

    private List<WaveCreatorTile> CreateTilesFromData(WaveTile[] dataTiles)
    {
        List<WaveCreatorTile> tiles = new List<WaveCreatorTile>();

        for (int i = 0; i < dataTiles.Length; i++)
        {
            WaveTile tile = dataTiles[i];
            WaveCreatorTile waveTileObj = CreateTile();
            waveTileObj.SetupFromTile(tile);
            tiles.Add(waveTileObj);
        }
        return tiles;
    }

    public void ClearTiles()
    {
        // The list includes this transform and all descendants, parents before children. Walking
        // it backwards destroys children before their parents, so no entry is already gone when it
        // is reached. DestroyImmediate is used because it works outside play mode.
        var tiles = GetComponentsInChildren<Transform>();

        for (int i = tiles.Length - 1; i >= 0; i--)
        {
            var tile = tiles[i].gameObject;

            if (tile == this.gameObject)
                continue;

            DestroyImmediate(tile);
        }
    }

    #endregion

    #region Utils

    public float GetDuration()
    {
        // Once _dirt is set, every call rebuilds the data from the current tiles.
        if(_dirt)
        {
            cachedWave = CreateData();
        }

        if (cachedWave == null) return 0;
        return cachedWave.MaxDuration;
    }

    #endregion
}
