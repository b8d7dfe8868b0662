using System.Collections.Generic;
using UnityEngine;
using static Loader;

/// <summary>
/// Bullets, spawners, aim targets and enemies laid out as the enemy prefabs hold them.
/// </summary>
public static class BulletsLayout
{
    /// <summary>A bullet prefab: a body without gravity, a small circle collider and the bullet class.</summary>
    public static T Bullet<T>(float speed = 2f, float maxSpeed = 20f, string name = null) where T : BulletBasic
    {
        var prefab = EngineLoop.NewPrefab(name ?? typeof(T).Name, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(T));
        prefab.GetComponent<Rigidbody2D>().gravityScale = 0f;
        prefab.GetComponent<CircleCollider2D>().radius = 0.1f;
        return Set(prefab.GetComponent<T>(), "_speed", new LimitedFloat(speed, maxSpeed, speed));
    }

    public static SingleSpawnSource Source(GameObject prefab) => EngineLoop.NewAsset<SingleSpawnSource>(s => s.SetPrefab(prefab));

    public static BulletSpawner Spawner(Component prefab) => new BulletSpawner { Source = Source(prefab.gameObject) };

    public static GameObjectSpawner ObjectSpawner(GameObject prefab) => new GameObjectSpawner { Source = Source(prefab) };

    /// <summary>A bullet entry of a pattern: count bullets, one every fixed step.</summary>
    public static List<BulletSpawnInfo> Entry(Component prefab, int count)
        => new List<BulletSpawnInfo> { new BulletSpawnInfo { _bullet = Spawner(prefab), _count = count, _shotDelay = 0f } };

    /// <summary>A full hero in front of the main camera (made once).</summary>
    public static HeroController Hero(Vector3 at = default)
    {
        if (Camera.main == null)
            GameLayout.MainCamera();
        return GameLayout.HeroObject(position: at);
    }

    /// <summary>The hero, registered on its target asset as its prefab does on start; gives the asset.</summary>
    public static GameTarget Targeted(HeroController hero)
    {
        var register = hero.GetComponent<GameTargetRegister>();
        register.RegisterTarget();
        return (GameTarget)Get(register, "_gameTargetLogic");
    }

    /// <summary>An aim register on the object, aiming at the given target asset.</summary>
    public static GameTargetAimRegister Aim(GameObject obj, GameTarget target)
        => Set(obj.AddComponent<GameTargetAimRegister>(), "_gameTargetLogic", target);

    /// <summary>The bullets of the given class alive in the scene.</summary>
    public static List<T> Alive<T>() where T : BulletBasic
    {
        var list = new List<T>();
        foreach (var b in Object.FindObjectsOfType<T>())
        {
            if (b.gameObject.activeInHierarchy)
                list.Add(b);
        }
        return list;
    }

    public static float Angle(Vector2 v) => Mathf.Round(Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg);

    /// <summary>An enemy with its HP; setup sets its fields and adds parts before it wakes.</summary>
    public static T Enemy<T>(Vector3 at = default, int hp = 1, System.Action<T> setup = null) where T : EnemyBase
    {
        var obj = new GameObject(typeof(T).Name);
        obj.SetActive(false);
        obj.transform.position = at;
        Set(obj.AddComponent<DamageableBehaviour>(), "_maxHp", hp);
        var enemy = obj.AddComponent<T>();
        setup?.Invoke(enemy);
        obj.SetActive(true);
        return enemy;
    }

    /// <summary>A child part of the object (patterns, visuals ...), named as its prefab names it.</summary>
    public static T Part<T>(Component parent, string name) where T : Component
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child.AddComponent<T>();
    }

    /// <summary>A shot spawner with a circle pattern per name, each shooting count copies of the bullet to the right.</summary>
    public static EnemyShotSpawner ShotSpawner(Component parent, BulletBasic bullet, int count, params string[] patterns)
    {
        var spawner = Part<EnemyShotSpawner>(parent, "Spawner");
        foreach (var name in patterns)
            Set(Part<BulletPatternCircle>(spawner, name), "_bullets", Entry(bullet, count));
        return spawner;
    }

    /// <summary>The enemy register, counting kills into the level's kill counter.</summary>
    public static IntReactiveScriptable Kills()
    {
        var kills = Asset<IntReactiveScriptable>();
        Set(Make<EnemyManager>(), "_totalEnemiesKilled", kills);
        return kills;
    }
}
