/*
 * Exercises visual effects and object lifetimes through the engine loop. The first test runs a
 * spring scale effect by key and then on a grabbed child, and has a BasicEffect shake a camera
 * until the effect removes itself. The second sends a shockwave through a GlobalEventListener into
 * the camera's post-processing stack, then lets a FocusObjectGameEvent freeze time on a recorded
 * hit. The third checks removal by timer and by leaving the screen, and a hierarchy's switch to
 * the solid layer.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static HeroLayout;

public class EffectTests : Host
{
    [Fact]
    public void GameObjectEffectsRunOnTheirTargetAndABasicEffectShakesThenGoes()
    {
        var holder = EngineLoop.NewPrefab("Holder", typeof(CoroutineHolder));
        var squash = Loader.Asset<NumericSpringTransformScaleEffect>(("_coroutineHolderSpawn", Loader.Asset<SingleSpawnSource>(("_prefab", holder))));
        var slime = new GameObject("Slime");
        var info = new GameObjectEffectControl.EffectInfo { Key = "squash", Effect = squash, OnStartEffect = new VoidGameEvent(), OnFinishEffect = new VoidGameEvent() };
        var control = Set(slime.AddComponent<GameObjectEffectControl>(), "_effects", new List<GameObjectEffectControl.EffectInfo> { info });
        var heard = new List<string>();
        info.OnStartEffect.Register(() => heard.Add("start"));
        info.OnFinishEffect.Register(() => heard.Add("finish"));

        control.DoEffectByKey("squash");
        EngineLoop.Step();
        // One step in, the spring has made the slime wider than 1.2 and flatter than 0.8. After 3
        // s it has settled back to scale one, raising start and then finish.
        Assert.True(slime.transform.localScale.x > 1.2f && slime.transform.localScale.y < 0.8f);
        EngineLoop.Run(3f);
        Assert.Equal(Vector3.one, slime.transform.localScale);
        Assert.Equal(new[] { "start", "finish" }, heard);

        var sprite = new GameObject("Sprite").transform;
        sprite.SetParent(slime.transform, false);
        var grabber = Set(slime.AddComponent<EffectGrabber>(), "_target", sprite.gameObject.AddComponent<SpriteRenderer>().gameObject.AddComponent<WorldObject>());
        // Run on the grabber's target, the effect scales the child sprite and leaves the slime's
        // own scale at one.
        squash.ExecuteEffect(grabber.GetTarget(), null);
        EngineLoop.Step();
        Assert.True(sprite.localScale.x > 1.2f);
        Assert.Equal(Vector3.one, slime.transform.localScale);

        var camera = GameLayout.MainCamera();
        var shaker = new GameObject("Shaker");
        // The shaker and the effect stay inactive while their fields are set, so Unity runs their
        // Awake and OnEnable only after the values are in place.
        shaker.SetActive(false);
        Set(shaker.AddComponent<CameraShake>(), "_effectedObjects", new List<Transform> { camera.transform });
        shaker.SetActive(true);
        var boom = new GameObject("Boom");
        boom.SetActive(false);
        var effect = Set(Set(boom.AddComponent<BasicEffect>(), "_shakeOnStart", true), "_destroyTime", 0.5f);
        Set(effect, "_shakeAmplitude", 0.5f);
        int started = 0;
        effect.OnStart.Register(() => started++);
        boom.SetActive(true);
        EngineLoop.Step();
        // Two steps let the effect start once and the shake move the camera off (0, 0, -10). After
        // the 0.5 s destroy time the effect object is gone and the camera is back there.
        EngineLoop.Step();
        Assert.Equal(1, started);
        Assert.NotEqual(new Vector3(0f, 0f, -10f), camera.transform.position);
        EngineLoop.Run(0.5f);
        Assert.True(boom == null);
        Assert.Equal(new Vector3(0f, 0f, -10f), camera.transform.position);
    }

    [Fact]
    public void AShockwaveCentresOnItsObjectAndAFocusStopsTimeOnTheHitThenLetsGo()
    {
        var camera = GameLayout.MainCamera();
        var stack = camera.gameObject.AddComponent<PostProcessingCustomStack>();
        var material = new Material((Shader)null);
        var wave = Loader.Asset<Shockwave>(("ShaderMaterials", new List<Material> { material }), ("Speed", 0.05f));
        var listener = new GlobalEventListener { Event = wave };
        listener.Response.AddListener(stack.AddShaderByGlobalEvent);
        wave.AddListener(listener);
        var bomb = new GameObject("Bomb");
        // With an orthographic size of 5 and a 16:9 view, the visible half-width is 5 × 16/9 ≈
        // 8.89. Half of that, ≈ 4.44, puts the bomb midway between the centre and the right edge,
        // which is viewport x 0.75, the value expected in _Center.
        bomb.transform.position = new Vector3(camera.orthographicSize * 16f / 9f / 2f, 0f, 0f);
        var shockwavable = bomb.AddComponent<ShockwavableObject>();
        shockwavable.Shockwave = wave;
        shockwavable.FollowObject = false;

        shockwavable.Trigger();
        // Trigger reaches AddShaderByGlobalEvent through the listener, so the material is in the
        // stack straight away.
        Assert.Equal(1, stack.ShaderCount);
        Assert.Equal(0.75f, material.GetVector("_Center").x, 3);
        for (int i = 0; i < 25; i++)
            stack.OnRenderImage(new RenderTexture(8, 8, 0), new RenderTexture(8, 8, 0)); // the camera's renders
        // After the driven renders the progress reads 1 and the stack has dropped the finished
        // shader.
        Assert.Equal(1f, material.GetFloat("_Progress"), 3);
        Assert.Equal(0, stack.ShaderCount);

        var boss = Target("Boss", new Vector3(1f, 0.5f, 0f), 5, GameLayout.Enemy);
        var focus = Loader.Asset<FocusObjectGameEvent>();
        // The focus records each hit on the boss, so the rock's hit below is what Execute later
        // centres on.
        boss.OnDamageTaken.Register(focus.SetDamage);
        var rock = new GameObject("Rock");
        rock.transform.position = new Vector3(1f, 1.5f, 0f);
        rock.AddComponent<Rigidbody2D>().velocity = Vector2.down * 5f;
        rock.AddComponent<CircleCollider2D>().radius = 0.2f;
        Set(Set(rock.AddComponent<DamageOnCollisionBehaviour>(), "_layerToDoDamage", Mask(GameLayout.Enemy)), "_damage", 1);
        rock.GetComponent<DamageOnCollisionBehaviour>().SetDamageActive(true);
        EngineLoop.Run(0.3f);
        Assert.Equal(4, boss.Hp);

        var routine = Make<CoroutineHolder>("BossRoutine");
        routine.StartCoroutine(focus.Execute(null));
        // StartCoroutine runs the routine up to its first yield at once. The frozen time, the 0.5
        // camera size and the move to (1, 0.75, 0) can therefore be read without a step.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(0.5f, camera.orthographicSize);
        Assert.Equal(new Vector3(1f, 0.75f, 0f), camera.transform.position);
        // By 0.6 s later the focus has ended and time scale and camera size are back at 1 and 5.
        EngineLoop.Run(0.6f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(5f, camera.orthographicSize);
    }

    [Fact]
    public void LifetimeBehavioursRemoveTheirObjectsOnTimeOrOffScreenAndSwitchItsSolidLayer()
    {
        GameLayout.MainCamera();
        GameLayout.Layers();
        var mine = new GameObject("Mine");
        var timer = Set(mine.AddComponent<WaitAndDestroy>(), "_worldObject", mine.AddComponent<WorldObject>());
        int exploded = 0;
        mine.GetComponent<WorldObject>().OnDestroy.Register(w => exploded++);
        // Restarting at 2 s resets the countdown. There is no explosion 2 s after the reset but
        // one by 3.1 s, so the wait lies between those two times.
        timer.ResetAndStartTimeToDestroyLogic();
        EngineLoop.Run(2f);
        timer.ResetAndStartTimeToDestroyLogic();
        EngineLoop.Run(2f);
        Assert.Equal(0, exploded);
        EngineLoop.Run(1.1f);
        Assert.Equal(1, exploded);
        Assert.True(mine == null);

        GameObject Flyer(float x)
        {
            var flyer = new GameObject("Flyer");
            flyer.SetActive(false);
            flyer.transform.position = new Vector3(x, 0f, 0f);
            flyer.AddComponent<SpriteRenderer>().sprite = Sprite.Create(null, new Rect(0f, 0f, 16f, 16f), Vector2.zero);
            Set(flyer.AddComponent<DestroyOutsideLayoutBehaviour>(), "_worldObjectToDestroy", flyer.AddComponent<WorldObject>());
            flyer.SetActive(true);
            return flyer;
        }
        // The flyer at 0 starts on screen and is removed after it moves to -12. The one at 12
        // starts off screen and is still there after the same steps.
        var leaving = Flyer(0f);
        var coming = Flyer(12f);
        EngineLoop.Step();
        leaving.transform.position = new Vector3(-12f, 0f, 0f);
        EngineLoop.Step();
        EngineLoop.Step();
        Assert.True(leaving == null);
        Assert.True(coming != null);

        var boss = new GameObject("Boss");
        new GameObject("Arm").transform.SetParent(boss.transform);
        var solid = boss.AddComponent<SolidCollisionBehaviour>();
        // Turning the solid state on moves the child Arm to EnemySolid as well. Turning it off
        // puts the root back on Enemy.
        solid.ChangeSolidCollisionState(true);
        Assert.Equal(GameLayout.EnemySolid, boss.transform.GetChild(0).gameObject.layer);
        solid.ChangeSolidCollisionState(false);
        Assert.Equal(GameLayout.Enemy, boss.layer);
    }
}
