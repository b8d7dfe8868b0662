/*
 * Plays waves one after another for testing. It builds a queue from a WaveGroup's waves, the Data
 * array, or a single wave made by the scene's WaveCreator. A coroutine spawns one wave, waits
 * _delayInWaves, and chains to the next. Once the last spawned wave stops running and no creation
 * is in progress, FixedUpdate calls StartLogic again, which queues the whole sequence anew.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaveTester : MonoBehaviour
{
    public WaveGroup Group;
    public WaveData[] Data;
    [SerializeField]
    private float _delayInWaves = 1;
    
    Queue<WaveData> _spawnQueue = new Queue<WaveData>();
    float _currentDelay;

    [SerializeField]
    private WaveCreator _creator;

    private WaveInGame _objects;

    bool _creatingWave = false;

    void Awake()
    {
        if (_creator == null)
        {
            // Falls back to the first WaveCreator found in the scene when none is assigned.
            _creator = Object.FindObjectOfType<WaveCreator>();
        }
    }

    public void Start()
    {
        StartLogic();
    }

    private void GenerateWaveQueueFromArray()
    {
        for (int i = 0; i < Data.Length; i++)
        {
            WaveData data = Data[i];
            if (data == null)
                continue;

            _spawnQueue.Enqueue(data);
        }
    }

    private void FixedUpdate()
    {
        if (_objects == null)
        {
            return;
        }
        if (!_objects.Running && !_creatingWave)
        {
            StartLogic();
        }
    }

    IEnumerator TryCreateWave()
    {
        _creatingWave = true;
        // _currentDelay is 0 on the first run, so the first wave spawns at once. After that it
        // holds _delayInWaves.
        yield return new WaitForSeconds(_currentDelay);
        if (_spawnQueue.Count == 0)
            yield break;

        var spawnData = _spawnQueue.Dequeue();
        _objects = spawnData.CreateInGameWave();
        _objects.Start();

        _currentDelay = _delayInWaves;
        yield return new WaitForSeconds(_delayInWaves);
        _creatingWave = false;
        if (_spawnQueue.Count > 0)
            StartCoroutine(TryCreateWave());
    }

    void StartLogic()
    {
        if (Group == null)
        {
            // A Data array that is empty or holds only nulls is replaced by one wave generated by
            // the creator.
            if (!Data.Any(x => x != null))
            {
                Data = new[] { _creator.CreateData() };
            }
        }
        else
        {
            // A group plays its waves in its list order.
            Data = Group.Waves.Select(x => x.WaveData).ToArray();
        }
        // Entries are added to whatever is still queued. The queue is not cleared first.
        GenerateWaveQueueFromArray();
        StartCoroutine(nameof(TryCreateWave));
    }

}
