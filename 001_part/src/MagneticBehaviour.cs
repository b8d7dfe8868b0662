using UnityEngine;

public class MagneticBehaviour : MonoBehaviour
{
    protected CircleCollider2D _collider;
    [SerializeField] protected float _force = 10f;
    [SerializeField] protected int _maxResults = 30;
    protected Collider2D[] _results;
    [SerializeField] protected LayerMask _layers;

    protected void Awake()
    {
        // The buffer size is fixed here, so overlaps beyond the configured maximum are dropped
        // each physics step.
        _results = new Collider2D[_maxResults];
        _collider = GetComponent<CircleCollider2D>();
    }

    protected void FixedUpdate()
    {
        CheckCollision();
    }

    protected void CheckCollision()
    {
        Vector2 position = transform.position;
        int results = Physics2D.OverlapCircleNonAlloc(position + _collider.offset, _collider.radius,
            _results, _layers);

        for (int i = 0; i < results; i++)
        {
            var r = _results[i].gameObject.GetComponent<IMagnet>();

            if (r != null)
            {
                // A pulled pickup leaves its wave so the wave no longer drives its position while
                // the magnet moves it.
                var wave = r.gameObject.GetComponent<WaveObject>();
                if (wave != null)
                {
                    wave.RemoveFromWave();
                }

                var pos = r.gameObject.transform.position;
                var dist = Vector2.Distance(pos, position);
                // A pickup already on the centre has arrived; the step below would divide by 0.
                if (dist <= 0f) continue;
                // Moves the pickup a fraction of the way toward this object, scaled by force times
                // the pickup's own magnet force over distance; with force 10, magnet force 0.33
                // and distance 5 it covers 0.66 of the gap. The factor is clamped to 1, so once force
                // times magnet force exceeds the distance the pickup lands on the centre.
                pos = Vector2.LerpUnclamped(pos, position, Mathf.Clamp01((_force * r.MagnetForce) / dist));
                r.gameObject.transform.position = pos;
            }
        }
    }
}
