/*
 * Checks the hero's power-up manager: capsules are spawned in the scene with a chosen power-up id,
 * the loop runs briefly so the hero picks them up, and the tests assert the held slot, the effects
 * and their end. NewHero must run first; it records the id of each power-up used in _used and,
 * through a listener added at use time, the id of each one that finishes in _finished. Power-ups
 * made with autoConsume take effect on pickup, while the others wait in the slot for the "PowerUp"
 * input action.
 */
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;
using Xunit;
using static Loader;

public class PowerUpTests : Host
{
    private HeroController _hero;
    private readonly List<string> _used = new List<string>(), _finished = new List<string>();

    private HeroController NewHero()
    {
        GameLayout.MainCamera();
        _hero = GameLayout.HeroObject();
        Set(_hero.PupManager, "_pivot", _hero.transform);
        // The finish listener is registered inside the use listener, so only power-ups that were
        // used can show up in _finished.
        _hero.PupManager.OnPowerupUse.Register(p =>
        {
            _used.Add(p.Id);
            p.OnPowerupFinished.Register(f => _finished.Add(f.Id));
        });
        EngineLoop.Step();
        return _hero;
    }

    private static T PowerUp<T>(string id, float duration, bool autoConsume = false) where T : PowerUp
    {
        var powerUp = EngineLoop.NewPrefab(id).AddComponent<T>();
        Set(powerUp, "_id", id);
        Set(powerUp, "_duration", duration);
        powerUp._autoConsume = autoConsume;
        return powerUp;
    }

    /// <summary>A capsule prefab on the Pickup layer whose animator has one state per power-up it may hold.</summary>
    private static PowerUpCapsule Capsule(params PowerUp[] powerUps)
    {
        // The animator gets one clip named after each power-up id, so the capsule's animator state
        // can be checked by id as the first test does with IsName("big").
        var prefab = EngineLoop.NewPrefab("Capsule", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Animator));
        prefab.layer = GameLayout.Pickup;
        prefab.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
        {
            animationClips = powerUps.Select(p => new AnimationClip { name = p.Id }).ToArray()
        };
        var capsule = Set(prefab.AddComponent<PowerUpCapsule>(), "_type", CollectableType.PowerUp);
        // Each entry's StateName equals its power-up id, matching the clip names above.
        Set(capsule, "_powerUps", powerUps.Select(p => new PowerUpCapsule.PowerUpCapsuleEntry { StateName = p.Id, PowerUp = p }).ToArray());
        return capsule;
    }

    private static void Drop(PowerUpCapsule capsule, string id, Vector3 at = default)
    {
        // SetupById picks the entry with this id; the short run gives the pickup time to happen
        // before the caller asserts.
        Object.Instantiate(capsule, at, Quaternion.identity).SetupById(id);
        EngineLoop.Run(0.05f);
    }

    [Fact]
    public void CollectedCapsuleFillsTheSlotDropsTheOldOneAndTheButtonUsesIt()
    {
        NewHero();
        // With _dropOldItem on, picking up a second power-up puts the held one back into the scene
        // as a capsule at the discard position, here (3, 0, 0).
        Set(_hero.PupManager, "_dropOldItem", true);
        var discard = new GameObject("Discard").transform;
        discard.position = new Vector3(3f, 0f, 0f);
        _hero.PupManager.SetDiscardPowerupPosition(discard);
        var big = PowerUp<PowerUpBigRacket>("big", 2f);
        var life = Set(PowerUp<PowerUpExtraLife>("life", 0.1f), "_restoreAmount", 1);

        var capsule = Capsule(big, life);

        Drop(capsule, "big");
        Assert.Same(big, _hero.PupManager.CurrentPowerUp);
        Drop(capsule, "life");

        Assert.Same(life, _hero.PupManager.CurrentPowerUp);
        var dropped = Object.FindObjectOfType<PowerUpCapsule>();
        Assert.Same(big, dropped.GetPowerUp());
        Assert.Equal(new Vector3(3f, 0f, 0f), dropped.transform.position);
        // The dropped capsule shows the animator state of the power-up it now holds.
        Assert.True(dropped.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("big"));

        _hero.GetDamageableBehaviour().SetCurrentHP(1);
        HostDevice.PressAction(GameInput.Instance.InputP1, "PowerUp");
        EngineLoop.Step();
        // HP 1 plus the restore amount of 1 gives 2, and the slot is empty once the power-up is
        // used.
        Assert.Equal(2, _hero.GetDamageableBehaviour().Hp);
        Assert.Null(_hero.PupManager.CurrentPowerUp);
        // Collecting "big" and then giving it up did not count as a use, so only "life" is listed.
        Assert.Equal(new[] { "life" }, _used);
    }

    [Fact]
    public void PowerUpsTakeEffectAndEndAfterTheirTimeWithOnPowerupFinished()
    {
        NewHero();
        Make<BulletManager>();
        var capsule = Capsule(Set(PowerUp<PowerUpBigRacket>("big", 1f, true), "_sizeScale", new Vector3(2f, 2f, 1f)),
            PowerUp<PowerUpSlowTime>("slow", 1f, true), Set(PowerUp<PowerUpExtraLife>("life", 0.5f, true), "_restoreAmount", 1),
            PowerUp<PowerUpMegaBomb>("bomb", 5f, true), PowerUp<PowerUpMultiBall>("multi", 5f, true));

        Drop(capsule, "big");
        Drop(capsule, "slow");
        // Both power-ups act on pickup because they are auto-consumed: the racket takes the set
        // scale and time runs at half speed.
        Assert.Equal(new Vector3(2f, 2f, 1f), _hero.Racket.transform.localScale);
        Assert.Equal(0.5f, Time.timeScale);
        // 1.1 seconds is past the 1-second duration of both, so scale and time scale are back to
        // their normal values.
        EngineLoop.Run(1.1f);
        Assert.Equal(Vector3.one, _hero.Racket.transform.localScale);
        Assert.Equal(1f, Time.timeScale);

        _hero.GetDamageableBehaviour().SetCurrentHP(1);
        Drop(capsule, "life");
        Assert.Equal(2, _hero.GetDamageableBehaviour().Hp);

        // Multi-ball copies each ball the hero struck, flying right and mirrored up or down.
        var ball = Object.Instantiate(BulletsLayout.Bullet<BulletBall>(), new Vector3(0f, 3f, 0f), Quaternion.identity);
        // Direction (2, 1) gives Angle = round(atan2(1, 2) in degrees) = round(26.57) = 27; the
        // copy is expected at -27, the same direction mirrored downwards.
        ball.Shot(new Vector2(2f, 1f));
        ball.StrikeBehaviour.SetFromHero(true, _hero.gameObject);
        Drop(capsule, "bomb");
        Drop(capsule, "multi");
        EngineLoop.Run(0.6f);
        // Single fails unless exactly one ball other than the original is found.
        var copy = BulletManager.GetBalls().Single(b => b != ball);
        Assert.Equal(-27f, BulletsLayout.Angle(copy.GetSpeed()));
        // Both lists are sorted before comparing, so finish order is ignored, but every id that
        // was used must also have finished.
        Assert.Equal(_used.OrderBy(id => id), _finished.OrderBy(id => id));
    }
}
