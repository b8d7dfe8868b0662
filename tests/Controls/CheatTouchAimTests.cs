/*
 * Covers input features on a simulated host: a Rewired cheat code for player 0, GameShark key
 * combos that hurt, heal or spawn, touch handlers that move or animate the hero, and
 * MultiplayerHeroTarget sharing heroes among aiming enemies. Tap presses all the given keys in one
 * frame and releases them in the next, so keys passed together count as one combo. Cheats wires a
 * single code into the controller before any key is tapped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Loader;
using Cheat = RewiredCheatCodeController;

public class CheatTouchAimTests : Host
{
    private static void Tap(params KeyCode[] keys)
    {
        foreach (var key in keys)
            Rewired.HostDevice.PressKey(key);
        EngineLoop.Step();
        foreach (var key in keys)
            Rewired.HostDevice.ReleaseKey(key);
        EngineLoop.Step();
    }

    // Up, up, down, attack on player 1's keys.
    private static Cheat.Definition Code(List<string> heard)
    {
        // Steps default to the Axis type; Positive picks the direction of the axis, or a press for
        // a button.
        Cheat.RewiredActionDefinition Step(string action, bool positive, Rewired.InputActionType type = Rewired.InputActionType.Axis)
            => new Cheat.RewiredActionDefinition { ActionName = action, Positive = positive, Type = type };
        var code = new Cheat.Definition
        {
            RewiredActions = new List<Cheat.RewiredActionDefinition>
            {
                Step("MoveVertical", true), Step("MoveVertical", true), Step("MoveVertical", false), Step("Attack", true, Rewired.InputActionType.Button)
            },
            CheatEvent = new VoidGameEvent()
        };
        // Raising the code's event is the only thing that writes into heard.
        code.CheatEvent.Register(() => heard.Add("Cheat"));
        return code;
    }

    private static Cheat Cheats(List<string> heard)
    {
        var cheats = Make<Cheat>();
        Set(cheats, "_playerId", 0);
        Set(cheats, "_cheatsDefinitions", new List<Cheat.Definition> { Code(heard) });
        return cheats;
    }

    [Fact]
    public void Cheats_TheSequenceRaisesCheatEvent_GameSharkCombosHurtHealAndCreate()
    {
        var heard = new List<string>();
        Cheats(heard);
        // W, W, S, J play the code's up, up, down and attack.
        Tap(KeyCode.W);
        Tap(KeyCode.W);
        Tap(KeyCode.S);
        Tap(KeyCode.J);
        Assert.Equal(new[] { "Cheat" }, heard);

        // A hero with 3 hp, so one point of damage and one heal can both be seen.
        var hero = GameLayout.HeroObject("P1", Vector3.zero, 3).GetDamageableBehaviour();
        var shark = Make<GameShark>();
        Set(shark, "_isEnable", Asset<BoolReactiveScriptable>(("_defaultValue", true)));
        Set(shark, "Entries", new List<SharkEntry>
        {
            new SharkEntry { Keys = { KeyCode.F1, KeyCode.F2 }, Event = new SharkEvent { EventType = SharkEvent.SharkEventType.TakeDamagePlayer1 } },
            new SharkEntry { Keys = { KeyCode.F1, KeyCode.F3 }, Event = new SharkEvent { EventType = SharkEvent.SharkEventType.RecoveryLifePlayer1 } },
            new SharkEntry { Keys = { KeyCode.F4 }, Event = new SharkEvent { EventType = SharkEvent.SharkEventType.CreateObject, Prefab2Create = EngineLoop.NewPrefab("Bonus") } }
        });
        // F1 and F2 held together match the damage combo, so hp drops from 3 to 2.
        Tap(KeyCode.F1, KeyCode.F2);
        Assert.Equal(2, hero.Hp);
        // F2 alone matches no entry, so hp stays at 2 until F1 with F3 heals it back to 3.
        Tap(KeyCode.F2);
        Tap(KeyCode.F1, KeyCode.F3);
        Assert.Equal(3, hero.Hp);
        Tap(KeyCode.F4);
        // The created object keeps Unity's clone name.
        Assert.NotNull(GameObject.Find("Bonus(Clone)"));
    }

    [Fact]
    public void Cheats_AWrongPressOrALongPause_RestartsTheSequence()
    {
        var heard = new List<string>();
        Cheats(heard);
        // Each attempt is broken: a wrong key follows the first W, then K follows W, W, S. The
        // last W, W only needs S, J to finish the code.
        foreach (var key in new[] { KeyCode.W, KeyCode.S, KeyCode.W, KeyCode.W, KeyCode.S, KeyCode.K, KeyCode.J, KeyCode.W, KeyCode.W })
            Tap(key);
        // The 1.5 s pause resets the sequence, so the S, J that follow complete nothing.
        EngineLoop.Run(1.5f);
        Tap(KeyCode.S);
        Tap(KeyCode.J);
        Assert.Empty(heard);
    }

    private static PointerEventData Finger(float x, float y)
        => new PointerEventData(null) { position = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f)) };

    [Fact]
    public void Touch_PointerEventsMoveTheHero()
    {
        GameLayout.MainCamera();
        var hero = GameLayout.HeroObject();
        var animator = hero.GetComponentInChildren<Animator>();
        var drag = Make<CustomTouch>();
        Set(drag, "_delay", 0.5f);
        // The handler is configured with the hero after its delay field is set.
        drag.Configure(hero);

        drag.OnDown(Finger(1f, 0f));
        drag.OnDrag(Finger(3f, 1f));
        EngineLoop.Run(0.5f);
        // The hero moves by the drag's delta from the touch-down point, (1, 0) to (3, 1), which is
        // (2, 1) from the origin.
        Assert.True(Vector3.Distance(new Vector3(2f, 1f), hero.transform.position) < 0.01f);
        hero.transform.position = Vector3.zero;
        drag.OnUp(Finger(3f, 1f));
        EngineLoop.Run(0.5f);
        // After the finger is lifted, further time does not move the hero.
        Assert.Equal(Vector3.zero, hero.transform.position);

        var around = Set(Make<TouchMoveAroundHero>(), "_hero", hero);
        around.Configure();
        around.OnDrag(Finger(-1f, 0f));
        // A drag one unit left of the hero sets the animator's xSpeed to -10.
        Assert.Equal(-10, animator.GetInteger("xSpeed"));

        var knob = new GameObject("Stick", typeof(RectTransform));
        // The knob stays inactive while its fields are set, then a step after activation lets it
        // initialise before Configure.
        knob.SetActive(false);
        knob.transform.position = new Vector3(2f, -2f);
        var stick = Set(knob.AddComponent<TouchMoveOnRange>(), "_hero", hero);
        Set(stick, "_range", new Vector2(1f, 1f));
        knob.SetActive(true);
        EngineLoop.Step();
        stick.Configure();
        stick.OnDrag(Finger(5f, -2f));
        // A drag to the right of the knob at the same height gives xSpeed 10 and ySpeed 0.
        Assert.Equal(10, animator.GetInteger("xSpeed"));
        Assert.Equal(0, animator.GetInteger("ySpeed"));
    }

    [Fact]
    public void AimSharing_EnemiesSpreadOverTheHeroes_AHiddenHeroIsDropped_NoneLeftGivesTheDefaultTarget()
    {
        // When no hero is left, aiming falls back to a target at (0, 5).
        var aim = Asset<MultiplayerHeroTarget>(("_defaultTargetPosition", new Vector3(0f, 5f)));
        Transform Hero(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            // Each hero registers itself with the shared aim asset on start; the object is
            // activated only after both fields are set.
            Set(go.AddComponent<GameTargetRegister>(), "_gameTargetLogic", aim);
            Set(go.GetComponent<GameTargetRegister>(), "_registerOnStart", true);
            go.SetActive(true);
            return go.transform;
        }
        Transform p1 = Hero("P1"), p2 = Hero("P2"), enemy = new GameObject("Enemy").transform;

        Assert.Same(p1, aim.AimTarget(enemy));
        // Successive requests from the same enemy are handed p1 and then p2, spreading it over
        // both heroes.
        Assert.Same(p2, aim.AimTarget(enemy));
        aim.ReleaseAimTarget(enemy, p2);
        // After ReleaseAimTarget the enemy is handed p2 again.
        Assert.Same(p2, aim.AimTarget(enemy));
        Assert.True(aim.TryAimTargetInList(enemy, new List<Transform> { p2 }, out var inList));
        Assert.Same(p2, inList);

        p1.gameObject.SetActive(false);
        // A deactivated hero is dropped, so only p2 remains.
        Assert.Same(p2, aim.AimTarget(enemy));
        p2.gameObject.SetActive(false);
        // With no active hero, AimTarget returns a transform placed at the default position.
        Assert.Equal(new Vector3(0f, 5f), aim.AimTarget(enemy).position);
    }
}
