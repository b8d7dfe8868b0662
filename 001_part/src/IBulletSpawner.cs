/// <summary>
/// Something that fires bullet patterns on request, e.g. an enemy's EnemyShotSpawner.
/// </summary>
public interface IBulletSpawner
{
    bool Running { get; set; }

    bool CanShoot();
    bool ShootBall();
    void StartLogic();
    void StartLogic(string spawnName);
    void StopLogic();
}
