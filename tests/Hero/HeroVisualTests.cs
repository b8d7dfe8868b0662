/*
 * Checks visual components against the objects they follow. HeroVisual is read through animator
 * parameters, body scale and motor speed during a left dash and a hit. CharacterVisual follows a
 * hand-built enemy's speed parameter, hit flash and death. RacketVisual and KickUpsCountBehaviour
 * show the racket animation, a hit effect and a count popup. Scenes are assembled from GameObjects
 * kept inactive until their components and fields are wired.
 */
using Rewired;
using UnityEngine;
using Xunit;

public class HeroVisualTests : Host
{
    /// <summary>
    /// A material with no shader that only holds _FlashAmount at 0, so the flash can be read back
    /// as a number.
    /// </summary>
    private static Material FlashMaterial()
    {
        var material = new Material((Shader)null);
        material.SetFloat("_FlashAmount", 0f);
        return material;
    }

    [Fact]
    public void HeroVisualSetsTheAnimatorFromTheHerosMoveDashAndHits()
    {
        GameLayout.MainCamera();
        var hero = GameLayout.HeroObject();
        var animator = hero.Visual.GetComponent<Animator>();
        // Uses the INCREASE_VELOCITY dash type and wires the dash events to the visual by hand.
        Set(hero.Dash, "_dashType", DashBehaviour.DashBehaviourType.INCREASE_VELOCITY);
        hero.Dash.OnDash.Register(hero.Visual.OnDash);
        hero.Dash.OnDashFinish.Register(hero.Visual.OnDashFinish);
        EngineLoop.Step();

        HostDevice.PressAction(GameInput.Instance.InputP1, "MoveHorizontal", -1f);
        HostDevice.PressAction(GameInput.Instance.InputP1, "Dash");
        EngineLoop.Run(0.1f);
        // Moving left with dash held gives xSpeed -10 and ySpeed 0; the dash halves the hero's
        // scale and raises motor speed to (3, 3).
        Assert.Equal(-10, animator.GetInteger("xSpeed"));
        Assert.Equal(0, animator.GetInteger("ySpeed"));
        Assert.True(animator.GetBool("Dash"));
        Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), hero.transform.localScale);
        Assert.Equal(new Vector2(3f, 3f), hero.GetMotor().GetSpeed());

        HostDevice.ReleaseAction(GameInput.Instance.InputP1, "Dash");
        EngineLoop.Run(0.1f);
        Assert.False(animator.GetBool("Dash"));
        // Releasing dash clears the flag and restores full scale.
        Assert.Equal(Vector3.one, hero.transform.localScale);

        hero.GetDamageableBehaviour().ProcessDamageLogic(DamageInfo.CreateDamageInfo(1));
        Assert.True(animator.GetBool("Hurt"));
        // A hit sets Hurt and NoAttack; NoAttack clears once 1.1 s have passed.
        Assert.True(animator.GetBool("NoAttack"));
        EngineLoop.Run(1.1f);
        Assert.False(animator.GetBool("NoAttack"));
    }

    [Fact]
    public void CharacterRacketAndKickUpVisualsFollowTheirObjectsEvents()
    {
        GameLayout.MainCamera();
        HeroLayout.Enemies();
        var enemy = new GameObject("Walker");
        enemy.SetActive(false);
        enemy.AddComponent<Rigidbody2D>().gravityScale = 0f;
        Set(enemy.AddComponent<Motor2D>(), "_speed", new Vector2(2f, 2f));
        Set(enemy.AddComponent<DamageableBehaviour>(), "_maxHp", 2);
        var character = enemy.AddComponent<EnemyBase>();
        var sprite = new GameObject("Sprite");
        sprite.transform.SetParent(enemy.transform, false);
        sprite.AddComponent<SpriteRenderer>().sharedMaterial = FlashMaterial();
        var controller = new RuntimeAnimatorController();
        controller.Parameters.Add(new AnimatorControllerParameter { name = "Speed", type = AnimatorControllerParameterType.Int });
        controller.Parameters.Add(new AnimatorControllerParameter { name = "Death", type = AnimatorControllerParameterType.Bool });
        var enemyAnimator = sprite.AddComponent<Animator>();
        enemyAnimator.runtimeAnimatorController = controller;
        Set(sprite.AddComponent<CharacterVisual>(), "_myObject", character);
        enemy.SetActive(true);

        character.Motor.Move(Vector2.right);
        EngineLoop.Step();
        character.Motor.Move(Vector2.right);
        // After a move on each side of a step, the Speed parameter reads 20 for this (2, 2) motor.
        Assert.Equal(20, enemyAnimator.GetInteger("Speed"));
        character.GetDamageableBehaviour().ProcessDamageLogic(DamageInfo.CreateDamageInfo(1));
        // Reading material gives the renderer's own instance, the one the flash writes to.
        var flash = sprite.GetComponent<SpriteRenderer>().material;
        // The first of two hits sets the flash to 1 and 0.15 s later it is back at 0; the second
        // hit kills and sets Death.
        Assert.Equal(1f, flash.GetFloat("_FlashAmount"));
        EngineLoop.Run(0.15f);
        Assert.Equal(0f, flash.GetFloat("_FlashAmount"));
        character.GetDamageableBehaviour().ProcessDamageLogic(DamageInfo.CreateDamageInfo(1));
        Assert.True(enemyAnimator.GetBool("Death"));

        var hero = GameLayout.HeroObject();
        var racket = hero.Racket.gameObject;
        // The racket is deactivated while its visual parts are added and reactivated after wiring.
        racket.SetActive(false);
        racket.AddComponent<SpriteRenderer>();
        var racketAnimator = racket.AddComponent<Animator>();
        var racketVisual = racket.AddComponent<RacketVisual>();
        Set(racketVisual, "_racketBehaviour", hero.Racket);
        Set(racketVisual, "_defaultEffect", EngineLoop.NewPrefab("Spark"));
        racket.SetActive(true);
        var number = EngineLoop.NewPrefab("Number", typeof(TextMesh), typeof(PixelTextMesh));
        var kickUps = Make<KickUpsCountBehaviour>();
        Set(kickUps, "_pixelTextPivor", kickUps.transform);
        // The popup spawner is a SingleSpawnSource built with its _prefab field set to the number
        // prefab.
        Set(kickUps, "_pixelTextSpawn", Loader.Asset<SingleSpawnSource>(("_prefab", number)));
        int shownCount = 0;
        kickUps.OnKickUpsCountChange.Register(c => shownCount = c);
        var ball = GameLayout.StrikeableBall(new Vector3(0.5f, 0.3f, 0f), Vector2.zero);
        ball.OnStrike.Register((o, i) => kickUps.IncrementKickUpCount());
        EngineLoop.Step();

        hero.Attack();
        Assert.True(racketAnimator.GetBool("Racket"));
        var spark = GameObject.Find("Spark(Clone)");
        // The spark appears at (0.5, 0, 0), not at the ball's 0.3 height, and the first strike
        // shows no number yet.
        Assert.Equal(new Vector3(0.5f, 0f, 0f), spark.transform.position);
        Assert.Null(GameObject.Find("Number(Clone)"));
        ball.Body.velocity = Vector2.zero;
        // The ball is stopped and put back in reach, then 0.4 s pass before the second swing.
        ball.transform.position = new Vector3(0.5f, 0.3f, 0f);
        EngineLoop.Run(0.4f);
        hero.Attack();
        Assert.Equal(2, shownCount);
        // The second strike brings the count to 2 and spawns one number popup showing "2".
        Assert.Equal("2", GameObject.Find("Number(Clone)").GetComponent<TextMesh>().text);
    }
}
