/*
 * Acts as an on-screen stick. The object's position in Awake becomes the center, and Start builds
 * a box of plus or minus _range around it and a reach equal to _range's length. Each drag clamps
 * the pointer to that reach and sends its offset from the center through OnMove. It also shifts
 * this object by half its height toward edges the pointer passes; OnUp returns it to the center.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using IxvoTec;
[RequireComponent(typeof(RectTransform))]
public class TouchMoveOnRange : MonoBehaviour {

    [SerializeField]
    private Vector2 _range;
    private Vector2 _rangeMax;
    private Vector2 _rangeMin;

    [SerializeField]
    private HeroController _hero;
    private Vector2 _startPos;
    private Vector2 _offSet;

    private float maxDistance;

    #region EVENTS
    public EventSlot<Vector2> OnMove = new EventSlot<Vector2>();

    #endregion


    void Awake() {
        _startPos = transform.position;
    }

    private void Start() {
        _rangeMax = _startPos + _range;
        _rangeMin = _startPos - _range;
        // Example: _range (3,4) gives a reach of 5.
        maxDistance = _range.magnitude;
    }

    public void Configure() {
        OnMove.Register(speed => {
            _hero.TryMove.Trigger(speed);
        });
    }

    public void OnDrag(BaseEventData e) {
        if (_hero == null) {
            return;
        }

        var pointerEventData = (PointerEventData)e;
        var halfSize = GetComponent<RectTransform>().rect.height / 2;
		Vector3 pos = Camera.main.ScreenToWorldPoint(pointerEventData.position);
        pos.z = 0;
        // The finger counts at most the range's length away from the start point.
        pos = (Vector3)_startPos + Vector3.ClampMagnitude(pos - (Vector3)_startPos, maxDistance);
        //busca distancia do ponto clicado pra plane da parede do range
        (float right, float left, float top, float bottom) distances = DistancesFromXBoundry(pos);
        // The knob starts at the center and moves only on axes whose edge test passes; a later
        // test on the same axis overrides an earlier one, so left wins over right and bottom over
        // top.
        Vector2 finalPos = _startPos;
        float halfx = halfSize * Mathf.Sign(transform.position.x);
        float halfy = halfSize * Mathf.Sign(transform.position.y);
        if (distances.right + halfx >= _range.x) {
            finalPos = finalPos.WithX(transform.position.x + halfSize);
        }
        if (distances.left + halfx >= _range.x) {
            finalPos = finalPos.WithX(transform.position.x - halfSize);
        }
        if (distances.top + halfy >= _range.y) {
            finalPos = finalPos.WithY(transform.position.y + halfSize);
        }
        if (distances.bottom + halfy >= _range.y) {
            finalPos = finalPos.WithY(transform.position.y - halfSize);
        }
        transform.position = finalPos;
        // Example: center (0,0), reach 5 and pointer at (10,0) send (5,0).
        OnMove.Trigger(pos - (Vector3)_startPos);
    }

    (float right, float left, float top, float bottom) DistancesFromXBoundry(Vector3 pos) {
        float right = DistanceBetweenPointAndPlane(pos, _rangeMax.WithZ(0), Vector3.right);
        float left = DistanceBetweenPointAndPlane(pos, _rangeMin.WithZ(0), Vector3.left);
        float top = DistanceBetweenPointAndPlane(pos, _rangeMax.WithZ(0), Vector3.up);
        float bottom = DistanceBetweenPointAndPlane(pos, _rangeMin.WithZ(0), Vector3.down);
        return (right, left, top, bottom);
    }

    public void OnUp(BaseEventData e) {
        transform.position = _startPos;
    }
    
    /// <summary>
    /// Signed distance along the normal: positive beyond the plane, negative on the center side;
    /// with _rangeMax.x 3 and a point at x 4 the right distance is 1.
    /// </summary>
    float DistanceBetweenPointAndPlane(Vector3 point, Vector3 planeOrigin, Vector3 planeNormalVector) {
        var vec = point - planeOrigin;
        var scalar = Vector3.Dot(vec, planeNormalVector);
        return scalar;
    }


}
