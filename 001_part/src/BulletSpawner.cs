/*
 * Spawns IBullet objects and sets each one's owner to the spawning GameObject, or to _staticOwner
 * when _useCallerAsOwner is off. CleanUp copies only that flag from the reference before the base
 * reset.
 */
using UnityEngine;
using System;
using IxvoTec;

[Serializable]
public class BulletSpawner : SpawnerObject<IBullet>
{
    [SerializeField]
    protected bool _useCallerAsOwner = true;

    [SerializeField]
    protected GameObject _staticOwner;

    public override void CleanUp(SpawnerObject<IBullet> reference)
    {
        BulletSpawner providerReference = reference as BulletSpawner;
        _useCallerAsOwner = providerReference._useCallerAsOwner;
        base.CleanUp(reference);
    }

    protected override void Setup(IBullet obj, GameObject fromObj)
    {
        if (_useCallerAsOwner)
        {
            obj.SetOwner(fromObj);
        }
        else
        {
            obj.SetOwner(_staticOwner);
        }
    }
}
