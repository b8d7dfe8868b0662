using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trigger done by hand: every physics step the subclass's overlap query fills _results, and
/// OnTrigger is raised once for each collider that entered since the last step.
/// </summary>
public abstract class CustomTrigger : MonoBehaviour
{
    [SerializeField] protected LayerMask _layer;
    [SerializeField] protected int _maxResults = 10;

    protected Collider2D[] _results;
    private HashSet<Collider2D> _inside = new HashSet<Collider2D>();

    /// <summary>
    /// Created here rather than in Awake, so subclasses can register before base.Awake.
    /// </summary>
    public Collider2DGameEvent OnTrigger = new Collider2DGameEvent();

    protected virtual void Awake()
    {
        _results = new Collider2D[_maxResults];
    }

    protected virtual void FixedUpdate()
    {
        int count = OverlapArea();
        var inside = new HashSet<Collider2D>();
        for (int i = 0; i < count; i++)
        {
            inside.Add(_results[i]);
        }

        // A collider still inside was reported when it entered; repeating it every step would,
        // for instance, restart a push on every step and hold the pushed body in place.
        foreach (var other in inside)
        {
            if (_inside.Contains(other)) continue;
            OnTrigger.Setup(other);
            OnTrigger.Trigger();
        }

        _inside = inside;
    }

    protected virtual void OnDisable()
    {
        _inside.Clear();
    }

    /// <summary>
    /// Fills _results and returns how many colliders it found.
    /// </summary>
    protected abstract int OverlapArea();
}
