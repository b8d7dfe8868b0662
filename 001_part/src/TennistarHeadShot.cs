/*
 * At Start, connects this object's WorldObject destroy and force-destroy events to the scene's
 * TennistarController.OnHeadShotDestroy. If either the controller or the WorldObject is missing,
 * nothing is registered.
 */
using UnityEngine;

public class TennistarHeadShot : MonoBehaviour
{
    private WorldObject _worldObject;

    private void Start()
    {
        _worldObject = GetComponent<WorldObject>();

        var controller = FindObjectOfType<TennistarController>();
        if (controller != null && _worldObject != null)
        {
            _worldObject.OnDestroy.Register(controller.OnHeadShotDestroy);
            _worldObject.OnForceDestroy.Register(controller.OnHeadShotDestroy);
        }
    }
}
