/*
 * A global event asset that, when triggered, shows the HP of the enemy passed to Setup on the
 * first HUDEnemyHp found. With no HUD, or no active enemy, it returns before the base trigger
 * logic runs.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ShowHUDEnemyHpAction", menuName = "GlobalEvent/HUD/ShowHUDEnemyHpAction")]
public class ShowHUDEnemyHpAction : GlobalEvent
{
    private EnemyBase _enemyBase;

    public void Setup(EnemyBase enemyBase)
    {
        _enemyBase = enemyBase;
    }

    protected override void OnTriggerLogic(object caller)
    {
        HUDEnemyHp hud = FindObjectOfType<HUDEnemyHp>();
        if (hud == null || _enemyBase == null || !_enemyBase.isActiveAndEnabled)
        {
            return;
        }

        hud.SetupAndShow(_enemyBase);

        base.OnTriggerLogic(caller);
    }
}
