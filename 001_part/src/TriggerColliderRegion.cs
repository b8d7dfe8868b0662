using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trigger region that can also be asked, at any time, which colliders are inside it.
/// </summary>
public abstract class TriggerColliderRegion : CustomTrigger
{
    public Collider2D ObjCollider => GetComponent<Collider2D>();

    public List<Collider2D> GetObjectsInColliderRegion()
    {
        int count = OverlapArea();
        var objects = new List<Collider2D>(count);
        for (int i = 0; i < count; i++)
        {
            objects.Add(_results[i]);
        }

        return objects;
    }
}
