/*
 * Launches an object with an upward speed of launchForce plus a random horizontal part. Each frame
 * it lowers the stored vertical speed by gravityPull per second and hands the velocity back to the
 * motor.
 */
using UnityEngine;

public class FountainSpawnBehaviour : MonoBehaviour {
    [SerializeField]
    private Motor2D _motor;
    public float angleVariation = 45;
    public float launchForce;
    public float gravityPull;
    // Kept here, as the motor clears the body's velocity every frame.
    private Vector2 _velocity;

    void Start() {
        if (!_motor) {
            _motor = gameObject.GetComponent<Motor2D>();
        }
        _velocity = new Vector2(Mathf.Cos(Random.Range(-angleVariation, angleVariation) * Mathf.Rad2Deg),1) * launchForce;
        _motor?.SetVelocity(_velocity);
    }

    void Update() {
        _velocity = _velocity.WithY(_velocity.y - (gravityPull * Time.deltaTime));
        _motor?.SetVelocity(_velocity);
    }
}
