/*
 * Spawns objects from a list of SpawnObjectInfo entries, chosen at random or by key. Each run
 * spawns SpawnNumber objects. Each object is placed at a viewport point or at the entry's spawn
 * point, can copy an X scale sign and a parent, and is then announced through OnSpawn. After the
 * run, SpawnCount is reset and OnFinishAllSpawns is raised. A positive SpawnDelay spreads the run
 * over fixed updates in a coroutine; SpawnByKey runs it at once when the delay is zero or less.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnObjectBehaviour : MonoBehaviour
{
    [SerializeField] protected List<SpawnObjectInfo> _spawnSources;

    public GameObjectGameEvent OnSpawn;
    public VoidGameEvent OnFinishAllSpawns;

    protected virtual void Start()
    {
        foreach (var spawnSource in _spawnSources)
        {
            if (spawnSource.SpawnPointTransform == null)
            {
                // Entries without a spawn point fall back to this object's transform, which
                // ProcessSpawn relies on.
                spawnSource.SpawnPointTransform = transform;
            }
        }
    }

    [InspectorButton]
    public virtual void SpawnRandom()
    {
        if (!enabled || _spawnSources.Count == 0)
        {
            return;
        }

        StartCoroutine(SpawnLogic(_spawnSources.RandomItem()));
    }

    public virtual void SpawnByKey(string key)
    {
        if (!enabled || _spawnSources.Count == 0)
        {
            return;
        }

        // Only the first entry with a matching key is used; an unknown key does nothing.
        var source = _spawnSources.Find(x => x.Key.Equals(key));
        if (source == null)
        {
            return;
        }
        if (source.SpawnDelay <= 0)
        {
            SpawnLogicWithoutCoroutine(source);
        }
        else
        {
            StartCoroutine(SpawnLogic(source));
        }
    }

    protected virtual void SpawnLogicWithoutCoroutine(SpawnObjectInfo spawnObjectInfo)
    {
        for (var i = 0; i < spawnObjectInfo.SpawnNumber; i++)
        {
            ProcessSpawn(spawnObjectInfo);
        }

        spawnObjectInfo.SpawnCount = 0;
        OnFinishAllSpawns.Trigger();
    }

    protected virtual IEnumerator SpawnLogic(SpawnObjectInfo spawnObjectInfo)
    {
        for (var i = 0; i < spawnObjectInfo.SpawnNumber; i++)
        {
            
            if (spawnObjectInfo.UseDelayOnFirst && i == 0)
            {
                yield return ProcessSpawnDelay(spawnObjectInfo);
            }
            
            ProcessSpawn(spawnObjectInfo);

            // The delay also follows the last spawn, so OnFinishAllSpawns fires one delay after
            // it.
            yield return ProcessSpawnDelay(spawnObjectInfo);
        }

        spawnObjectInfo.SpawnCount = 0;
        OnFinishAllSpawns.Trigger();
    }

    protected virtual IEnumerator ProcessSpawnDelay(SpawnObjectInfo spawnObjectInfo)
    {
        var curDelay = 0f;
        while (curDelay < spawnObjectInfo.SpawnDelay)
        {
            // Counts fixed steps: a 0.1 s delay at a 0.02 s step waits 5 steps, and a zero delay
            // does not wait.
            curDelay += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
    }

    protected virtual void ProcessSpawn(SpawnObjectInfo spawnObjectInfo)
    {
        var toSpawn = spawnObjectInfo.SpawnSource;
        var spawned = toSpawn.Spawn();
        if (spawnObjectInfo.UseViewPortPosition)
        {
            spawned.transform.position = Camera.main
                .ViewportToWorldPoint(spawnObjectInfo.ViewPortPosition)
                .WithZ(spawnObjectInfo.SpawnPointTransform.position.z);
        }
        else
        {
            spawned.transform.position = spawnObjectInfo.SpawnPointTransform.position;
        }

        if (spawnObjectInfo.TransformToCopyXLocalScaleSignal != null)
        {
            // The sign is flipped only when the two X scales have opposite signs; a zero on either
            // side leaves it unchanged.
            if ((spawnObjectInfo.TransformToCopyXLocalScaleSignal.localScale.x > 0 &&
                 spawned.transform.localScale.x < 0) ||
                (spawnObjectInfo.TransformToCopyXLocalScaleSignal.localScale.x < 0 &&
                 spawned.transform.localScale.x > 0))
            {
                spawned.transform.localScale =
                    spawned.transform.localScale.WithX(spawned.transform.localScale.x * -1);
            }
        }

        if (spawnObjectInfo.ParentTransform != null)
        {
            spawned.transform.parent = spawnObjectInfo.ParentTransform;
        }

        // The count goes up before OnSpawn fires, so listeners see 1 for the first object of a
        // run.
        spawnObjectInfo.SpawnCount++;
        OnSpawn.Setup(spawned);
        OnSpawn.Trigger();
    }
}
