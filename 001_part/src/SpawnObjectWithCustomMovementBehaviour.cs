/*
 * Gives each object spawned by the base behaviour a custom movement, taken from one of several
 * move groups. It listens to its own OnSpawn and OnFinishAllSpawns events. The group is either the
 * only one, the next in rotation, or the one whose GroupRange contains the spawning entry's
 * SpawnCount. After each run, the rotation and each group's record of used moves are cleared.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnObjectWithCustomMovementBehaviour : SpawnObjectBehaviour
{
    [SerializeField] protected bool _changeGroupByEachSpawn;
    [SerializeField] protected List<SpawnWithCustomMoveConfigGroupInfo> _customMovesGroupInfos;

    protected int _lastGroupIndex = -1;

    protected override void Start()
    {
        base.Start();
        OnSpawn.Register(OnSpawnObject);
        OnFinishAllSpawns.Register(OnFinishAllSpawnsObjects);

        if (_customMovesGroupInfos.Count == 0)
        {
            Debug.Log("SpawnObjectWithCustomMovementBehaviour without _customMovesGroupInfos definition!");
            // Disabling blocks SpawnRandom and SpawnByKey, which both check enabled.
            enabled = false;
        }
    }

    protected void OnSpawnObject(GameObject spawnedObject)
    {
        var customMoveBehaviour = spawnedObject.GetComponent<CustomMoveBehaviour>();
        if (customMoveBehaviour == null)
        {
            Debug.LogError("SpawnedObject don't has CustomMoveBehaviour!");
            return;
        }

        var customMoveInfo = GetNextCustomMoveGroupInfo(spawnedObject).GetCustomMoveInfo();
        if (customMoveInfo == null)
        {
            return;
        }

        customMoveBehaviour.StartMoveLogic(customMoveInfo);
    }

    protected SpawnWithCustomMoveConfigGroupInfo GetNextCustomMoveGroupInfo(GameObject spawnedObject)
    {
        if (_customMovesGroupInfos.Count == 1)
        {
            return _customMovesGroupInfos[0];
        }

        if (_changeGroupByEachSpawn)
        {
            // Starting from -1, the first call picks group 0, then 1, and wraps back to 0 after
            // the last group.
            if (_lastGroupIndex + 1 < _customMovesGroupInfos.Count)
            {
                _lastGroupIndex += 1;
            }
            else
            {
                _lastGroupIndex = 0;
            }

            return _customMovesGroupInfos[_lastGroupIndex];
        }

        // Finds the entry whose source made this object. Because SpawnCount is raised before
        // OnSpawn fires, the first object of a run looks up count 1.
        var spawnObjectInfo = _spawnSources.Find(x => x.SpawnSource.CheckSpawnThisGameObject(spawnedObject));
        var groupInfo = _customMovesGroupInfos.Find(x => x.GroupRange.Inside(spawnObjectInfo.SpawnCount));
        if (groupInfo == null)
        {
            Debug.LogError("Don't find Group when spawn the object of number: " + spawnObjectInfo.SpawnCount);
            groupInfo = _customMovesGroupInfos.RandomItem();
        }

        return groupInfo;
    }

    public void OnFinishAllSpawnsObjects()
    {
        _lastGroupIndex = -1;
        foreach (var groupInfo in _customMovesGroupInfos)
        {
            groupInfo.ClearSortedMoves();
        }
    }
}
