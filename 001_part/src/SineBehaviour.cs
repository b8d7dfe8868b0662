/*
 * Moves the object each physics step by a velocity made of a constant part plus a sine part per
 * axis, with the y sine negated; SetEnableSin turns the motion on or off.
 */
using UnityEngine;

public class SineBehaviour : MonoBehaviour
{
    [SerializeField] protected Vector2 _magnitude = Vector2.one;
    [SerializeField] private bool _enable = true;

    [SerializeField] protected Vector2 _linearSpeed;
    [SerializeField] protected Vector2 _angleSpeed;

    protected float _xTime;
    protected float _yTime;

    #region unity methods
    protected virtual void Awake()
    {
        // Phases start at π/2, so with _angleSpeed 1 the sine part starts near its peak, e.g. an x
        // velocity of about _magnitude.x.
        _xTime = _yTime = Mathf.PI / 2f;

        // A zero magnitude becomes 1, so to remove the sine on an axis set its _angleSpeed to 0
        // instead.
        if (_magnitude.x == 0)
        {
            _magnitude.x = 1;
        }
        if (_magnitude.y == 0)
        {
            _magnitude.y = 1;
        }
    }

    void FixedUpdate()
    {
        if (!_enable) { return; }

        // Inside FixedUpdate, Unity returns the fixed step here.
        var delta = Time.deltaTime;
        _xTime += delta;
        _yTime += delta;

        var sinVector = new Vector3(Mathf.Sin(_xTime * _angleSpeed.x) * _magnitude.x,
                                    -Mathf.Sin(_yTime * _angleSpeed.y) * _magnitude.y, 0);

        var linearSpeed = new Vector3(_linearSpeed.x, _linearSpeed.y, 0);

        transform.position += (sinVector + linearSpeed) * Time.deltaTime;
    }
    #endregion

    #region public methods
    public void SetEnableSin(bool value)
    {
        _enable = value;
    }
    #endregion
}
