/*
 * When the WorldObject's destroy event fires through OnDestroyCreate, creates a drop at this
 * object from the assigned DropDefinition, if one is set.
 */
using UnityEngine;

[RequireComponent(typeof(WorldObject))]
public class DropBehaviour : OnDestroyCreate
{
    [SerializeField]
    private DropDefinition _definition;

    protected override void OnDestroyEvent(WorldObject obj)
    {
        // Unity's object truth test skips an unassigned definition.
        if (_definition)
        {
            _definition.CreateDrop(gameObject);
        }
    }
}
