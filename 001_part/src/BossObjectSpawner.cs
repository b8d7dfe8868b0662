/*
 * Looks up configured spawn entries by string id and spawns the entry's prefab at a random point
 * on screen. Awake builds the lookup from the serialized list, so SpawnByPointId only works after
 * Awake has run. The finish callback runs either when the spawned object is destroyed or straight
 * away, depending on the requested finish mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BossObjectSpawner : MonoBehaviour
{
    [Serializable]
    public class SpawnScreenPointEntry
    {
        public string PointId;

        public BossScreenPointObject Prefab;

        public RangeValue XPercentRange;

        public RangeValue YPercentRange;

        public Vector2 Direction;

        public bool AimHeroX;

        public bool AimHeroY;
    }

    [SerializeField] private List<SpawnScreenPointEntry> _spawnPointEntries;

    private Dictionary<string, SpawnScreenPointEntry> _spawnPointEntriesAccess;

    private void Awake()
    {
        _spawnPointEntriesAccess = new Dictionary<string, SpawnScreenPointEntry>();

        foreach (var entry in _spawnPointEntries.Each())
        {
            // Add throws on a repeated PointId, so every id in the list must be unique.
            _spawnPointEntriesAccess.Add(entry.PointId, entry);
        }
    }

    public void SpawnByPointId(string pointId, BossBaseSummonAction.FinishWhen onFinishWhen, Action finishAction)
    {
        // An unknown id spawns nothing and never calls finishAction.
        if (!_spawnPointEntriesAccess.TryGetValue(pointId, out var spawnPoint))
        {
            return;
        }

        // The ranges are viewport coordinates, where 0 to 1 spans the camera view, so 0.5 and 0.5
        // give the screen centre; z is then set to the spawner's own z.
        Vector3 position = Camera.main.ViewportToWorldPoint(new Vector3(spawnPoint.XPercentRange.GetRandomValue(), spawnPoint.YPercentRange.GetRandomValue(), 0)).WithZ(transform.position.z);

        var boss = Create.Object<BossScreenPointObject>(spawnPoint.Prefab, position, null);

        if (onFinishWhen == BossBaseSummonAction.FinishWhen.DestroySummon)
        {
            boss.OnDestroy.Register(o => finishAction.Invoke());
        }
        else
        {
            finishAction.Invoke();
        }
    }
}
