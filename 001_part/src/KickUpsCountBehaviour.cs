/*
 * Counts consecutive kick-ups. The count starts at zero on enable and is zeroed again on disable.
 * From the second kick on, a pixel text showing the count is spawned at the pivot, and every kick
 * publishes the new count through an int event.
 */
using UniRx;
using UnityEngine;

public class KickUpsCountBehaviour : MonoBehaviour
{
    [SerializeField]
    [ReadOnly]
    private int _kickUpsCount = 0;
    public int KickUpsCount => _kickUpsCount;

    public IntGameEvent OnKickUpsCountChange;

    [SerializeField]
    private Transform _pixelTextPivor;
    [SerializeField]
    private SpawnSource _pixelTextSpawn;

    protected virtual void OnEnable()
    {
        ResetCount();
    }

    protected virtual void OnDisable()
    {
        ResetCount();
    }

    public void ResetCount()
    {
        _kickUpsCount = 0;
    }

    public void IncrementKickUpCount()
    {
        _kickUpsCount++;

        // The first kick shows no popup; the second shows "2". Both the pivot and the spawner must
        // be assigned for it to appear.
        if (_kickUpsCount > 1 && _pixelTextPivor != null && _pixelTextSpawn != null) 
        {
            var pixelTextMesh = _pixelTextSpawn.Spawn().GetComponent<PixelTextMesh>();
            pixelTextMesh.transform.position = _pixelTextPivor.position;
            pixelTextMesh.SetText(_kickUpsCount.ToString());
        }

        // The payload is set before Trigger, so listeners read the updated count.
        OnKickUpsCountChange.Setup(_kickUpsCount);
        OnKickUpsCountChange.Trigger();
    }
}
