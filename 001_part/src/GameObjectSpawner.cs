using System;
using UnityEngine;

/// <summary>
/// Spawner handing back the first behaviour of the spawned object.
/// </summary>
[Serializable]
public class GameObjectSpawner : SpawnerObject<MonoBehaviour>
{
}
