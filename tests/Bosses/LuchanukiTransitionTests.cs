/*
 * Tests the Luchanuki transition controller. StartHidingRoutine makes the boss and its illusions
 * peek from three edges, OnDuringHidingAction counts head strikes until a timeout and then deals
 * damage from a table indexed by the strike count, and OnEndHiding removes the illusions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Loader;

public class LuchanukiTransitionTests : Host
{
    /// <summary>
    /// Gives the object an Animator with the three 0.5 s clips the transition plays, plus an
    /// AnimatorManager, which the test also uses to count the peeking objects.
    /// </summary>
    private static GameObject Animated(GameObject go)
    {
        go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
        {
            animationClips = new[] { "Idle", "LuchanukiHidingDamageAnim", "LuchanukiDamageAnim" }.Select(x => new AnimationClip { name = x, length = 0.5f }).ToArray()
        };
        go.AddComponent<AnimatorManager>();
        return go;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    [Fact]
    public void Transition_PeeksFromThreeEdges_CountsHeadStrikesUntilItsTimeout_AndDealsTheDamageOfItsTable()
    {
        GameLayout.MainCamera();
        var illusion = LevelLayout.Prefab(Animated(new GameObject("Illusion")));
        illusion.AddComponent<WorldObject>();
        var boss = Animated(new GameObject("Luchanuki"));
        // The boss is kept inactive until every field is set, so the controller is not awakened
        // while half wired.
        boss.SetActive(false);
        Child(boss, "Body").AddComponent<BoxCollider2D>();
        var head = Child(boss, "Head");
        head.AddComponent<CircleCollider2D>();
        var hp = Set(Child(boss, "Hp").AddComponent<SharedDamageableBehaviour>(), "_maxHp", 10);
        var transition = boss.AddComponent<BossLuchanukiTransitionController>();
        Set(transition, "_hidingOffset", 1f);
        // Indexed by the number of strikes: two strikes deal 2 damage and three deal 4.
        Set(transition, "damageFromStrikesInTransition", new List<int> { 0, 1, 2, 4 });
        Set(transition, "_headStrikeEvent", Asset<BooleanGlobalEvent>());
        Set(transition, "_illusionSpawnSource", Asset<SingleSpawnSource>(("_prefab", illusion)));
        Set(transition, "_luchanukiHead", head);
        transition.luchanukiChargeObj = Child(boss, "Charge");
        transition.luchanukiFlyingKickObj = Child(boss, "Kick");
        boss.SetActive(true);
        int finalHits = 0, finished = 0;
        transition.OnTakeFinalHitOnTransition.Register(() => finalHits++);

        var anywhere = new SpawnLocationDefinition();
        transition.StartHidingRoutine(anywhere, new List<SpawnLocationDefinition> { anywhere, anywhere });
        var peekers = Object.FindObjectsOfType<AnimatorManager>();
        // The boss plus one illusion for each extra spawn location, rotated 0°, 90° and 180° to
        // peek from three edges.
        Assert.Equal(new[] { 0f, 90f, 180f }, peekers.Select(x => Mathf.Round(x.transform.eulerAngles.z)).OrderBy(x => x));

        transition.OnDuringHidingAction(1f, 3, () => finished++);
        Assert.True(head.activeSelf);
        for (int i = 0; i < 2; i++)
        {
            EngineLoop.Run(0.5f);
            transition.OnHeadStrike();
        }
        // With strikes at 0.5 s and 1.0 s, the hiding has still not finished 1.9 s in, but it must
        // finish within the next 0.2 s.
        EngineLoop.Run(0.9f);
        Assert.Equal(0, finished);
        Assert.True(EngineLoop.RunUntil(() => finished == 1, 0.2f));
        // Two strikes deal table entry 2, so HP goes from 10 to 8.
        Assert.Equal(8, hp.Hp);

        transition.OnEndHiding();
        EngineLoop.Step();
        // Ending the hiding leaves only the boss, because the illusions are gone.
        Assert.Single(Object.FindObjectsOfType<AnimatorManager>());
        transition.OnDuringHidingAction(1f, 3, () => finished++);
        for (int i = 0; i < 3; i++)
        {
            transition.OnHeadStrike();
            EngineLoop.Run(0.1f);
        }
        // The third strike reaches the maximum of 3, which fires the final-hit event once, deals
        // table entry 4 and brings HP from 8 to 4.
        Assert.Equal(1, finalHits);
        Assert.Equal(4, hp.Hp);
        Assert.True(EngineLoop.RunUntil(() => finished == 2, 1f));
    }
}
