/*
 * Mirrors _flipObj horizontally by negating its local scale x so that it faces a target transform
 * or a point. _lookAtRight records the current facing and must stay in step with the sign of the
 * scale. A target counts as being on the right only when it lies beyond the object's x plus
 * _offset.
 */
using UnityEngine;

public class FlipBehaviour : MonoBehaviour
{
    [SerializeField] private float _offset = 0.2f;
    
    [SerializeField] private Transform _lookTarget;
    [SerializeField] private Transform _flipObj;
		
    [SerializeField] private bool _lookAtRight;
    public bool LookAtRight => _lookAtRight;

    private void Start()
    {
        if (_lookTarget != null)
        {
            // Start sets only the flag and not the scale. Example: object x 1, offset 0.2, target
            // x 1.1 gives 1.2 < 1.1, which is false, so the object is treated as facing left.
            _lookAtRight =  _flipObj.position.x + _offset < _lookTarget.position.x;
        }
    }

    public void SetTarget(Transform target)
    {
        _lookTarget = target;
        // Calling Update here flips toward the new target at once, without waiting for the next
        // frame.
        Update();
        _lookAtRight =  _flipObj.position.x + _offset < _lookTarget.position.x;
    }
		
    private void Update()
    {
        if (_lookTarget == null) return;

        if (_lookAtRight && _flipObj.position.x + _offset >= _lookTarget.position.x)
        {
            Flip();
        }
        else if(!_lookAtRight && _flipObj.position.x + _offset < _lookTarget.position.x)
        {
            Flip();
        }
    }

    public void FlipToPosition(Vector2 position)
    {
        if (_lookAtRight && _flipObj.position.x + _offset >= position.x)
        {
            Flip();
        }
        else if(!_lookAtRight && _flipObj.position.x + _offset < position.x)
        {
            Flip();
        }
    }

    public void FlipToRight()
    {
        if (_lookAtRight) return;
        
        Flip();
    }

    public void FlipToLeft()
    {
        if (!_lookAtRight) return;
        
        Flip();
    }

    private void Flip()
    {
        Vector3 scale = _flipObj.localScale;
        scale.x = scale.x * -1;
        _flipObj.localScale = scale;
        _lookAtRight = !_lookAtRight;
    }

    /// <summary>
    /// Only the flag changes, not the scale, so the caller must keep the two consistent.
    /// </summary>
    public void SetLookAtRight(bool lookAtRight)
    {
        _lookAtRight = lookAtRight;
    }
}
