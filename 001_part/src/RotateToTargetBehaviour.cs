/*
 * Keeps this object's Z rotation pointed at a target supplied by targetAim. It asks for the target
 * again once _timeToRefreshTarget seconds have passed, or whenever the current target is gone.
 */
using UnityEngine;

public class RotateToTargetBehaviour : MonoBehaviour
{
    [SerializeField] private bool _active = true;

    [SerializeField] private float _timeToRefreshTarget = 1f;
    public GameTargetAimRegister targetAim;
    private Transform targetingTransform;
    public float angleOffset;


    private float _currentTimeToRefreshTarget = 0;

    private void Start()
    {
        FindTarget();
    }

    [InspectorButton]
    void FindTarget()
    {
        if (targetAim)
        {
            targetingTransform = targetAim.AimTarget();
        }
    }

    void FixedUpdate()
    {
        // On a refresh step the rotation is skipped, and the timer ends up at one fixed step
        // rather than zero.
        if (!targetingTransform || _currentTimeToRefreshTarget > _timeToRefreshTarget)
        {
            FindTarget();
            _currentTimeToRefreshTarget = 0;
        }
        else if (_active)
        {
            var target = targetingTransform.position - gameObject.transform.position;
            // The angle is measured from Vector2.left, so a target straight to the left gives 0
            // before angleOffset is added.
            var angle = Vector2.SignedAngle(
                Vector2.left,
                target
            );

            transform.SetRotationZ(angle + angleOffset);
        }

        _currentTimeToRefreshTarget += Time.fixedDeltaTime;
    }

    public void ResetAngle()
    {
        transform.SetRotationZ(0);
        return;
    }

    public void SetRotationActive(bool value)
    {
        _active = value;
    }
}
