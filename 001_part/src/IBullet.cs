using UnityEngine;

/// <summary>
/// A shot that patterns, spawners and buddies can fire. Angles are in degrees, 0 meaning right;
/// float.MinValue as speed means the bullet's own minimum speed.
/// </summary>
public interface IBullet
{
    GameObject gameObject { get; }
    bool DestroyOnDamage { get; set; }

    void Shot(float angle, float speed = float.MinValue);
    void Shot(Vector2 direction, float speed = float.MinValue);
    void AimShot(Vector2 targetPosition, float speed = float.MinValue);
    void ModifySpeed(float speedModifier);
    void SetOwner(GameObject owner);
    void ForceDestroy();
}
