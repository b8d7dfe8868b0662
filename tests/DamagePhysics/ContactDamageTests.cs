/*
 * Builds small scenes in which damage reaches objects through triggers, contacts, collisions and
 * strikes, then runs the engine loop and checks the hit points left and the events raised. The
 * first test puts each damage source beside targets on layers it should or should not hit, so most
 * assertions pair a hit with a miss. The second wires four responders to one
 * StrikeBehaviour.OnStrike and checks the damage, the pushes on both sides and the attack-type
 * event after a single hero attack.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static HeroLayout;

public class ContactDamageTests : Host
{
    private static HeroController NewHero()
    {
        // One step of the loop runs before the hero is returned, so each test starts from a hero
        // that has gone through a frame.
        GameLayout.MainCamera();
        var hero = GameLayout.HeroObject();
        EngineLoop.Step();
        return hero;
    }

    [Fact]
    public void DamageTriggersContactsAndCollisionsEachDamageWhatTheyTouch()
    {
        var hero = NewHero();
        // The laser box and Boxed share x = -3. The coin sits 0.2 above, still inside the 1 by 1
        // box, but on the Pickup layer, which the Enemy mask leaves out, so its Hp must stay 3.
        var boxed = Target("Boxed", new Vector3(-3f, 0f, 0f), 3);
        var pickup = Target("Coin", new Vector3(-3f, 0.2f, 0f), 3, GameLayout.Pickup);
        var circled = Target("Circled", new Vector3(3f, 0f, 0f), 3);
        var box = new GameObject("Laser");
        box.transform.position = new Vector3(-3f, 0f, 0f);
        box.AddComponent<BoxCollider2D>().size = Vector2.one;
        Set(box.AddComponent<DamageBoxTrigger>(), "_layer", Mask(GameLayout.Enemy));
        // The blast circle at x = 3 deals 2, taking Circled from 3 to 1. The box has no damage set
        // and takes Boxed only from 3 to 2, although the overlap lasts the whole 0.5 s run.
        Set(Circle<DamageCircleTrigger>("Blast", new Vector3(3f, 0f, 0f), 0.5f, Mask(GameLayout.Enemy)), "_damage", 2);

        var contact = Circle<DamageOnTriggerBehaviour>("Thorns", new Vector3(0f, 0.4f, 0f), 0.2f, 0);
        contact.gameObject.layer = GameLayout.Enemy;
        // The thorns sit 0.4 above the hero with radius 0.2 and deal 1 from the Enemy layer, which
        // is the layer the hero's contact controller is given below.
        Set(contact, "_dmg", 1).SetDamageActive(true);
        Set(hero.gameObject.AddComponent<HeroContactController>(), "_layer", Mask(GameLayout.Enemy));

        var wall = Target("Wall", new Vector3(0f, -3f, 0f), 3, GameLayout.Background);
        var rock = new GameObject("Rock");
        rock.transform.position = new Vector3(0f, -1.5f, 0f);
        // Falling at 5 units per second, the rock covers at least 2.5 units in the 0.5 s run, from
        // y = -1.5 past the wall at y = -3.
        rock.AddComponent<Rigidbody2D>().velocity = Vector2.down * 5f;
        rock.AddComponent<CircleCollider2D>().radius = 0.2f;
        Set(rock.AddComponent<DamageOnCollisionBehaviour>(), "_layerToDoDamage", Mask(GameLayout.Background));
        Set(rock.GetComponent<DamageOnCollisionBehaviour>(), "_damage", 1);
        rock.GetComponent<DamageOnCollisionBehaviour>().SetDamageActive(true);
        var wallHits = new List<DamageInfo>();
        // Recording each DamageInfo lets the test check that a collision hit carries collision
        // data and names the rock as its source.
        wall.OnDamageTaken.Register(wallHits.Add);

        EngineLoop.Run(0.5f);
        Assert.Equal(2, boxed.Hp);
        Assert.Equal(3, pickup.Hp);
        Assert.Equal(1, circled.Hp);
        Assert.Equal(2, hero.GetDamageableBehaviour().Hp);
        Assert.Equal(2, wall.Hp);
        Assert.True(wallHits[0].HaveCollisionInfo);
        Assert.Same(rock, wallHits[0].DamageSource);
    }

    [Fact]
    public void AStrikeDamagesPushesAndRaisesTheEventOfItsAttackType()
    {
        var hero = NewHero();
        var totem = new GameObject("Totem");
        // The totem stays inactive while components are added and their fields are set, so Unity
        // runs their Awake and OnEnable only at activation, with the configured values in place.
        totem.SetActive(false);
        totem.layer = GameLayout.Ball;
        totem.transform.position = new Vector3(0.5f, 0f, 0f);
        totem.AddComponent<Rigidbody2D>().gravityScale = 0f;
        totem.AddComponent<CircleCollider2D>().radius = 0.2f;
        totem.AddComponent<Motor2D>();
        Set(totem.AddComponent<DamageableBehaviour>(), "_maxHp", 3);
        var strike = totem.AddComponent<StrikeBehaviour>();
        totem.AddComponent<TakePushBehaviour>();
        // Strike damage of 2 takes the totem from 3 to 1.
        var damage = Set(totem.AddComponent<TakeDamageOnStrikeBehaviour>(), "_damageCount", 2);
        var pushBody = totem.AddComponent<TakePushOnStrikeBehaviour>();
        // The totem is pushed with force 3 and the striker with force 2, each slowing over 0.5 s.
        // The totem must end past x = 0.8 from its start at 0.5, and the hero behind x = -0.2.
        Set(Set(pushBody, "_pushForce", 3f), "_useCustomDecelerationTime", true);
        Set(pushBody, "_decelerationTime", 0.5f);
        var pushStriker = Set(totem.AddComponent<PushBehaviour>(), "_pushForce", 2f);
        Set(Set(pushStriker, "_useCustomDecelerationTime", true), "_decelerationTime", 0.5f);
        var byType = totem.AddComponent<CondicionalAttackTypeVoidGameEvent>();
        var playerEvent = new CondicionalAttackTypeVoidEvent { AttackType = AttackType.Player, Events = new VoidGameEvent() };
        var otherEvent = new CondicionalAttackTypeVoidEvent { AttackType = AttackType.None, Events = new VoidGameEvent() };
        // The None entry is listed first, so Player firing once while None stays silent shows the
        // match is by the strike's attack type, not by list position.
        Set(byType, "_condicionalAttackTypeEvents", new List<CondicionalAttackTypeVoidEvent> { otherEvent, playerEvent });
        totem.SetActive(true);
        strike.OnStrike.Register(damage.OnStrike);
        strike.OnStrike.Register(pushBody.OnStrike);
        strike.OnStrike.Register(pushStriker.OnStrike);
        strike.OnStrike.Register(byType.TriggerCondicinalAttackTypeEventByStrike);
        int heard = 0, wrongHeard = 0, afterDamage = 0;
        playerEvent.Events.Register(() => heard++);
        otherEvent.Events.Register(() => wrongHeard++);
        // Reading Hp inside OnStrikeEvent gives 1, so this event is raised after the damage has
        // been applied.
        damage.OnStrikeEvent.Register((o, i) => afterDamage = totem.GetComponent<DamageableBehaviour>().Hp);
        EngineLoop.Step();

        hero.Attack();
        EngineLoop.Run(0.3f);
        Assert.Equal(1, totem.GetComponent<DamageableBehaviour>().Hp);
        Assert.Equal(1, afterDamage);
        Assert.True(totem.transform.position.x > 0.8f);
        Assert.True(hero.transform.position.x < -0.2f);
        Assert.Equal(1, heard);
        Assert.Equal(0, wrongHeard);
    }
}
