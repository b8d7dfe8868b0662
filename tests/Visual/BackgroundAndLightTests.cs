/*
 * Builds small scenes from bare GameObjects to check scrolling backgrounds, the level background's
 * progress timeline, the generator lights, the gate cinematic, sprite blinking and picking, and
 * dot tracks, advancing time only through EngineLoop.Run and Step. Components are usually added to
 * an inactive object and their private fields set through Set before activation, so enable-time
 * setup sees the test values.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Loader;

public class BackgroundAndLightTests : Host
{
    /// <summary>
    /// SetParent with worldPositionStays false followed by a world position means x is in world
    /// space whatever the parent; the shaderless material gives shader properties somewhere to be
    /// written.
    /// </summary>
    private static T Piece<T>(string name, float x, Transform parent = null) where T : Renderer
    {
        var piece = new GameObject(name).AddComponent<T>();
        piece.transform.SetParent(parent, false);
        piece.transform.position = new Vector3(x, 0f, 0f);
        piece.sharedMaterial = new Material((Shader)null);
        return piece;
    }

    [Fact]
    public void BackgroundsScrollTheirTexturesRecyclePiecesAndLetObjectsCrossTheScreen()
    {
        GameLayout.MainCamera();
        var sky = new GameObject("Sky");
        // Sky stays inactive until its components and fields are in place, which holds back their
        // Awake and OnEnable until then.
        sky.SetActive(false);
        var clouds = Piece<MeshRenderer>("Clouds", 0f, sky.transform);
        Set(clouds.gameObject.AddComponent<ParallaxTexture>(), "_speed", new Vector2(0.1f, 0f));
        sky.AddComponent<ParallaxTextureManager>();
        sky.SetActive(true);
        var sea = Piece<SpriteRenderer>("Sea", 0f);
        // The sea starts at 0.9 and moves 0.5 per second: 0.9 + 0.5 × 0.4 = 1.1, yet 0.1 is
        // expected at the 0.4 s check, so the value wraps back by 1.
        sea.sharedMaterial.SetVector("_DeltaPosition", new Vector4(0.9f, 0f, 0f, 0f));
        Set(sea.gameObject.AddComponent<ParallaxShaderController>(), "_speed", new Vector3(0.5f, 0f, 0f));

        var hills = new GameObject("Hills");
        hills.SetActive(false);
        var pieces = new[] { -10f, 0f, 10f }.Select(x => Piece<SpriteRenderer>("Hill", x, hills.transform)).ToList();
        pieces.ForEach(p => p.transform.localScale = new Vector3(10f, 10f, 1f));
        var parallax = hills.AddComponent<ParallaxObjectsController>();
        Set(parallax, "_pieces", pieces);
        // At -5 per second the hills at -10, 0 and 10 reach -15, -5 and 5 by the 1 s mark; the
        // check expects -5 first with 10 between neighbours, so the piece at -15 has been moved
        // behind the others to 15.
        Set(parallax, "_speedX", -5f);
        hills.SetActive(true);

        var lane = new GameObject("Lane");
        lane.SetActive(false);
        var bird = EngineLoop.NewPrefab("Bird", typeof(SpriteRenderer), typeof(BackgroundObject)).GetComponent<BackgroundObject>();
        var birds = lane.AddComponent<BackgroundLane>();
        Set(birds, "_possibleObjects", new List<BackgroundObject> { bird });
        Set(birds, "_spawnFirstOnEnable", true);
        // With TimeToPutObject pinned to 60 both ways, the checks see only the bird spawned on
        // enable.
        Set(birds, "TimeToPutObject", new RangeValue(60f, 60f));
        birds.LaneSpeed = new Vector2(-5f, 0f);
        lane.SetActive(true);
        var flying = lane.GetComponentInChildren<BackgroundObject>();
        Assert.Equal(8.89f, flying.transform.position.x, 2);

        // At 0.4 s the clouds' offset is 0.1 × 0.4 = 0.04 and the bird has moved -5 × 0.4 = -2,
        // from 8.89 to 6.89.
        EngineLoop.Run(0.4f);
        Assert.Equal(0.04f, clouds.material.mainTextureOffset.x, 3);
        Assert.Equal(-0.02f, clouds.transform.position.y, 3);
        Assert.Equal(0.1f, sea.material.GetVector("_DeltaPosition").x, 3);
        Assert.Equal(6.89f, flying.transform.position.x, 2);
        EngineLoop.Run(0.6f);
        var xs = pieces.Select(p => p.transform.position.x).OrderBy(x => x).ToList();
        Assert.Equal(-5f, xs[0], 1);
        Assert.Equal(10f, xs[1] - xs[0], 3);
        Assert.Equal(10f, xs[2] - xs[1], 3);
        // By 4.4 s the bird is gone; == null uses Unity's overloaded equality, which reports a
        // destroyed object as null where Assert.Null would still see the C# reference.
        EngineLoop.Run(3f);
        Assert.True(flying == null);
        Assert.Null(lane.GetComponentInChildren<BackgroundObject>());
    }

    [Fact]
    public void TheLevelBackgroundPutsItsEnabledProgressObjectsOnTheTimeline()
    {
        var background = new GameObject("Background").AddComponent<LevelBackground>();
        var heard = new List<string>();
        foreach (var (name, start, enabled) in new[] { ("Dusk", 1f, true), ("Night", 2f, true), ("Storm", 0.5f, false) })
        {
            var step = new GameObject(name).AddComponent<GameTimeProgressBehaviour>();
            step.transform.SetParent(background.transform);
            var execution = step.GetGameProgressObject();
            execution.StartTime = start;
            execution.DurationTime = 0.5f;
            execution.OnStart.Register(() => heard.Add(name));
            step.enabled = enabled;
        }
        // Storm starts first but its component is disabled, while Night only has its GameObject
        // deactivated; the expected Dusk then Night shows the disabled step is left off the
        // timeline and the inactive one is not.
        background.transform.Find("Night").gameObject.SetActive(false);
        var timeline = Make<GameTimeProgressController>();

        timeline.AddGameTimeProgressList(background.GetProgressObjects());
        timeline.StartTimeProgress();
        EngineLoop.Run(2.2f);
        Assert.Equal(new[] { "Dusk", "Night" }, heard);
    }

    private static AnimatorManager Lamp(string name, Transform line)
    {
        var lamp = new GameObject(name);
        lamp.transform.SetParent(line, false);
        // The Animator and its one-clip controller exist before the AnimatorManager is added, and
        // the manager is returned so the checks can read its Animator.
        lamp.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "Idle" } } };
        return lamp.AddComponent<AnimatorManager>();
    }

    // A lane of the generator: two pinball lights, a laser and the region that sees the hero.
    private static GeneratorLightsLineInfo Line(int index)
    {
        var line = new GameObject("Line " + index);
        line.transform.position = new Vector3(2f * index, 0f, 0f);
        line.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 10f);
        var view = line.AddComponent<TriggerBoxRegion>();
        Set(view, "_layer", (LayerMask)(1 << GameLayout.Hero));
        return new GeneratorLightsLineInfo
        {
            PinballLightUp = Lamp("Up", line.transform),
            PinballLightDown = Lamp("Down", line.transform),
            Laser = Lamp("Laser", line.transform),
            ViewTriggerCollider = view,
            OnBrokenTwoLights = new VoidGameEvent()
        };
    }

    [Fact]
    public void GeneratorLightsCycleThenTelegraphAndFireOnThePlayersLineAndItsNeighbours()
    {
        GameLayout.MainCamera();
        GameLayout.HeroObject("P1", new Vector3(4f, 0f, 0f));
        var lines = Enumerable.Range(0, 5).Select(Line).ToList();
        var generator = Make<GeneratorLightsController>();
        Set(generator, "_lines", lines);
        // A line counts as lit only when both of its pinball lamps have the parameter set.
        bool Lit(int line, string trigger) => lines[line].PinballLightUp.Animator.GetBool(trigger) && lines[line].PinballLightDown.Animator.GetBool(trigger);

        generator.StartLightRoutine();
        Assert.True(Lit(0, "TurnOn"));
        Assert.False(Lit(1, "TurnOn"));
        EngineLoop.Run(0.35f);
        Assert.True(Lit(1, "TurnOn"));
        EngineLoop.Run(2.1f);
        Assert.Equal(new[] { false, true, true, true, false }, Enumerable.Range(0, 5).Select(i => Lit(i, "TelegraphAttack")));
        Assert.False(lines[2].Laser.Animator.GetBool("On"));
        EngineLoop.Run(1f);
        Assert.Equal(new[] { false, true, true, true, false }, Enumerable.Range(0, 5).Select(i => Lit(i, "StartAttack") && lines[i].Laser.Animator.GetBool("On")));

        var light = new GameObject("Lamp", typeof(MeshFilter), typeof(MeshRenderer));
        light.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        light.AddComponent<DynamicLight2D.DynamicLight>().LightRadius = 3f;
        light.AddComponent<Custom2DLight>();
        // SendMessage calls OnRenderObject by name on the lamp's components; the light radius of 3
        // is then expected in the material's _Radius.
        light.SendMessage("OnRenderObject");
        Assert.Equal(3f, light.GetComponent<MeshRenderer>().sharedMaterial.GetFloat("_Radius"));
    }

    [Fact]
    public void GateCinematicsCarryTheGateAndTheMechaBuddyThenLetThemGo()
    {
        var cinematic = EngineLoop.NewPrefab("Gate Cinematic");
        var aux = EngineLoop.NewPrefab("Aux");
        aux.transform.SetParent(cinematic.transform);
        Set(cinematic.AddComponent<CinematicObject>(), "_auxTransform", aux.transform);
        var mecha = new GameObject("MechaBuddyProtect");
        var gate = Make<GeneratorGroupController>("Gate");
        Set(gate, "_dieByMechaCinematic", cinematic.GetComponent<CinematicObject>());
        var heard = new List<string>();
        gate.OnStartEnterGateCinematic.Register(() => heard.Add("enter"));
        gate.OnFinishEnterGateCinematic.Register(() => heard.Add("finish"));

        gate.StartDieByMechaCinematic();
        // The playing cinematic is looked up in the scene; starting it is expected to parent the
        // gate and the object named MechaBuddyProtect under its AuxTransform.
        var playing = Object.FindObjectOfType<CinematicObject>();
        Assert.Equal(playing.AuxTransform, gate.transform.parent);
        Assert.Equal(playing.AuxTransform, mecha.transform.parent);
        // A frame passes on each side of FinishCinematic; afterwards both objects have no parent
        // and the enter and finish events have fired in that order.
        EngineLoop.Step();
        playing.FinishCinematic();
        EngineLoop.Step();
        Assert.Null(gate.transform.parent);
        Assert.Null(mecha.transform.parent);
        Assert.Equal(new[] { "enter", "finish" }, heard);
    }

    [Fact]
    public void SpritesBlinkPickASpriteAndDotsLayAlongTheirTrack()
    {
        var flashing = Piece<SpriteRenderer>("Enemy", 0f);
        // Only this material gets a _FlashAmount; the rock's blink behaviour, whose material never
        // had one, is expected to be disabled after the first frame.
        flashing.sharedMaterial.SetFloat("_FlashAmount", 0f);
        var blink = flashing.gameObject.AddComponent<BlinkSpriteBehaviour>();
        blink.SetAmount(2);
        blink.SetInterval(0.2f);
        var plain = Piece<SpriteRenderer>("Rock", 0f).gameObject.AddComponent<BlinkSpriteBehaviour>();
        var looks = new[] { Sprite.Create(null, default, default), Sprite.Create(null, default, default) };
        var picked = Piece<SpriteRenderer>("Flower", 0f);
        picked.gameObject.SetActive(false);
        Set(picked.gameObject.AddComponent<SpriteRandomizer>(), "_possibleSprites", looks.ToList());
        picked.gameObject.SetActive(true);
        Assert.Contains(picked.sprite, looks);

        var track = Make<DotTrackRender>("Track");
        track.transform.position = new Vector3(1f, 1f, 0f);
        // The track sits at (1, 1) and its curve runs 2 right then 2 up, a 4-unit path.
        Set(track, "_curve", Asset<PathCurve>(("_points", new[] { Vector3.zero, new Vector3(2f, 0f, 0f), new Vector3(2f, 2f, 0f) })));
        Set(track, "_dotTrackPrefab", EngineLoop.NewPrefab("Dot"));
        var finished = false;
        track.OnFinishCreateDots.Register(() => finished = true);
        EngineLoop.Step();
        Assert.False(plain.enabled);

        blink.Blink();
        track.StartCreateDots();
        var flashes = new List<float>();
        // Sampled every 0.1 s, _FlashAmount reads 1 at 0 s and 0.3 s and 0 between, giving the two
        // flashes set by SetAmount.
        for (int i = 0; i < 6; i++)
        {
            flashes.Add(flashing.material.GetFloat("_FlashAmount"));
            EngineLoop.Run(0.1f);
        }
        Assert.Equal(new[] { 1f, 0f, 0f, 1f, 0f, 0f }, flashes);
        EngineLoop.Run(0.6f);
        Assert.True(finished);
        // Eleven dots over 4 units are 0.4 apart from the track origin; the seventh is 2.4 along,
        // 2 right and 0.4 up, at (3, 1.4).
        var dots = track.transform.Cast<Transform>().Select(t => t.position).ToList();
        Assert.Equal(11, dots.Count);
        Assert.Equal(new Vector3(1f, 1f, 0f), dots[0]);
        Assert.True(Vector3.Distance(new Vector3(3f, 1.4f, 0f), dots[6]) < 1e-4f);

        // DrawGrid is expected to leave Gizmos.color at the colour it drew with.
        GizmoToolbox.DrawGrid(Vector3.zero, 1f, 1f, 10f, Color.red);
        Assert.Equal(Color.red, Gizmos.color);
    }
}
