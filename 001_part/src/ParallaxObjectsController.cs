/*
 * Scrolls a row of sprite pieces horizontally at _speedX and recycles them as an endless strip.
 * Each LateUpdate first checks whether the leading piece in the direction of travel has left the
 * level limits, moves it to the far end of the row if so, then shifts every piece. A queue holds
 * the pieces in wrap order, with the current leading piece dequeued into its own field.
 * Separately, the object's own transform can step up and down on a timer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ParallaxObjectsController : MonoBehaviour
{
    [SerializeField] protected float _oscilateDelay = 0.3f;
    [SerializeField] protected float YVariation = 0.01f;

    [SerializeField]
    private float _speedX;
    private Vector3 _velocity;
    private bool _moveToRight;

    [Header("Oscillate Data")]
    [SerializeField] protected bool _canOscillate;
    private bool _oscilateToUp;
    private float _cTime;

    [SerializeField]
    private List<SpriteRenderer> _pieces;
    private Queue<SpriteRenderer> _piecesPositionQueue = new Queue<SpriteRenderer>();
    private SpriteRenderer _rightPieceRender;
    private SpriteRenderer _leftPieceRender;

    private void Awake()
    {
        // The first step always raises the object: with YVariation -0.01 this starts false, and
        // subtracting a negative value adds 0.01 to y.
        _oscilateToUp = YVariation > 0;
        // SetXSpeed already rebuilds the queue, so the next call rebuilds it a second time; the
        // Clear in SetupToSpeed keeps pieces from being queued twice.
        SetXSpeed(_speedX);

        SetupToSpeed();
    }

    private void GeneratePiecesQueue()
    {
        // Pieces A<B<C by x, moving right, are queued C,B,A; C is dequeued as the right (leading)
        // piece, and A stays in the queue as the left one. At least one piece is needed, and two
        // when moving right, since Last runs after Dequeue.
        var orderPieces = _pieces.OrderBy(x => x.transform.position.x).ToList();
        if(_moveToRight)
        {
            for(int i = orderPieces.Count - 1; i >= 0; i--)
            {
                _piecesPositionQueue.Enqueue(orderPieces[i]);
            }

            _rightPieceRender = _piecesPositionQueue.Dequeue();
            _leftPieceRender = _piecesPositionQueue.Last();
        }
        else
        {
            for (int i = 0; i < orderPieces.Count; i++)
            {
                _piecesPositionQueue.Enqueue(orderPieces[i]);
            }

            _rightPieceRender = _piecesPositionQueue.Last();
            _leftPieceRender = _piecesPositionQueue.Dequeue();
        }
    }

    #region Update Methods
    public void LateUpdate()
    {
        // Wrapping runs before Move, so a piece that crossed the limit during the last frame is
        // repositioned before this frame's shift.
        var state = CheckPieceIsOutLimits();
        if (state)
        {
            UpdateLeftAndRightPiece();
        }

        Move();
        Oscilate();
    }

    public void SetXSpeed(float speed)
    {
        _speedX = speed;
        SetupToSpeed();
    }

    private void SetupToSpeed()
    {
        // A speed of zero counts as moving left, so the left piece is the one checked against the
        // limits.
        _moveToRight = _speedX > 0;

        _piecesPositionQueue.Clear();
        GeneratePiecesQueue();
    }

    public void Move()
    {
        foreach (var t in _pieces)
        {
            var trans = t.transform;
            var pos = trans.position;

            pos.x += _speedX * Time.deltaTime;

            trans.position = pos;
        }
    }
    #endregion

    #region FarestBG
    private bool CheckPieceIsOutLimits()
    {
        return !AutoCorrectLevelLimits.InsideLimits(_moveToRight ? _rightPieceRender : _leftPieceRender, false);
    }

    private void UpdateLeftAndRightPiece()
    {
        Vector2 position = Vector2.zero;
        float distance;

        if (_moveToRight)
        {
            position = _rightPieceRender.transform.position;
            // distance is the pivot's offset from the right edge (zero or negative), so adding it
            // to the left piece's min x puts this piece's right edge on the row's left edge; e.g.
            // left min -10 and offset -1 give pivot -11.
            distance = position.x - _rightPieceRender.bounds.max.x;
            position.x = _leftPieceRender.bounds.min.x + distance;
            _rightPieceRender.transform.position = position;
            // The wrapped piece goes to the back of the queue and becomes the new left; the next
            // dequeued piece, formerly second from the right, leads next.
            _piecesPositionQueue.Enqueue(_rightPieceRender);
            _leftPieceRender = _rightPieceRender;
            _rightPieceRender = _piecesPositionQueue.Dequeue();
        }
        else
        {
            position = _leftPieceRender.transform.position;
            distance = position.x - _leftPieceRender.bounds.min.x;
            // Mirror case: the wrapped piece's left edge lands on the right piece's max x.
            position.x = _rightPieceRender.bounds.max.x + distance;
            _leftPieceRender.transform.position = position;
            _piecesPositionQueue.Enqueue(_leftPieceRender);
            _rightPieceRender = _leftPieceRender;
            _leftPieceRender = _piecesPositionQueue.Dequeue();
        }
    }
    #endregion

    public void Oscilate()
    {
        if (!_canOscillate) { return; }

        _cTime += Time.deltaTime;
        if (_cTime < _oscilateDelay) { return; }

        // Reset to zero rather than reduced by the delay, so leftover time is dropped and at most
        // one step happens per frame.
        _cTime = 0;
        OscilateLogic();
    }

    private void OscilateLogic()
    {
        // Moves this object's transform, not the pieces, toggling between two heights YVariation
        // apart every _oscilateDelay seconds.
        var pos = transform.position;

        if (_oscilateToUp)
        {
            pos.y += YVariation;
        }
        else
        {
            pos.y -= YVariation;
        }
        transform.position = pos;

        _oscilateToUp = !_oscilateToUp;
    }
}
