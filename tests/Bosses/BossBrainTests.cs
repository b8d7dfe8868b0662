/*
 * Tests of the boss brain: a boss's start routine, its HP-banded states, its state transitions,
 * its routine on taking damage and its end routine are all filled with logging Mark actions. The
 * tests then read the order of the shared log as the engine loop advances and the boss is hit. The
 * boss is configured on the prefab through private fields and then instantiated, so each test runs
 * on a fresh copy.
 */
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;
using Xunit;
using static LevelLayout;
using static Loader;

public class BossBrainTests : Host
{
    private readonly List<string> _log = new List<string>();

    private BossAction Mark(string name) => BossKit.Mark(_log, name);

    /// <summary>
    /// The intro waits on an event that nobody raises, so only a skip can end it. The states cover
    /// HP 51–100 with routines A and B, and HP 0–50 with routine C. The single transition runs T on
    /// entering 0–50, and every hit logs "hit".
    /// </summary>
    private BossEnemy NewBoss(BossRoutine end)
    {
        var boss = Boss();
        Set(boss, "_startRoutine", Routine(BossKit.WaitFor(Asset<GlobalEvent>()), Mark("intro")));
        Set(boss, "_states", new List<BossState> { State(51f, 100f, Routine(Mark("A")), Routine(Mark("B"))), State(0f, 50f, Routine(Mark("C"))) });
        Set(boss, "_transitions", new List<BossStateTransition> { new BossStateTransition { ConditionRange = new RangeValue(0f, 50f), Routine = Routine(Mark("T")) } });
        Set(boss, "_endRoutine", end);
        boss.GetComponentInChildren<BossBodyPiece>().OnDmgRoutine = Routine(Mark("hit"));
        return Object.Instantiate(boss);
    }

    /// <summary>
    /// Deals one point of damage through the boss's damage-transfer component, the same path that
    /// the body piece uses.
    /// </summary>
    private static void Hit(BossEnemy boss) => boss.GetComponentInChildren<TransferDamageableBehaviour>().ProcessDamageLogic(DamageInfo.CreateDamageInfo(1));

    [Fact]
    public void Boss_SkipsItsIntro_AlternatesTheRoutinesOfItsHpBand_RunsTheTransitionOnce_AndDies()
    {
        GameLayout.HeroObject();
        var boss = NewBoss(Routine(Mark("end")));
        var events = new List<string>();
        boss.OnBossKilled.Register(x => events.Add("killed"));
        boss.OnBossDestroy.Register(x => events.Add("destroyed"));

        boss.StartBoss();
        EngineLoop.Run(0.2f);
        // Nothing is logged while the intro is still waiting on its event.
        Assert.Empty(_log);
        HostDevice.PressAction(ReInput.players.GetPlayer("P1"), "Skip");
        EngineLoop.Run(0.2f);
        // The skip ends the intro's wait, and the skipped Mark still logs "intro", ahead of every
        // state routine.
        Assert.Equal("intro", _log[0]);
        var high = _log.Skip(1).ToList();
        Assert.True(high.Count > 4 && high.All(x => x == "A" || x == "B"));
        // No two consecutive entries are equal, so the boss alternates between A and B and never
        // repeats one.
        Assert.DoesNotContain(high.Zip(high.Skip(1)), x => x.First == x.Second);

        Hit(boss);
        EngineLoop.Run(0.1f);
        Hit(boss);
        EngineLoop.Run(0.2f);
        var afterHits = _log.Skip(1 + high.Count).Where(x => x != "A" && x != "B").ToList();
        // The first hit logs "hit", and the band change then runs the transition T before the low
        // band's routines begin.
        Assert.Equal(new[] { "hit", "T" }, afterHits.Take(2));
        Assert.True(afterHits.Skip(2).Count() > 2 && afterHits.Skip(2).All(x => x == "C"));

        Hit(boss);
        EngineLoop.Run(0.2f);
        Assert.Equal("end", _log.Last());
        Assert.Equal(new[] { "killed", "destroyed" }, events);
        // Unity's overloaded == reports the destroyed boss as null.
        Assert.True(boss == null);
    }

    [Fact]
    public void Boss_WhoseHpFallsBetweenTheBandsOfItsStates_KeepsRunningTheRoutinesOfItsCurrentState()
    {
        var prefab = Boss();
        Set(prefab, "_states", new List<BossState> { State(67f, 100f, Routine(Mark("A"))), State(0f, 33f, Routine(Mark("C"))) });
        var boss = Object.Instantiate(prefab);

        boss.StartBoss();
        EngineLoop.Run(0.2f);
        Hit(boss);
        EngineLoop.Step();
        var count = _log.Count;
        EngineLoop.Run(0.2f);
        // The hit leaves the HP in the gap between the two bands, so the boss stays in its first
        // state and keeps logging only A.
        Assert.True(_log.Count > count + 2 && _log.All(x => x == "A"));
    }

    [Fact]
    public void Boss_PicksOnlyTheRoutinesTheirSwitchAllows_AndASwitchChoosesARoutinesActions()
    {
        var on = Asset<BooleanGlobalEvent>();
        List<BossActionEntry> Entries(string name) => new List<BossActionEntry> { new BossActionEntry { Action = Mark(name) } };
        // With the switch inactive, this routine is not selectable at all.
        var gated = Asset<ConditionalBossRoutine>(("_condition", on), ("_useBoolGlobalEventToCheckCanBeExecute", true), ("Actions", Entries("gated")));
        // This routine is always selectable; the switch picks between its Actions and its
        // OnFalseActions.
        var branching = Asset<ConditionalBossRoutine>(("_condition", on), ("Actions", Entries("on")), ("OnFalseActions", Entries("off")));
        var prefab = Boss();
        Set(prefab, "_states", new List<BossState> { State(0f, 100f, gated, branching) });
        var boss = Object.Instantiate(prefab);

        boss.StartBoss();
        EngineLoop.Run(0.2f);
        // While the switch is off, only the branching routine runs, always on its false branch.
        Assert.True(_log.Count > 4 && _log.All(x => x == "off"));
        on.ActiveState();
        EngineLoop.Step();
        _log.Clear();
        EngineLoop.Run(0.2f);
        // Once the switch is on, both routines are selectable and the branching one takes its true
        // branch.
        Assert.Equal(new[] { "gated", "on" }, _log.Distinct().OrderBy(x => x));
    }
}
