/*
 * Marks an object as attractable and gives the strength MagneticBehaviour multiplies into its
 * pull.
 */
using UnityEngine;

public class MagnetBehaviour : MonoBehaviour, IMagnet
{
    [SerializeField] protected float _magnetForce = 0.33f;
    public float MagnetForce => _magnetForce;
    GameObject IMagnet.gameObject => gameObject;
}
