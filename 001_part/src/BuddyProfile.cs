/*
 * Per-buddy settings: the next-level prefab, follow offset, seconds between attacks (default 5)
 * and upgrade lock time (default 2). Pivot falls back to the object's own transform.
 */
using UnityEngine;

public class BuddyProfile : BaseProfile
{
    public BuddyBase NextBuddy;
    public Vector2 OffSet;
    public float IntervalLogic = 5;
    public float UpgradeDelay = 2;

    [SerializeField]
    protected Transform _pivot;

    public Transform Pivot
    {
        get
        {
            if (_pivot == null)
            {
                _pivot = transform;
            }
            return _pivot;
        }
    }
}
