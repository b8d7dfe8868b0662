using UnityEngine;

/// <summary>
/// Accion que permite destruir todas las balas de un nivel.
/// </summary>
[CreateAssetMenu(fileName = "DestroyBulletsAction", menuName = "GlobalEvent/Bullets/DestroyBulletsAction")]
public class DestroyBulletsAction : GlobalEvent
{
    [SerializeField] protected LayerMask _selectedLayers; 
    [SerializeField] protected SpawnSource _effectOnDestroy;
    
    protected override void OnTriggerLogic(object caller)
    {
        // Bullets on _selectedLayers are kept; every other active bullet is destroyed.
        BulletManager.DestroyBulletsWithLayer(_selectedLayers, _effectOnDestroy);

        // The base logic runs after the bullets are cleared.
        base.OnTriggerLogic(caller);
    }
}
