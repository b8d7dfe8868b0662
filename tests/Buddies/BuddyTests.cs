/*
 * Tests the buddy system around the hero: spawning the saved buddy, upgrading or replacing it from
 * capsules, its attacks in each control mode, taking hits for its owner, the save actions and the
 * catalogue lookups. Buddy and Simple build buddy prefabs, and Owner sets up a story save, a
 * catalogue of those prefabs and a hero whose BuddyController is wired to them. Owner also logs
 * the controller's get, upgrade, release and die events into four id lists. Most tests read the
 * spawned buddy through Current and check animator flags, the save fields and the logged ids.
 * Owner must run before Current, CapsulePrefab or HitHero, because they use the fields it fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine.UI;
using UnityEngine;
using Xunit;
using static Loader;
using Object = UnityEngine.Object;

public class BuddyTests : Host
{
    private ReactiveSavedGame _save;
    private StorySave _story;
    private BuddyDataBase _buddies;
    private HeroController _hero;
    /// <summary>
    /// Each list records buddy ids in the order the controller raised the matching event.
    /// </summary>
    private readonly List<string> _got = new List<string>(), _upgraded = new List<string>(), _released = new List<string>(), _died = new List<string>();

    /// <summary>A buddy prefab as the project builds one: body, motor, HP, profile, the buddy class and its visual.</summary>
    private static T Buddy<T>(string id, BuddyBase next = null, int hp = 1) where T : BuddyBase
    {
        // Every buddy gets a 1 x 0 offset, a 1 s logic interval, a 0.1 s upgrade delay and zero
        // gravity.
        var prefab = EngineLoop.NewPrefab(id, typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(Animator));
        prefab.GetComponent<Rigidbody2D>().gravityScale = 0f;
        Set(prefab.AddComponent<Motor2D>(), "_speed", new Vector2(4f, 4f));
        Set(prefab.AddComponent<DamageableBehaviour>(), "_maxHp", hp);
        var profile = Set(prefab.AddComponent<BuddyProfile>(), "_id", id);
        profile.NextBuddy = next;
        profile.OffSet = new Vector2(1f, 0f);
        // The 1 s interval is the cooldown the attack test measures: no ready event at 0.9 s, one
        // by 1.1 s.
        profile.IntervalLogic = 1f;
        profile.UpgradeDelay = 0.1f;
        var buddy = prefab.AddComponent<T>();
        // Turns on physics when the buddy dies; the death test expects the buddy to drop below its
        // start y.
        Set(buddy, "_usePhysicsWhenDie", true);
        Set(prefab.AddComponent<BuddyVisual>(), "_leaveSpeed", new Vector2(30f, 0f));
        return buddy;
    }

    private static SimpleBuddy Simple(string id, BuddyBase next = null)
    {
        var buddy = Buddy<SimpleBuddy>(id, next);
        var hit = EngineLoop.NewPrefab("BuddyHit", typeof(CircleCollider2D), typeof(DamageCircleTrigger));
        // A simple buddy's routine spawns this damage trigger; the attack test finds it in the
        // scene.
        return Set(buddy, "_routinePrefab", hit.GetComponent<DamageCircleTrigger>());
    }

    /// <summary>A hero with the story save, the buddy catalogue and the given saved buddy and attack control.</summary>
    private HeroController Owner(string savedBuddy, string control = "CHARGE_RACKET", params BuddyBase[] catalogue)
    {
        // The saved buddy UID, rather than the catalogue order, decides which buddy Owner should
        // spawn.
        _save = LevelLayout.StorySave(Asset<GameLevelInformation>());
        _save.Value.TryGetCurrentStorySave(out _story);
        _story.Player1Infos.Buddy.BuddyUID = savedBuddy;
        // Each catalogue prefab becomes one BuddyInformation entry, so a level 2 prefab has to be
        // listed on its own to be found by id.
        _buddies = Asset<BuddyDataBase>(("Buddies", catalogue.Select(b => new BuddyInformation { InGamePrefab = b }).ToArray()), ("CurrentSave", _save));
        GameLayout.MainCamera();
        _hero = GameLayout.HeroObject();
        var owner = _hero.BuddyController;
        Set(owner, "_save", _save);
        Set(owner, "_buddies", _buddies);
        Set(owner, "_player1HasBuddy", Asset<GameCondition>());
        // Parses the control name into whatever enum type the field holds, so tests can pass names
        // such as AUTO_ATTACK or CUSTOM_BUTTOM.
        Set(owner, "_buddyAttackControlType", Enum.Parse(Get(owner, "_buddyAttackControlType").GetType(), control));
        owner.OnBuddyGet.Register(b => _got.Add(b.Profile.Id));
        owner.OnBuddyUpgrade.Register(b => _upgraded.Add(b.Profile.Id));
        owner.OnBuddyRelease.Register(b => _released.Add(b.Profile.Id));
        owner.OnBuddyDie.Register(b => _died.Add(b.Profile.Id));
        // Gives the controller 0.1 s to spawn the saved buddy before the test reads Current.
        EngineLoop.Run(0.1f);
        return _hero;
    }


    private BuddyBase Current => (BuddyBase)_hero.Profile.CurrentBuddy;

    /// <summary>
    /// The capsule lies on the Pickup layer at the origin, where the hero can collect it.
    /// </summary>
    private BuddyCapsule CapsulePrefab()
    {
        var prefab = EngineLoop.NewPrefab("BuddyCapsule", typeof(BoxCollider2D));
        prefab.layer = GameLayout.Pickup;
        return Set(Set(prefab.AddComponent<BuddyCapsule>(), "_type", CollectableType.BuddyCapsule), "_buddies", _buddies);
    }

    [Fact]
    public void OwnerSpawnsTheSavedBuddyUpgradesASameFamilyCatchAndReleasesItForAnotherFamily()
    {
        var lvl2 = Simple("buddy01lvl02");
        // lvl2 is both the next buddy of buddy01lvl01 and a catalogue entry of its own.
        Owner("buddy01lvl01", "CHARGE_RACKET", Simple("buddy01lvl01", lvl2), lvl2, Simple("buddy02lvl01"));
        var first = Current;
        Assert.Equal("buddy01lvl01", first.Profile.Id);
        Assert.Equal(new Vector3(-1f, 0f, 0f), first.transform.position);

        // With the current buddy's own id open, the capsule upgrades the buddy to its NextBuddy.
        _story.AddOpenBuddy("buddy01lvl01");
        Object.Instantiate(CapsulePrefab());
        EngineLoop.Run(0.1f);
        Assert.Equal("buddy01lvl02", Current.Profile.Id);
        // Unity's overloaded == reports a destroyed object as null, so this checks that the old
        // level was removed.
        Assert.True(first == null);
        Assert.Equal(new[] { "buddy01lvl02" }, _upgraded);

        var upgraded = Current;
        // Clearing the open list leaves buddy02lvl01 as the only open buddy, so the next capsule
        // brings a buddy of another family.
        _story.OpenBuddies.Clear();
        _story.AddOpenBuddy("buddy02lvl01");
        Object.Instantiate(CapsulePrefab(), new Vector3(0.2f, 0f, 0f), Quaternion.identity);
        EngineLoop.Run(0.1f);
        Assert.Equal("buddy02lvl01", Current.Profile.Id);
        // A buddy of another family releases the current one; only the upgraded buddy appears
        // here, not buddy01lvl01.
        Assert.Equal(new[] { "buddy01lvl02" }, _released);
        Assert.True(upgraded.GetComponent<Animator>().GetBool("Release"));
        Assert.Equal("buddy02lvl01", _story.Player1Infos.Buddy.BuddyUID);
        Assert.True(((GameCondition)Get(_hero.BuddyController, "_player1HasBuddy")).Completed.Value);
        // The released buddy leaves at speed 30 and should be gone within 1 s.
        EngineLoop.Run(1f);
        Assert.True(upgraded == null);
        // Upgrades go to _upgraded instead, so buddy01lvl02 is missing from this list.
        Assert.Equal(new[] { "buddy01lvl01", "buddy02lvl01" }, _got);
    }

    [Fact]
    public void SimpleBuddyFollowsAttacksOnAChargeReleaseAndIsReadyAgainAfterItsCooldown()
    {
        Owner("buddy01lvl01", "CHARGE_RACKET", Simple("buddy01lvl01"));
        var buddy = Current;
        int ready = 0;
        _hero.BuddyController.OnBuddyReadyToAtk.Register(b => ready++);
        ((ChargeConfig)Get(_hero.ChargeBehaviour, "_config")).Levels.Add(new ChargeConfig.ChargeLevel { Modifier = 1, SpeedModifier = 1f });

        // Moving the hero makes the buddy follow from its offset; the test expects it to still be
        // 1.5 to 1.9 units from (1, 1) after 1.5 s.
        _hero.transform.position = new Vector3(2f, 1f, 0f);
        EngineLoop.Run(1.5f);
        Assert.InRange(Vector2.Distance(buddy.transform.position, new Vector2(1f, 1f)), 1.5f, 1.9f);

        // Holding Attack for 0.2 s and then releasing is the charge release that CHARGE_RACKET
        // mode answers.
        HostDevice.PressAction(GameInput.Instance.InputP1, "Attack");
        EngineLoop.Run(0.2f);
        HostDevice.ReleaseAction(GameInput.Instance.InputP1, "Attack");
        EngineLoop.Step();
        Assert.True(buddy.GetComponent<Animator>().GetBool("Attack"));
        // The attack animation only sets its flag, so the test runs the buddy's logic step itself.
        buddy._DoLogic();
        var hit = Object.FindObjectOfType<DamageCircleTrigger>();
        // The hit is credited to the hero and not the buddy, and it spawns at the buddy's
        // position.
        Assert.Same(_hero.gameObject, hit.From());
        Assert.Equal(buddy.transform.position, hit.transform.position);

        // 0.9 s after the attack is still inside the 1 s interval, while 0.9 + 0.2 = 1.1 s is past
        // it.
        EngineLoop.Run(0.9f);
        Assert.Equal(0, ready);
        EngineLoop.Run(0.2f);
        Assert.Equal(1, ready);
    }

    [Fact]
    public void SavedShooterBuddyOnAutoAttackFiresItsFan()
    {
        var shooter = Buddy<ShooterBuddy>("buddy02lvl01");
        Set(shooter, "_bullet", BulletsLayout.Spawner(BulletsLayout.Bullet<BulletBasic>()));
        Set(shooter, "_shotPivot", shooter.transform);
        Set(shooter, "_bulletAmount", 3);
        // Three bullets from -30 in 30 degree steps should fly at -30, 0 and 30 degrees.
        Set(shooter, "_startAngle", -30f);
        Set(shooter, "_deltaAngle", 30f);
        Set(shooter, "_bulletLayerOnShot", (LayerMask)(1 << GameLayout.Ball));
        // AUTO_ATTACK needs no input; 0.1 s after spawning the buddy already shows its attack
        // flag.
        Owner("buddy02lvl01", "AUTO_ATTACK", shooter);
        var buddy = Current;
        EngineLoop.Run(0.1f);

        Assert.True(buddy.GetComponent<Animator>().GetBool("Attack"));
        buddy._DoLogic();
        var bullets = BulletsLayout.Alive<BulletBasic>();
        // The angles are sorted because the bullets may be found in any order.
        Assert.Equal(new[] { -30f, 0f, 30f }, bullets.Select(b => BulletsLayout.Angle(b.GetComponent<Rigidbody2D>().velocity)).OrderBy(a => a));
        Assert.All(bullets, b => Assert.Equal(GameLayout.Ball, b.gameObject.layer));
    }

    /// <summary>
    /// Deals 1 damage from a fresh Enemy object, so the hit has a source.
    /// </summary>
    private void HitHero() => _hero.GetDamageableBehaviour().ProcessDamageLogic(DamageInfo.CreateDamageInfo(1, new GameObject("Enemy")));

    [Fact]
    public void ProtectBuddyDashesToTheOwnerOnTheBuddyButtonAndItsShieldTakesTheHits()
    {
        var protect = Buddy<ProtectBuddy>("buddy03lvl01");
        var shield = EngineLoop.NewPrefab("Shield", typeof(WorldObject), typeof(PinBehaviour));
        Set(shield.AddComponent<DamageableBehaviour>(), "_maxHp", 2);
        Set(protect, "_shieldSpawnSource", BulletsLayout.Source(shield));
        // CUSTOM_BUTTOM is the enum name as the code spells it; in this mode the Buddy button
        // triggers the buddy.
        Owner("buddy03lvl01", "CUSTOM_BUTTOM", protect);
        var buddy = (ProtectBuddy)Current;

        HostDevice.PressAction(GameInput.Instance.InputP1, "Buddy");
        EngineLoop.Run(0.5f);
        Assert.True(_hero.Visual.GetComponent<Animator>().GetBool("BuddyActivate"));
        // After 0.5 s the protect buddy is expected at x = -0.32.
        Assert.Equal(new Vector2(-0.32f, 0f), (Vector2)buddy.transform.position);
        Assert.True(buddy.GetComponent<Animator>().GetBool("Attack"));
        buddy._DoLogic();
        Assert.True(buddy.ShieldIsSpawned);

        // The spawned shield absorbs the hit, so the hero stays at 3 hp and the shield drops from
        // 2 to 1.
        HitHero();
        Assert.Equal(3, _hero.GetDamageableBehaviour().Hp);
        Assert.Equal(1, Object.FindObjectsOfType<DamageableBehaviour>().Single(d => d.name.StartsWith("Shield")).Hp);
    }

    [Fact]
    public void BuddyTakesTheOwnersHitAndItsDeathClearsItFromTheSave()
    {
        Owner("buddy01lvl01", "CHARGE_RACKET", Simple("buddy01lvl01"));
        var buddy = Current;
        var start = buddy.transform.position;

        // The 1 hp buddy takes the hit in place of the hero and dies within the 2 s run.
        HitHero();
        EngineLoop.Run(2f);

        Assert.Equal(3, _hero.GetDamageableBehaviour().Hp);
        Assert.Equal(new[] { "buddy01lvl01" }, _died);
        Assert.Null(_hero.Profile.CurrentBuddy);
        // A dead buddy is removed from the save as an empty UID and clears the has-buddy
        // condition.
        Assert.Equal("", _story.Player1Infos.Buddy.BuddyUID);
        Assert.False(((GameCondition)Get(_hero.BuddyController, "_player1HasBuddy")).Completed.Value);
        Assert.True(buddy.GetComponent<Animator>().GetBool("Death"));
        Assert.True(buddy.transform.position.y < start.y);

        // With no buddy left, the next hit reaches the hero.
        HitHero();
        Assert.Equal(2, _hero.GetDamageableBehaviour().Hp);
    }

    [Fact]
    public void SaveActionsChangeOpenAndReadyTheBuddyAndTheAssistPickerChoosesIt()
    {
        Owner("buddy01lvl01", "CHARGE_RACKET", Simple("buddy01lvl01"), Simple("buddy02lvl01"));
        var change = (ChangeBuddyAction)Get(_hero.BuddyController, "_changeBuddyAction");
        // The change action is pointed at this test's save and catalogue, so its writes land in
        // _story.
        Set(Set(change, "_saveGame", _save), "_buddies", _buddies).SetPlayer(true);
        var first = Current;

        // Changing the buddy rewrites the saved UID and replaces the spawned buddy within one
        // step.
        change.SetBuddyAndTrigger("buddy02lvl01");
        EngineLoop.Step();
        Assert.Equal("buddy02lvl01", _story.Player1Infos.Buddy.BuddyUID);
        Assert.Equal("buddy02lvl01", Current.Profile.Id);
        Assert.True(first == null);

        var open = Asset<OpenBuddyAction>(("_saveGame", _save), ("_buddies", _buddies));
        open.SetBuddyAndTrigger("buddy02lvl01");
        // An id missing from the catalogue should add nothing to the open list.
        open.SetBuddyAndTrigger("nobody");
        Assert.Equal(new[] { "buddy02lvl01" }, _story.OpenBuddies.Select(b => b.BuddyUID));

        int ready = 0;
        _hero.BuddyController.OnBuddyReadyToAtk.Register(b => ready++);
        // After an attack starts its cooldown, the force action should raise the ready event once
        // without waiting.
        Current.TryAttack();
        Asset<ForceBuddyReadyToAtkAction>().SelfTrigger();
        Assert.Equal(1, ready);

        // The assist picker: a slider step down picks the previous buddy of its list for player 1.
        var slider = Make<Slider>();
        var steps = Scene<SliderToButtonHelper>(("_slider", slider));
        // The content list holds an empty entry at index 0, then buddy01lvl01 with sprite b1, then
        // buddy02lvl01.
        var picker = Scene<BuddyAssistMode>(("action", change), ("savedGame", _save), ("buddyImage", Make<Image>()), ("text", Make<Text>()),
            ("_assistModeEnabled", Asset<BoolReactiveScriptable>(("_defaultValue", true))), ("_slider", steps),
            ("content", new List<BuddyContent> { new BuddyContent(), new BuddyContent { id = "buddy01lvl01", sprite = new Sprite { name = "b1" } },
                new BuddyContent { id = "buddy02lvl01" } }));
        ((UnityEngine.Events.UnityEvent)steps.OnDecrease.GetUnityEvent()).AddListener(() =>
        {
            picker.DowngradeIndex();
            picker.SetNewBuddy();
        });
        // Sets the picker to the current buddy, buddy02lvl01, so one step down reaches
        // buddy01lvl01.
        picker.SetCurrentBuddy();
        slider.value = 1f;
        EngineLoop.Step();
        // The picker changes the real buddy through the change action and shows that entry's
        // sprite.
        Assert.Equal("buddy01lvl01", Current.Profile.Id);
        Assert.Equal("b1", picker.buddyImage.sprite.name);
    }

    [Fact]
    public void CatalogueFindsBuddiesByIdCountsTheOpenOnesAndOrbsCountTheCompletedOrbMissions()
    {
        var mapBuddy = EngineLoop.NewPrefab("MapBuddy01").AddComponent<MapBuddy>();
        var simple = Simple("buddy01lvl01");
        var shooter = Buddy<ShooterBuddy>("buddy02lvl01");
        var level = Asset<GameLevelInformation>();
        var save = LevelLayout.StorySave(level);
        save.Value.TryGetCurrentStorySave(out var story);
        var buddies = Asset<BuddyDataBase>(("CurrentSave", save), ("Buddies", new[]
        {
            new BuddyInformation { InGamePrefab = simple, MapPrefab = mapBuddy }, new BuddyInformation { InGamePrefab = shooter }
        }));

        // Id lookup ignores case, since the upper-case id still finds the prefab.
        Assert.Same(simple, buddies.GetInGameBuddyById("BUDDY01LVL01"));
        Assert.Same(mapBuddy, buddies.GetMapBuddyById("buddy01lvl01"));
        Assert.Null(buddies.GetInGameBuddyById("buddy09lvl01"));
        Assert.False(buddies.AnyBuddyUnlocked);
        // With no open buddies, the random pick returns null and AnyBuddyUnlocked is false.
        Assert.Null(buddies.GetRandomInGameOpenBuddy());
        story.AddOpenBuddy("buddy02lvl01");
        Assert.Equal(1, buddies.CurrentBuddiesCount);
        Assert.True(buddies.IsBuddyOpen("buddy02lvl01"));
        Assert.Same(shooter, buddies.GetRandomInGameOpenBuddy());

        MissionDefinition orb = Asset<MissionDefinition>(), orb2 = Asset<MissionDefinition>(), noOrb = Asset<MissionDefinition>(("GiveOrbs", false));
        level.Missions = new[] { orb, orb2, noOrb };
        // The save marks one orb mission and the no-orb mission as completed, and leaves orb2
        // open.
        story.SavedLevels.Add(new SavedGameLevel { LevelUID = level.UID, Missions = new[] { orb, noOrb }.Select(m => new SavedMission { MissionUID = m.UID, Completed = true }).ToList() });
        var orbs = Asset<UpdateOrbsValue>(("MaxOrbs", Asset<IntReactiveScriptable>()), ("CurrentOrbs", Asset<IntReactiveScriptable>()),
            ("CurrentOrbsPercent", Asset<FloatReactiveScriptable>()), ("Save", save), ("LevelDataBase", Asset<LevelDataBase>(("Levels", new[] { level }))),
            ("MissionDataBase", Asset<MissionDataBase>(("Missions", level.Missions))));
        orbs.UpdateOrbsValuesFromCurrentSave();
        // Two of the three missions give orbs, so the max is 2; only orb counts as completed, so
        // current is 1 and the percent is 1 / 2 = 50.
        Assert.Equal((2, 1, 50f), (orbs.MaxOrbs.Value, orbs.CurrentOrbs.Value, orbs.CurrentOrbsPercent.Value));
    }

    [Fact]
    public void AutoAttackBuddyKeepsAttackingAfterAnUpgrade()
    {
        var lvl2 = Simple("buddy01lvl02");
        Owner("buddy01lvl01", "AUTO_ATTACK", Simple("buddy01lvl01", lvl2), lvl2);
        // Runs one attack before the upgrade so that the cooldown is running when the buddy
        // changes.
        Current._DoLogic();
        _story.AddOpenBuddy("buddy01lvl01");
        Object.Instantiate(CapsulePrefab());
        EngineLoop.Run(0.1f);
        var upgraded = Current;
        Assert.Equal("buddy01lvl02", upgraded.Profile.Id);

        // 1.2 s is more than the 1 s interval, so the new level should already have attacked
        // again.
        EngineLoop.Run(1.2f);
        Assert.True(upgraded.GetComponent<Animator>().GetBool("Attack"));
    }

    [Fact]
    public void RacketModeBuddyAttacksWithTheHerosSwing()
    {
        Owner("buddy01lvl01", "RACKET", Simple("buddy01lvl01"));
        // In RACKET mode the hero's own swing makes the buddy attack.
        _hero.Attack();
        EngineLoop.Step();
        Assert.True(Current.GetComponent<Animator>().GetBool("Attack"));
        Assert.True(_hero.Visual.GetComponent<Animator>().GetBool("BuddyActivate"));
    }
}
