/*
 * Checks what happens when the hero's racket swings at things it cannot strike.
 * NonStrikeableWatcher picks an effect by the hit object's name first, or else by its layer.
 * NonStrikeableShot raises its event only when the racket is set to clear such shots.
 * InFrontOfRacket places small Ball-layer colliders at x 0.6, where the tests expect the swing to
 * reach.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class NonStrikeableTests : Host
{
    private static GameObject InFrontOfRacket(string name, float y)
    {
        var obj = new GameObject(name);
        obj.layer = GameLayout.Ball;
        obj.transform.position = new Vector3(0.6f, y, 0f);
        obj.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
        return obj;
    }

    private static Transform Found(string name) => Object.FindObjectsOfType<Transform>().Single(t => t.name.StartsWith(name));

    [Fact]
    public void WatcherRunsTheEffectPickedByNameOrElseByLayerForWhatTheRacketHit()
    {
        var hero = BulletsLayout.Hero();
        Set(hero.GetComponent<TakePushBehaviour>(), "_defaultDecelarationTime", 0.3f);
        var watcher = hero.Racket.gameObject.AddComponent<NonStrikeableWatcher>();
        var byLayer = new NonStrikeableGenericEffect
        {
            Layer = 1 << GameLayout.Ball, Effect = EngineLoop.NewPrefab("Spark"), EffectOffSet = Vector3.up,
            CustomEffect = CustomNonStrikeableEffect.PushRacketOwner, PushForce = 5f, OnDoEffect = new VoidGameEvent()
        };
        int effects = 0;
        byLayer.OnDoEffect.Register(() => effects++);
        Set(watcher, "_genericList", new[] { byLayer });
        // This effect prefab has the same name as the second object, so the Statue gets Dust
        // instead of the layer effect.
        Set(watcher, "_specificObjList", new[] { new NonStrikeableGameObjectEffect { ObjectTarget = EngineLoop.NewPrefab("Statue"), Effect = EngineLoop.NewPrefab("Dust") } });
        InFrontOfRacket("Rock", 0.3f);
        InFrontOfRacket("Statue", -0.3f);
        // One step lets the new colliders register before the swing.
        EngineLoop.Step();

        hero.Attack();
        EngineLoop.Run(0.3f);

        // The Rock gets the layer effect at its own position (0.6, 0.3) plus the upward offset,
        // giving y 1.3.
        Assert.Equal(new Vector3(0.6f, 1.3f, 0f), Found("Spark").position);
        Assert.Equal(new Vector3(0.6f, -0.3f, 0f), Found("Dust").position);
        // The Statue took its name-matched effect, so the layer effect ran only once, for the
        // Rock.
        Assert.Equal(1, effects);
        // PushRacketOwner pushes the hero toward negative x, away from the hit.
        Assert.True(hero.transform.position.x < -0.1f);
    }

    [Fact]
    public void NonStrikeableShotSpeaksOnlyWhenStruckByARacketThatClearsSuchShots()
    {
        var hero = BulletsLayout.Hero();
        var shot = InFrontOfRacket("Shot", 0f);
        shot.AddComponent<Rigidbody2D>().gravityScale = 0f;
        var nonStrikeable = shot.AddComponent<NonStrikeableShot>();
        shot.AddComponent<StrikeBehaviour>().OnStrike.Register(nonStrikeable.OnStrike);
        int heard = 0;
        nonStrikeable.OnStrikeNonStrikeableShot.Register(() => heard++);

        hero.Attack();
        EngineLoop.Run(0.4f);
        Assert.Equal(0, heard);

        Set(hero.Racket, "_destroyNonStrikeableShots", true);
        // Puts the shot back in reach before the second swing.
        shot.transform.position = new Vector3(0.6f, 0f, 0f);
        hero.Attack();
        // The count changes without stepping the loop, so the event is raised during Attack
        // itself.
        Assert.Equal(1, heard);
    }
}
