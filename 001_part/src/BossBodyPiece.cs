/*
 * Records a body piece's world position when it is enabled so it can be snapped back later, and,
 * when the piece is marked independent, detaches it from its parent at start so it moves on its
 * own.
 */
using UnityEngine;

public class BossBodyPiece : WorldObject
{
    [SerializeField]
    protected bool _independentPiece;
    protected Vector3 _initialPosition;
    public BossRoutine OnDmgRoutine;

    protected override void OnEnable()
    {
        _initialPosition = this.transform.position;
        base.OnEnable();
    }

    protected override void Start()
    {
        base.Start();
        
        if (_independentPiece && transform.parent != null)
        {
            transform.SetParent(null);
        }
    }

    public void ResetToInitialPosition()
    {
        transform.position = _initialPosition;
    }
}
