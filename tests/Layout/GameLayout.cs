/*
 * Lays out scene pieces in code: it names the project's layers, makes the main camera, builds a
 * hero with the parts its prefab holds, and makes a ball a racket can strike. HeroObject and
 * StrikeableBall call Layers first, so the layer numbers they assign have names. The hero is kept
 * inactive while components are added and private fields set, so its components wake only once
 * everything is filled in.
 */
using System.Collections.Generic;
using UnityEngine;
using static Loader;

/// <summary>
/// Scene pieces laid out in code (the project's scenes and prefabs are not in the repo): the project's layers,
/// the main camera, a hero as its prefab is built, and a strikeable ball.
/// </summary>
public static class GameLayout
{
    /// <summary>
    /// Layer numbers; masks are built as 1 &lt;&lt; layer, e.g. Pickup 12 gives 4096 and Ball 11
    /// gives 2048.
    /// </summary>
    public const int Hero = 8, HeroHurt = 9, Cinematic = 10, Ball = 11, Pickup = 12, Enemy = 13, EnemySolid = 14, Background = 15;

    public static void Layers()
    {
        EngineLoop.SetLayerName(Hero, "Hero");
        EngineLoop.SetLayerName(HeroHurt, "HeroHurt");
        EngineLoop.SetLayerName(Cinematic, "Cinematic");
        EngineLoop.SetLayerName(Ball, "Ball");
        EngineLoop.SetLayerName(Pickup, "Pickup");
        EngineLoop.SetLayerName(Enemy, "Enemy");
        EngineLoop.SetLayerName(EnemySolid, "EnemySolid");
        EngineLoop.SetLayerName(Background, "Background");
    }

    /// <summary>
    /// Orthographic size 5 makes the view 10 units tall; z -10 places the camera in front of
    /// objects at z 0, and the MainCamera tag lets Camera.main find it.
    /// </summary>
    public static Camera MainCamera()
    {
        var camera = Make<Camera>("Main Camera");
        camera.tag = "MainCamera";
        camera.orthographicSize = 5f;
        camera.transform.position = new Vector3(0f, 0f, -10f);
        return camera;
    }

    /// <summary>
    /// A hero with its motor, HP, racket (a box region in front of it), charge, dash, push, grab, collector,
    /// power-up slot, buddy owner, target register and the player's input. Built inactive, then activated.
    /// </summary>
    public static HeroController HeroObject(string player = "P1", Vector3 position = default, int hp = 3)
    {
        Layers();
        // Any player other than "P1" gets the RacketGirl name.
        var hero = new GameObject(player == "P1" ? "RacketBoy" : "RacketGirl");
        // Inactive until 331, so no component wakes before its fields are set.
        hero.SetActive(false);
        hero.layer = Hero;
        hero.transform.position = position;
        hero.AddComponent<Rigidbody2D>().gravityScale = 0f;
        hero.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        // The motor moves 2 units on each axis.
        Set(hero.AddComponent<Motor2D>(), "_speed", new Vector2(2f, 2f));
        Set(hero.AddComponent<DamageableBehaviour>(), "_maxHp", hp);
        var profile = hero.AddComponent<HeroProfile>();
        Set(profile, "_protectedTime", 1f);
        Set(profile, "_racketForce", 1);
        Set(hero.AddComponent<BuddyOwner>(), "_changeBuddyAction", Asset<ChangeBuddyAction>());
        hero.AddComponent<TakePushBehaviour>();
        var dash = hero.AddComponent<DashBehaviour>();
        Set(dash, "_heroTransform", hero.transform);
        var controller = hero.AddComponent<HeroController>();
        controller.Player = player;
        hero.AddComponent<HeroPuPManager>();
        var target = hero.AddComponent<GameTargetRegister>();
        // The register aims at a fresh MultiplayerHeroTarget asset; the controller is handed this
        // same register at 310.
        Set(target, "_gameTargetLogic", Asset<MultiplayerHeroTarget>());
        // The collector sees only the Pickup layer.
        Set(hero.AddComponent<CollectorBehaviour>(), "_layer", (LayerMask)(1 << Pickup));
        hero.AddComponent<UserInput>();
        Set(controller, "_levelStatistics", Asset<HeroLevelStatistics>());
        Set(controller, "_playerInVictoryLoop", Asset<BoolReactiveScriptable>());
        Set(controller, "_p1GodModeEnabled", Asset<BoolReactiveScriptable>());
        Set(controller, "_p2GodModeEnabled", Asset<BoolReactiveScriptable>());
        Set(controller, "_playerThatControlCharacter", Asset<StringReactiveScriptable>());
        Set(controller, "_gameTarget", target);
        Set(controller, "_graspableBehaviour", hero.AddComponent<GraspableBehaviour>());

        var visual = new GameObject("Visual");
        visual.transform.SetParent(hero.transform, false);
        visual.AddComponent<SpriteRenderer>();
        visual.AddComponent<Animator>();
        visual.AddComponent<HeroVisual>();

        var racketObject = new GameObject("Racket");
        racketObject.transform.SetParent(hero.transform, false);
        // The racket sits half a unit to the right of the hero's center, with a 0.6 by 1 box.
        racketObject.transform.localPosition = new Vector3(0.5f, 0f, 0f);
        racketObject.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 1f);
        var region = racketObject.AddComponent<TriggerBoxRegion>();
        // The strike region watches only the Ball layer, so it finds objects made by
        // StrikeableBall.
        Set(region, "_layer", (LayerMask)(1 << Ball));
        var racket = racketObject.AddComponent<RacketBehaviour>();
        Set(racket, "_strikeCollider", region);
        // The owner is the hero's GameObject, while the pivot is its transform.
        Set(racket, "_owner", hero);
        Set(racket, "_pivot", hero.transform);
        racketObject.AddComponent<ChargeBehaviour>();

        // Activation wakes every component on the hero and its children with its fields already
        // set.
        hero.SetActive(true);
        return controller;
    }

    /// <summary>A ball on the Ball layer that a racket can strike.</summary>
    public static StrikeBehaviour StrikeableBall(Vector3 position, Vector2 velocity)
    {
        Layers();
        var ball = new GameObject("Ball");
        ball.layer = Ball;
        ball.transform.position = position;
        // Gravity is off, so the ball keeps the velocity given here unless something acts on it.
        var body = ball.AddComponent<Rigidbody2D>();
        body.gravityScale = 0f;
        body.velocity = velocity;
        ball.AddComponent<CircleCollider2D>().radius = 0.1f;
        return ball.AddComponent<StrikeBehaviour>();
    }
}
