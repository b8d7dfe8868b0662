/*
 * Flips _transformToFlip to face the sign of the Rigidbody2D's x velocity by negating local scale
 * x; a velocity of exactly zero keeps the current facing.
 */
using UnityEngine;

public class FlipByVelocityBehaviour : MonoBehaviour
{
    [SerializeField] private Transform _transformToFlip;
    [SerializeField] private Rigidbody2D _rigidbody2D;
    
    [SerializeField] private bool _initFacingRight;
    
    private bool _faceRight;
    public bool FaceRight => _faceRight;

    private void Start()
    {
        _faceRight = _initFacingRight;
    }

    private void Update()
    {
        if (!enabled) return;
        
        if (_faceRight && _rigidbody2D.velocity.x < 0f)
        {
            Flip();
            return;
        }
        
        if(!_faceRight && _rigidbody2D.velocity.x > 0f)
        {
            Flip();
        }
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
        // Only the flag changes, not the scale; if the flag then disagrees with the velocity, the
        // next Update flips the scale to match the velocity.
        _faceRight = faceRight;
    }
}
