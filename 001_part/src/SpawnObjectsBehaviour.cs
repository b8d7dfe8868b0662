/*
 * Spawns from one source at a random point from SpawnPoints, and repeats every _spawnDelay seconds
 * until StopSpawn stops all its coroutines.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class SpawnObjectsBehaviour : MonoBehaviour
{
    [SerializeField] [PositionHandle] public System.Collections.Generic.List<Vector3> SpawnPoints;
    
    [SerializeField] private SpawnSource _spawnSource;

    [SerializeField] private float _spawnDelay;

    [InspectorButton]
    public void StartSpawn()
    {
        StartCoroutine(SpawnLogic());
    }

    private System.Collections.IEnumerator SpawnLogic()
    {
        ProcessSpawn();
        var curDelay = 0f;
        // With a zero delay this still waits one fixed step before the restart below spawns again.
        do
        {
            curDelay += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        } while (curDelay < _spawnDelay);
        
        // Each round starts a fresh coroutine instead of looping inside this one.
        StartCoroutine(SpawnLogic());
    }

    private void ProcessSpawn()
    {
        var randomSpawnPoint = GetRandomSpawnPoint();

        // The object is spawned first and moved to the chosen point afterwards.
        var spawned = _spawnSource.Spawn().transform;
        spawned.transform.position = randomSpawnPoint;
    }

    private Vector3 GetRandomSpawnPoint()
    {
        // The integer Range excludes its upper bound, so the index runs from 0 to Count - 1.
        var index = Random.Range(0, SpawnPoints.Count);
        return SpawnPoints[index];
    }

    [InspectorButton]
    public void StopSpawn()
    {
        StopAllCoroutines();
    }
}
