/*
 * Spawns tanouken bullets from stored definitions. Each definition picks a prefab by index, places
 * it at spawnPostion and sends it to one of its destinations chosen at random.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BossTanoukenController : MonoBehaviour
{
  public GameObject spawnPostion;

  [SerializeField]
  private List<GameObject> _tanoukenPrefabs;

  private List<TanoukenDefinition> _storedDefinitions;

  private void Start() {
  }

  private void Update() {
  }

  public void StoreDefinition(List<TanoukenDefinition> def) {
    _storedDefinitions = def;
  }

  public void ReleaseTanouken() {
    if (_storedDefinitions == null) return;
    foreach (var item in _storedDefinitions) {
      // A definition with no destinations ends the whole release: earlier definitions have already
      // spawned and later ones are skipped.
      if (item.possibleDestinations.Count < 1) {
        Debug.LogError("Tanouken destinations not set.");
        return;
      }

      var instance = GameObject.Instantiate(_tanoukenPrefabs[item.tanoukenPrefabIndex]);

      instance.transform.position = spawnPostion.transform.position;
      var script = instance.GetComponent<BulletTanouken>();

      // The Vector3 destination is converted to a Vector2, which drops its z.
      Vector2 randomDestination = item.possibleDestinations[UnityEngine.Random.Range(0, item.possibleDestinations.Count)];

      script.SetDestination(randomDestination);
    }
  }
}

[Serializable]
public class TanoukenDefinition
{
  public int tanoukenPrefabIndex;
  public List<Vector3> possibleDestinations;
}
