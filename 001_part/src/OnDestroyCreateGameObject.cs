using UnityEngine;

/// <summary>
/// Spawns an object, such as an effect, where its world object is destroyed, while creating is
/// enabled.
/// </summary>
public class OnDestroyCreateGameObject : OnDestroyCreate
{
    [SerializeField] private SpawnSource _spawnSource;
    [SerializeField] private bool _createEnabled = true;

    public void SetCreateEnabled(bool createEnabled)
    {
        _createEnabled = createEnabled;
    }

    protected override void OnDestroyEvent(WorldObject obj)
    {
        if (_createEnabled && _spawnSource != null)
            _spawnSource.Spawn(obj.gameObject);
    }
}
