/*
 * Tests damage shared across a boss's parts. SharedDamageableBehaviour takes hits made on any
 * listed part from one pool and kills parts at the pool values set for them.
 * TransferDamageableBehaviour forwards each hit it receives to parts chosen by its priority. Both
 * parent objects stay inactive until their config lists are set.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static HeroLayout;

public class SharedHpTests : Host
{
    private static DamageableBehaviour Part(GameObject boss, string name, int hp = 1)
    {
        var part = new GameObject(name);
        part.transform.SetParent(boss.transform, false);
        return Set(part.AddComponent<DamageableBehaviour>(), "_maxHp", hp);
    }

    private static DamageInfo Hit(int damage = 1) => DamageInfo.CreateDamageInfo(damage);

    [Fact]
    public void HitsOnAnyPartLowerTheSharedPoolAndPartsDieAtTheirThresholds()
    {
        var boss = new GameObject("Boss");
        boss.SetActive(false);
        // Each part has only 1 Hp, yet a hit on it lowers the shared pool instead of killing the
        // part.
        var arm = Part(boss, "Arm");
        var head = Part(boss, "Head");
        var shared = Set(boss.AddComponent<SharedDamageableBehaviour>(), "_maxHp", 6);
        Set(shared, "_damageableBehavioursConfig", new List<SharedDamageableConfig>
        {
            new SharedDamageableConfig { DamageableBehaviour = arm, DestroyWhenSharedHpChange = true, SharedHpValueToDestroy = 4 },
            new SharedDamageableConfig { DamageableBehaviour = head },
        });
        boss.SetActive(true);
        int bossDeaths = 0, headDeaths = 0;
        shared.OnDie.Register(i => bossDeaths++);
        head.OnDie.Register(i => headDeaths++);

        // The arm hit takes the pool from 6 to 5. The head hit brings it to 4, the arm's
        // threshold, so the arm dies while the head keeps its 1 Hp.
        arm.ProcessDamageLogic(Hit());
        Assert.Equal(5, shared.Hp);
        Assert.False(arm.IsDie);
        head.ProcessDamageLogic(Hit());
        Assert.Equal(4, shared.Hp);
        Assert.True(arm.IsDie);
        Assert.Equal(1, head.Hp);

        // The 4-point hit empties the pool, but the boss's death and the head's are counted only
        // after the next step.
        shared.ProcessDamageLogic(Hit(4));
        Assert.Equal(0, shared.Hp);
        Assert.Equal(0, bossDeaths);
        EngineLoop.Step();
        Assert.Equal(1, bossDeaths);
        Assert.Equal(1, headDeaths);
    }

    [Fact]
    public void ATransferPassesEachHitOnByItsPriority()
    {
        var wall = new GameObject("Wall");
        wall.SetActive(false);
        var weak = Part(wall, "Weak", 2);
        var strong = Part(wall, "Strong", 4);
        var transfer = wall.AddComponent<TransferDamageableBehaviour>();
        Set(transfer, "_damageableBehavioursToTransfer", new List<DamageableBehaviour> { weak, strong });
        wall.SetActive(true);
        int transfers = 0;
        transfer.OnTransferDamage.Register(() => transfers++);

        // With the default priority the first hit lands on Strong (4 to 3). Once Strong is
        // immortal it is passed over, and Weak takes the next hit (2 to 1). LOWER_HP sends the
        // third hit to Weak, which dies. ALL then reaches only Strong (3 to 2). OnTransferDamage
        // is raised once per hit, four times in all.
        transfer.ProcessDamageLogic(Hit());
        Assert.Equal(3, strong.Hp);
        strong.SetImmortality(true);
        transfer.ProcessDamageLogic(Hit());
        Assert.Equal(1, weak.Hp);

        Set(transfer, "_transferPriority", TransferDamageableBehaviour.TransferPriority.LOWER_HP);
        strong.SetImmortality(false);
        transfer.ProcessDamageLogic(Hit());
        Assert.True(weak.IsDie);
        Set(transfer, "_transferPriority", TransferDamageableBehaviour.TransferPriority.ALL);
        transfer.ProcessDamageLogic(Hit());
        Assert.Equal(2, strong.Hp);
        Assert.Equal(4, transfers);
    }
}
