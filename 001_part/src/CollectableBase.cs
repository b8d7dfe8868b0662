using UnityEngine;

/// <summary>
/// A pickup in the level. It starts moving at _startSpeed and is destroyed when collected; it can
/// be collected only once.
/// </summary>
public class CollectableBase : WorldObject, ICollectable
{
    [SerializeField] protected CollectableType _type;

    public Vector2 _startSpeed;

    private Rigidbody2D _body;
    private bool _collected;

    public CollectableType CType => _type;

    protected virtual void Awake()
    {
        _body = GetComponent<Rigidbody2D>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // A copy made from a collected capsule must be collectable again.
        _collected = false;
    }

    protected override void Start()
    {
        base.Start();

        if (_body != null)
            _body.velocity = _startSpeed;
    }

    public bool TryCollect(ICollector collector)
    {
        if (_collected) return false;

        _collected = true;
        DestroyThis();
        return true;
    }
}
