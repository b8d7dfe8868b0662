/*
 * Keeps a scene object's transform registered as a target in a shared GameTarget while the object
 * is enabled.
 */
using UnityEngine;

public class GameTargetRegister : MonoBehaviour
{
    [SerializeField] private GameTarget _gameTargetLogic = default;
    [SerializeField] private bool _registerOnStart = default;

    private void OnEnable()
    {
        if (_registerOnStart)
            RegisterTarget();        
    }

    public void RegisterTarget()
    {
        _gameTargetLogic.RegisterTarget(transform);
    }

    public void RemoveTarget()
    {
        _gameTargetLogic.EraseRegisteredTarget(transform);
    }

    /// <summary>
    /// Erases unconditionally, even when _registerOnStart is off and the object registered by hand.
    /// </summary>
    private void OnDisable()
    {
        _gameTargetLogic.EraseRegisteredTarget(transform);
    }
}
