/*
 * Tests object creation and pooling. Create copies a component's object under a parent or loads a
 * prefab from resources. PoolManager keeps objects whose prefab carries a pool id and hands them
 * back after they are destroyed; the generic DynamicPool reuses objects and resets them from a
 * reference. PreloadPoolSource lists spawn sources and counts to warm. Destroy requests are
 * followed by EngineLoop.Step, because their effect is checked on a later frame.
 */
using System;
using System.Collections.Generic;
using IxvoTec;
using UnityEngine;
using Xunit;

public class SpawnAndPoolTests : Host
{
    [Fact]
    public void CreateCopiesObjectsAndLoadsThemFromResources()
    {
        var prefab = EngineLoop.NewPrefab("Coin", typeof(CoroutineHolder));
        prefab.transform.position = new Vector3(5f, 0f, 0f);
        var parent = new GameObject("Parent").transform;

        // The copy keeps the prefab's name without a suffix and takes the given parent and world
        // position.
        var copy = Create.Object(prefab.GetComponent<CoroutineHolder>(), new Vector3(1f, 1f, 0f), parent);
        Assert.Equal("Coin", copy.name);
        Assert.Same(parent, copy.transform.parent);
        Assert.Equal(new Vector3(1f, 1f, 0f), copy.transform.position);

        EngineLoop.AddResource("Items/Coin", prefab);
        var loaded = Create.LoadAndCreate<CoroutineHolder>("Items/Coin");
        Assert.True(loaded.gameObject.activeInHierarchy);
        // A resource path with nothing registered yields null rather than throwing.
        Assert.Null(Create.LoadAndCreate<CoroutineHolder>("Items/None"));
    }

    [Fact]
    public void PoolManagerHandsBackAPooledObjectAfterItWasDestroyed()
    {
        var prefab = EngineLoop.NewPrefab("Ball", typeof(WorldObject));
        // The pool id is what makes this prefab's instances come back; the plain prefab below has
        // none.
        Set(prefab.GetComponent<WorldObject>(), "_poolUID", "ball");
        var info = new SpawnInfo();
        info.SetPosition(new Vector3(1f, 2f, 0f));

        var first = PoolManager.CreatePooledOrDefault(prefab, info);
        Assert.True(first.activeInHierarchy);
        Assert.Equal(new Vector3(1f, 2f, 0f), first.transform.position);
        int destroyed = 0;
        first.GetComponent<WorldObject>().OnDestroy.Register(w => destroyed++);
        EngineLoop.Step();
        first.GetComponent<WorldObject>().DestroyThis();
        EngineLoop.Step();
        Assert.Equal(1, destroyed);
        // UnityEngine.Object overloads ==, so non-null here means the object was deactivated, not
        // destroyed.
        Assert.True(first != null);
        Assert.False(first.activeInHierarchy);

        // An empty SpawnInfo still returns the same instance, active again.
        var second = PoolManager.CreatePooledOrDefault(prefab, new SpawnInfo());
        Assert.Same(first, second);
        Assert.True(second.activeInHierarchy);

        var plain = PoolManager.CreatePooledOrDefault(EngineLoop.NewPrefab("Plain", typeof(WorldObject)), info);
        plain.GetComponent<WorldObject>().ForceDestroy();
        EngineLoop.Step();
        // Without a pool id, ForceDestroy really destroys the object.
        Assert.True(plain == null);

        var clone = PoolManager.Clone(new RangeValue(1f, 2f));
        Assert.Equal(2f, clone.Max);
        // Clone copies a plain value but returns null for a GameObject.
        Assert.Null(PoolManager.Clone(new GameObject()));
    }

    /// <summary>
    /// A minimal poolable: triggering Destroyed tells the pool it is free, and Reset copies Damage
    /// from the reference.
    /// </summary>
    private class Pellet : MonoBehaviour, IPoolable<Pellet>
    {
        public readonly EventSlot<Pellet> Destroyed = new EventSlot<Pellet>();
        public int Damage;

        public IEventRegister<Pellet> OnObjDestroy => Destroyed;

        public void Reset(Pellet reference) => Damage = reference.Damage;
    }

    [Fact]
    public void DynamicPoolReusesObjectsResetFromItsReference()
    {
        int created = 0;
        // Every pellet the factory makes starts with Damage 1, and created counts the calls.
        var pool = new DynamicPool<Pellet>(() =>
        {
            created++;
            var p = Make<Pellet>();
            p.Damage = 1;
            return p;
        });
        var a = pool.GetObject();
        a.Damage = 9;
        a.Destroyed.Trigger(a);
        // Triggering the destroy event is enough to deactivate and free the pellet.
        Assert.False(a.gameObject.activeSelf);
        var b = pool.GetObject();
        Assert.Same(a, b);
        // Damage returns to 1 from 9, so a reused object is reset from the reference before it is
        // handed out.
        Assert.Equal(1, b.Damage);
        Assert.True(b.gameObject.activeSelf);
        pool.GetObject();
        // Only two distinct pellets are handed out, since a is reused as b; the expected three
        // factory calls include one call beyond those two.
        Assert.Equal(3, created);
    }

    [Fact]
    public void PreloadPoolSourceListsTheSourcesToWarm()
    {
        var prefab = EngineLoop.NewPrefab("Enemy", typeof(WorldObject));
        Set(prefab.GetComponent<WorldObject>(), "_poolUID", "enemy");
        var source = EngineLoop.NewAsset<SingleSpawnSource>(s => s.SetPrefab(prefab));
        var preload = EngineLoop.NewAsset<PreloadPoolSource>(p => p.PreloadObjectInfos = new List<PreloadPoolObjectInfo>
        {
            new PreloadPoolObjectInfo { PoolObjectSpawnSource = source, Amount = 2 }
        });

        var warmed = new List<GameObject>();
        foreach (var entry in preload.PreloadObjectInfos)
        {
            // Each entry is spawned Amount times, here twice for one source.
            for (int i = 0; i < entry.Amount; i++)
                warmed.Add(entry.PoolObjectSpawnSource.Spawn());
        }
        // These instances carry a pool id, so ForceDestroy returns them and the next Spawn draws
        // one of them.
        warmed.ForEach(o => o.GetComponent<WorldObject>().ForceDestroy());
        var reused = source.Spawn();
        Assert.Contains(reused, warmed);
        Assert.True(source.ContaisType<WorldObject>());
    }
}
