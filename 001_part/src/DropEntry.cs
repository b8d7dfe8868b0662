/*
 * A spawnable drop entry. It carries the chance and count settings read by DropDefinition and,
 * once spawned, launches a Rigidbody2D.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class DropEntry : GameObjectSpawner
{
    public float DropChance = 100;
    public RangeValue MaxCount = new RangeValue(1, 1);
    public RangeValue DropAngle = new RangeValue(0, 360);
    public RangeValue DropForce;
    public bool UniqueDrop = true;
    public Vector3 DefaultSpeed = Vector3.right;

    /// <summary>
    /// Does nothing for objects without a Rigidbody2D. Dynamic bodies receive a force along a
    /// random angle from DropAngle, scaled by a random DropForce. Kinematic bodies ignore forces,
    /// so their velocity is set directly instead.
    /// </summary>
    protected override void Setup(MonoBehaviour obj, GameObject fromObj)
    {
        var rb2d = obj.GetComponent<Rigidbody2D>();
        if (!rb2d)
        {
            return;
        }

        if (!rb2d.isKinematic)
        {
            rb2d.AddForce(Vector2.right.Rotate(DropAngle.GetRandomValue()) * DropForce.GetRandomValue());
        }
        else
        {
            rb2d.velocity = Vector2.right.Rotate(DropAngle.GetRandomValue()) * DropForce.GetRandomValue();
        }

        // DefaultSpeed is added on top in both cases. For a dynamic body the force only takes
        // effect at the next physics step.
        rb2d.velocity += DefaultSpeed.ToVector2();
    }
}
