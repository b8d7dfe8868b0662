using UnityEngine;

/// <summary>
/// A pickup that magnets pull; MagnetForce scales how fast it is pulled.
/// </summary>
public interface IMagnet
{
    float MagnetForce { get; }
    GameObject gameObject { get; }
}
