using IxvoTec;
using UnityEngine;

/// <summary>
/// A pattern of bullets an EnemyShotSpawner can start and stop; it tells when it starts and ends.
/// </summary>
public interface IBulletPattern
{
    GameObject gameObject { get; }
    IEventRegister<IBulletPattern> OnStart { get; }
    IEventRegister<IBulletPattern> OnEnd { get; }
    bool CanShoot { get; }
    bool IsValidAsBallSource { get; }
    bool ShootBall { get; }

    void StartLogic();
    void StopLogic();
}
