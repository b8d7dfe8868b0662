/*
 * Keeps the transform attached to another Transform each frame, either snapping to it plus an
 * offset or easing toward it with SmoothDamp. PinTo and UnPin switch the state, and a destroyed
 * anchor unpins on the next Update.
 */
using UnityEngine;

/// <summary>
/// Base behaviour to Pin certain things on certain things.
/// </summary>
public class PinBehaviour : MonoBehaviour
{
    [SerializeField]
    private float _pinPositionLerpTime = 5f;
    private Vector3 _lerpPositionVelocity = Vector3.zero;
    [SerializeField] private Transform _pinToTranform;
    [SerializeField] private Vector2 _anchorOffset;
    private bool _isPinned;

    private void Start()
    {
        _isPinned = (_pinToTranform != null);
    }

    private void Update()
    {
        if (_isPinned)
        {
            if (_pinToTranform == null)
            {
                _isPinned = false;
                return;
            }

            if (_pinPositionLerpTime > 0f)
            {
                float distanceToAnchor = Vector2.Distance(_pinToTranform.transform.position, transform.position);
                // Only the offset's length is used here. The target is the point on the line to
                // the anchor that lies that far short of it. For example, an anchor 10 units away
                // and an offset of (3, 4) give a point 5 units from the anchor, whatever the
                // offset's direction.
                Vector3 targetPosition = ((_pinToTranform.transform.position - transform.position).normalized * (distanceToAnchor - _anchorOffset.magnitude)) + transform.position;
                transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref _lerpPositionVelocity, _pinPositionLerpTime);
            }
            else
            {
                transform.position = _pinToTranform.transform.position + _anchorOffset.ToVector3();
            }
        }
    }

    /// <summary>
    /// Pin the behaviour transform to target transform
    /// </summary>
    public void PinTo(Transform tranform)
    {
        _pinToTranform = tranform;
        _isPinned = true;
    }

    /// <summary>
    /// UnPin behaviour transform
    /// </summary>
    public void UnPin()
    {
        _pinToTranform = null;
        // The SmoothDamp velocity carries over between frames, so it is reset here and a later pin
        // starts from rest.
        _lerpPositionVelocity = Vector3.zero;
        _isPinned = false;
    }

    public void SetAnchorOffset(Vector3 anchorOffset)
    {
        _anchorOffset = anchorOffset;
    }
}
