/*
 * A pellet whose velocity is never renormalized, so it keeps whatever speed it is shot or struck
 * with. Its sprite faces along its motion, turned a quarter turn. ChangeToReal enables the
 * collider and resets the tint to white. FixExplosionSpawnPosition moves a given explosion to the
 * pose of a child anchor.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class BulletMonkey : BulletPellet
{
    [SerializeField]
    private CircleCollider2D _collider;

    [SerializeField]
    private SpriteRenderer _renderer;

    [SerializeField]
    private GameObject _explosionSpawnPosition;

    private float currentLifeTime;
    public float lifetime = 3f;


    protected override void Awake()
    {
        base.Awake();
        ResetTimer();
    }

    public void Update()
    {
    }

    public void ChangeToReal()
    {
        _collider.enabled = true;
        _renderer.color = Color.white;
    }

    protected override void NormalizeSpeed()
    {
    }

    protected override void NormalizeRotation()
    {
        //Get Direction.
        var dir = _body.velocity;
        // Adds 90 degrees to the travel angle; for example, velocity (1, 0) gives 90 degrees.
        float angle = 90 + Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    public void ResetTimer()
    {
        currentLifeTime = 0;
    }

    public void FixExplosionSpawnPosition(GameObject explosion)
    {
        explosion.transform.position = _explosionSpawnPosition.transform.position;
        explosion.transform.rotation = _explosionSpawnPosition.transform.rotation;
    }
}
