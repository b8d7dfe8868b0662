using UnityEngine;
using static Loader;

/// <summary>
/// Pieces around the hero laid out in code: the level limits (four walls along the camera's view, as a level
/// scene places them), plain damageable targets, the enemy manager with its kill counter, layer masks and
/// circle triggers for the contact and damage jobs.
/// </summary>
public static class HeroLayout
{
    public static AutoCorrectLevelLimits LevelLimits()
    {
        var limits = Make<AutoCorrectLevelLimits>("LevelLimits");
        limits.TopCollier2D = Wall("Top", new Vector2(0f, 5.5f), new Vector2(20f, 1f));
        limits.BotCollier2D = Wall("Bot", new Vector2(0f, -5.5f), new Vector2(20f, 1f));
        limits.RightCollier2D = Wall("Right", new Vector2(9.39f, 0f), new Vector2(1f, 12f));
        limits.LeftCollier2D = Wall("Left", new Vector2(-9.39f, 0f), new Vector2(1f, 12f));
        return limits;
    }

    private static Collider2D Wall(string name, Vector2 position, Vector2 size)
    {
        var wall = Make<BoxCollider2D>(name);
        wall.transform.position = position;
        wall.size = size;
        return wall;
    }

    /// <summary>A body with HP on a layer, for triggers and strikes to hit.</summary>
    public static DamageableBehaviour Target(string name, Vector3 position, int hp, int layer = GameLayout.Enemy)
    {
        var target = new GameObject(name);
        target.SetActive(false);
        target.layer = layer;
        target.transform.position = position;
        target.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        var damageable = Set(target.AddComponent<DamageableBehaviour>(), "_maxHp", hp);
        target.SetActive(true);
        return damageable;
    }

    /// <summary>The enemy manager as the level holds it, with its kill counter.</summary>
    public static EnemyManager Enemies()
        => Set(Make<EnemyManager>(), "_totalEnemiesKilled", Asset<IntReactiveScriptable>());

    public static LayerMask Mask(params int[] layers)
    {
        int mask = 0;
        foreach (var layer in layers)
            mask |= 1 << layer;
        return mask;
    }

    /// <summary>A trigger of type T on a circle collider, watching the given layers.</summary>
    public static T Circle<T>(string name, Vector3 position, float radius, LayerMask layer) where T : CustomTrigger
    {
        var trigger = new GameObject(name);
        trigger.transform.position = position;
        trigger.AddComponent<CircleCollider2D>().radius = radius;
        return Set(trigger.AddComponent<T>(), "_layer", layer);
    }
}
