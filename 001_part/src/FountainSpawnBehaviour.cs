using UnityEngine;

public class FountainSpawnBehaviour : MonoBehaviour {
    [SerializeField]
    private Motor2D _motor;
    public float angleVariation = 45;
    public float launchForce;
    public float gravityPull;

    void Start() {
        if (!_motor) {
            _motor = gameObject.GetComponent<Motor2D>();
        }
        // The horizontal part is the cosine of a random angle times Rad2Deg; vertical launch is
        // always launchForce.
        _motor?.SetVelocity(new Vector2(Mathf.Cos(Random.Range(-angleVariation, angleVariation) * Mathf.Rad2Deg),1) * launchForce);
    }

    void Update() {
        Vector2 velocity = _motor.GetRealVelocity();
        // Gravity is applied by hand each frame by lowering the y velocity.
        _motor?.SetVelocity(velocity.WithY(velocity.y - (gravityPull * Time.deltaTime)));
    }
}
