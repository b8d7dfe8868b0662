using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The start: does what Unity does when the game opens (the engine stand-in's Boot runs the
/// [RuntimeInitializeOnLoadMethod] methods, so GameContextBuilder creates the game's services), then opens a level
/// laid out in code (a hero, a wave of two enemies that shoot balls) through LevelMediator and plays frames until
/// the level finishes or the time is up, printing the wave spawns, kills, score and the finish. The player's hands
/// are the host's: P1 lines up with the balls and swings them back. With "boss", the boss level is played instead.
/// Usage: dotnet run --project example -- [seconds] [boss]
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        float seconds = args.Length > 0 && float.TryParse(args[0], out var s) ? s : 60f;
        bool boss = args.Contains("boss");

        // Crash reports go to a mail server on this machine (a setting, as in the project's prefab).
        ContextLayout.Services("127.0.0.1", 2525);
        EngineLoop.Boot();
        // The saves load in the first frames; then the player's story slot is picked (or made), as in the menu.
        EngineLoop.Run(0.5f);
        var game = LevelLayout.Build(DataService.Instance.Save, hoverLoops: 12);

        bool finished = false;
        game.WaveSpawned.AfterExecute.Register(info => Say("Wave spawned"));
        game.Info.TotalEnemiesKilled.Subscribe(kills => Say("Kills: " + kills));
        game.Info.CurrentScore.Subscribe(score => Say("Score: " + score));
        game.Info.CurrentFinalScore.Subscribe(score => Say("Final score: " + score));

        LevelMediator.CreateLevel(boss ? game.BossLevel : game.Level);
        EngineLoop.RunUntil(() => Object.FindObjectOfType<BaseLevelEnvironment>() != null, 5f);
        var level = Object.FindObjectOfType<BaseLevelEnvironment>();
        Say("Opened " + level.GetType().Name);
        level.OnFinishLevel.Register(() => finished = true);

        var player = GameInput.Instance.InputP1;
        bool swinging = false;
        var wired = new HashSet<BulletBall>();
        EngineLoop.RunUntil(() =>
        {
            Wire(wired);
            Hands(player, ref swinging);
            return finished;
        }, seconds);

        Say(finished ? "Level finished" : "Time is up");
        Console.WriteLine("Ran " + Time.frameCount + " frames, " + Time.time.ToString("0.00") + " s of game time.");
    }

    // The ball prefab's inspector wiring: a hero's strike turns on its collision damage to enemies.
    private static void Wire(HashSet<BulletBall> wired)
    {
        foreach (var ball in Object.FindObjectsOfType<BulletBall>().Where(wired.Add))
        {
            var damage = ball.GetComponent<DamageOnCollisionBehaviour>();
            ball.StrikeBehaviour.OnStrike.Register((strike, info) => damage.SetDamageActive(ball.StrikeBehaviour.IsFromHero()));
        }
    }

    // The player: lines up with the nearest ball coming at the hero and swings when it is in front of the racket.
    private static void Hands(Rewired.Player player, ref bool swinging)
    {
        var hero = Object.FindObjectOfType<HeroController>();
        if (swinging || hero == null)
        {
            Rewired.HostDevice.ReleaseAction(player, "Attack");
            swinging = false;
            // The attack clip's animation event (clips are asset data, played here by the host).
            var animator = hero != null ? hero.Visual.GetComponent<Animator>() : null;
            if (animator != null && animator.GetBool("Attack"))
            {
                animator.ResetTrigger("Attack");
                hero.Visual.DoAttack();
            }
            return;
        }
        var ball = Object.FindObjectsOfType<BulletBall>()
            .Where(b => b.transform.position.x > hero.transform.position.x)
            .OrderBy(b => b.transform.position.x)
            .FirstOrDefault();
        if (ball == null)
        {
            Rewired.HostDevice.ReleaseAction(player, "MoveVertical");
            return;
        }
        var offset = ball.transform.position - hero.transform.position;
        Rewired.HostDevice.PressAction(player, "MoveVertical", Mathf.Abs(offset.y) > 0.1f ? Mathf.Sign(offset.y) : 0f);
        if (offset.x < 0.8f && Mathf.Abs(offset.y) < 0.4f)
        {
            Rewired.HostDevice.PressAction(player, "Attack");
            swinging = true;
        }
    }

    private static void Say(string text) => Console.WriteLine("[" + Time.time.ToString("0.00") + " s] " + text);
}
