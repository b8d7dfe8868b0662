/*
 * Turns _transformToFlip to face the direction in which the observed transform moved along x since
 * the last frame; the flip negates local scale x. No movement, or movement that is only vertical,
 * keeps the current facing.
 */
using UnityEngine;

public class FlipByPositionBehaviour : MonoBehaviour
{
    [SerializeField] private Transform _transformToFlip;
    [SerializeField] private Transform _transformToObserve;
    
    [SerializeField] private bool _initFacingRight;
    
    private bool _faceRight;
    private Vector3 _lastPosition;
    
    private void Awake()
    {
        _faceRight = _initFacingRight;
        _lastPosition = _transformToObserve.position;
    }

    private void OnEnable()
    {
        // The baseline is reset on enable so that movement made while the component was disabled
        // is not read as one frame's motion.
        _lastPosition = _transformToObserve.position;
    }

    private void Update()
    {
        if (!enabled) return;
        if (_lastPosition.x == _transformToObserve.position.x) return;
        
        float vx = _transformToObserve.position.x - _lastPosition.x;
        if (_faceRight && vx < 0)
        {
            Flip();
        }
        if(!_faceRight && vx > 0)
        {
            Flip();
        }

        // Only x is stored because only x is compared.
        _lastPosition.x = _transformToObserve.position.x;
    }

    private void Flip()
    {
        Vector3 scale = _transformToFlip.localScale;
        scale.x = scale.x * -1;
        _transformToFlip.localScale = scale;
        _faceRight = !_faceRight;
    }

    public void SetFaceRight(bool faceRight)
    {
        if (faceRight == _faceRight) return;
        Flip();
    }
}
