using UnityEngine;

/// <summary>
/// Moves a character: by direction, toward a point, or by forces, at a speed that can be changed
/// and reset.
/// </summary>
public interface IMotor
{
    IxvoTec.IEventRegister<IMotor> OnMove { get; }

    bool Move(Vector2 direction);
    bool MoveTo(Vector2 position);
    bool MoveToExactPoint(Vector2 position);
    void Stop();
    void UnFreeze();
    void DoForce(Vector2 force);
    void Reflect(Vector2 normal);
    Vector2 GetVelocity();
    void SetSpeed(Vector2 speed);
    Vector2 GetSpeed();
    void ResetSpeed();
    void SetMoveToSmooth(float smooth);
    float GetMoveToSmooth();
    void SetEnabled(bool enabled);
}
