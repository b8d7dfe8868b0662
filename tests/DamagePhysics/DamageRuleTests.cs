/*
 * Checks the rules DamageableBehaviour.ProcessDamageLogic applies before a hit counts, how trigger
 * damage repeats only on a new entry, and how a focus is undone when its coroutine is cut short.
 * Each test drives its target directly or through the engine loop and reads Hp, the boolean result
 * and event counts.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static HeroLayout;

public class DamageRuleTests : Host
{
    [Fact]
    public void HitsAreCappedHeldBackFromTheSameSourceAndRefusedWhileImmortalOrVetoed()
    {
        var target = Target("Golem", Vector3.zero, 10);
        // The cap is 2 per hit, with a 1 s hold on repeat hits from one source. The 5-point rock
        // hit costs 2 (10 to 8) and an immediate second rock hit is refused. A sourceless hit
        // still lands (7), and after 1 s the rock lands again (6).
        Set(Set(target, "_maxHitDamage", 2), "_sameSourceDamageDelay", 1f);
        var tried = 0;
        target.OnTryDamageTaken.Register(i => tried++);
        var rock = new GameObject("Rock");

        Assert.True(target.ProcessDamageLogic(DamageInfo.CreateDamageInfo(5, rock, rock)));
        Assert.Equal(8, target.Hp);
        Assert.False(target.ProcessDamageLogic(DamageInfo.CreateDamageInfo(1, rock, rock)));
        Assert.True(target.ProcessDamageLogic(DamageInfo.CreateDamageInfo(1)));
        EngineLoop.Run(1f);
        Assert.True(target.ProcessDamageLogic(DamageInfo.CreateDamageInfo(1, rock, rock)));
        Assert.Equal(6, target.Hp);

        target.SetImmortality(true);
        Assert.False(target.ProcessDamageLogic(DamageInfo.CreateDamageInfo(1)));
        target.SetImmortality(false);
        target.SetCustomCanTakeDamage(info => info.AttackType == AttackType.Player);
        Assert.False(target.ProcessDamageLogic(DamageInfo.CreateDamageInfo(1)));
        Assert.Equal(6, target.Hp);
        // Six calls were made and OnTryDamageTaken counted all six, so it is raised for refused
        // attempts too, immortal and vetoed ones included.
        Assert.Equal(6, tried);

        int healed = 0, died = 0;
        target.OnHeal.Register(h => healed = h);
        target.OnDie.Register(i => died++);
        // Healing 9 from 6 stops at the maximum of 10, and OnHeal reports the 4 points actually
        // restored.
        target.Heal(9);
        Assert.Equal(10, target.Hp);
        Assert.Equal(4, healed);
        target.ForceDie();
        Assert.True(target.IsDie);
        Assert.Equal(1, died);
        // This hit has the Player type that the custom check allows, so its refusal comes from the
        // target being dead.
        Assert.False(target.ProcessDamageLogic(DamageInfo.CreateDamageInfo(1, null, null, AttackType.Player)));
    }

    [Fact]
    public void TriggersHitOncePerEntryAndOnlyWhatTheirMaskAndSwitchesAllow()
    {
        var target = Target("Slime", Vector3.zero, 10);
        var trigger = Circle<DamageCircleTrigger>("Fire", Vector3.zero, 0.5f, Mask(GameLayout.Enemy));
        // A 0.5 s overlap costs only 1 point. Leaving and coming back costs another, and switching
        // the trigger off and on counts as a fresh entry too.
        EngineLoop.Run(0.5f);
        Assert.Equal(9, target.Hp);
        target.transform.position = new Vector3(3f, 0f, 0f);
        EngineLoop.Run(0.05f);
        target.transform.position = Vector3.zero;
        EngineLoop.Run(0.05f);
        Assert.Equal(8, target.Hp);
        trigger.gameObject.SetActive(false);
        trigger.gameObject.SetActive(true);
        EngineLoop.Run(0.05f);
        Assert.Equal(7, target.Hp);

        var thorns = Circle<DamageOnTriggerBehaviour>("Thorns", new Vector3(5f, 0f, 0f), 0.3f, 0);
        thorns.gameObject.layer = GameLayout.Enemy;
        // SetDamageActive is never called on these thorns, so the hero standing on them keeps all
        // 3 Hp.
        Set(thorns, "_dmg", 1);
        var heroHp = Target("Hero", new Vector3(5f, 0f, 0f), 3, GameLayout.Hero);
        Set(heroHp.gameObject.AddComponent<HeroContactController>(), "_layer", Mask(GameLayout.Enemy));
        var rock = new GameObject("Rock");
        rock.transform.position = new Vector3(0f, -2f, 0f);
        rock.AddComponent<Rigidbody2D>().velocity = Vector2.down * 5f;
        rock.AddComponent<CircleCollider2D>().radius = 0.2f;
        // The rock damages only the Enemy layer, so landing on the Background floor leaves the
        // floor at 3.
        var falling = Set(rock.AddComponent<DamageOnCollisionBehaviour>(), "_layerToDoDamage", Mask(GameLayout.Enemy));
        Set(falling, "_damage", 1);
        falling.SetDamageActive(true);
        var floor = Target("Floor", new Vector3(0f, -3f, 0f), 3, GameLayout.Background);
        EngineLoop.Run(0.5f);
        Assert.Equal(3, heroHp.Hp);
        Assert.Equal(3, floor.Hp);
    }

    [Fact]
    public void AFocusCutShortBySkippingTheRoutineLetsTimeRunAgain()
    {
        var camera = GameLayout.MainCamera();
        var focus = Loader.Asset<FocusObjectGameEvent>();
        // Execute sets the time scale to 0 and the camera size to 0.5 at once, as
        // AShockwaveCentresOnItsObjectAndAFocusStopsTimeOnTheHitThenLetsGo shows. Here the routine
        // is stopped after one step, and Skip must still bring both back to 1 and 5.
        focus.SetDamage(DamageInfo.CreateDamageInfo(1));
        var routine = Make<CoroutineHolder>("BossRoutine");
        routine.StartCoroutine(focus.Execute(null));
        EngineLoop.Step();

        routine.StopAllCoroutines();
        focus.Skip(null);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(5f, camera.orthographicSize);
    }
}
