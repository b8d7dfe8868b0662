/*
 * Exercises the enemy testing panel. Panel builds it in code with every dropdown, toggle and delay
 * text the script reads. The first test picks an enemy, spawns it along a path at a clicked point,
 * damages and clears it, and hides the panel on Escape. The second picks a level from the level
 * dropdown and checks that it replaces the scene's hero and enemy, adds an environment and starts
 * once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static BulletsLayout;

public class EnemyTestingSceneTests : Host
{
    /// <summary>The testing scene's panel with its dropdowns, toggles and delay fields, as the scene holds it.</summary>
    private static EnemyTestingSceneScript Panel(params GameObject[] enemies)
    {
        var panel = new GameObject("Panel");
        // The panel stays inactive while its fields are filled, so the script's Awake and OnEnable
        // wait until the object is activated below and see every field set.
        panel.SetActive(false);
        panel.AddComponent<CanvasGroup>();
        var script = panel.AddComponent<EnemyTestingSceneScript>();
        foreach (var field in new[] { "_enemiesDropdown", "_bulletsDropdown", "_entryPathDropDown", "_midPathDropDown", "_endPathDropDown", "_bgsDropDown", "_levelsDropdown" })
            Set(script, field, Part<Dropdown>(panel.transform, field));
        foreach (var field in new[] { "_setSpawnToggle", "_UsePathToggle" })
            Set(script, field, Part<Toggle>(panel.transform, field));
        foreach (var field in new[] { "_inEntryDelay", "_outEntryDelay", "_inMidDelay", "_outMidDelay", "_inOutDelay", "_outOutDelay" })
        {
            var text = Part<Text>(panel.transform, field);
            // Each delay text starts as "0" so every delay field holds a number; the spawn test
            // then changes one of them.
            text.text = "0";
            Set(script, field, text);
        }
        script.enemyPrefabsList = new List<GameObject>(enemies);
        script.spawnPositionHolder = new GameObject("SpawnPoint");
        Set(script, "objectSpawner", new GameObjectSpawner { Source = Loader.Asset<SingleSpawnSource>() });
        Set(script, "_curves", new List<PathCurve> { Loader.Asset<PathCurve>() });
        panel.SetActive(true);
        return script;
    }

    [Fact]
    public void PanelSpawnsTheChosenEnemyOnItsPathAtTheClickedPointWhereItStartsShooting()
    {
        GameLayout.MainCamera();
        Kills();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var turret = EngineLoop.NewPrefab("Turret", typeof(DamageableBehaviour), typeof(WaveObject), typeof(EnemyShooter));
        // The turret prefab has 2 hp, so one damage-all call leaves it at 1.
        Set(turret.GetComponent<DamageableBehaviour>(), "_maxHp", 2);
        Set(turret.GetComponent<EnemyShooter>(), "_attackByAnimation", false);
        Part<SpriteRenderer>(turret.transform, "Visual");
        ShotSpawner(turret.transform, Bullet<BulletBasic>(), 1, "Attack1");
        var panel = Panel(EngineLoop.NewPrefab("Bat", typeof(DamageableBehaviour), typeof(EnemyBase)), turret);
        // One step lets the activated panel run its start-up before the dropdown, toggles and
        // delay are changed.
        EngineLoop.Step();
        ((Dropdown)Get(panel, "_enemiesDropdown")).value = 1;
        ((Toggle)Get(panel, "_setSpawnToggle")).isOn = true;
        ((Toggle)Get(panel, "_UsePathToggle")).isOn = true;
        ((Text)Get(panel, "_inMidDelay")).text = "-1";

        // The mouse is pressed at this screen point for one step and released before the spawn
        // button handler runs.
        HostInput.MoveMouse(new Vector3(1440f, 540f, 0f));
        HostInput.Press(KeyCode.Mouse0);
        EngineLoop.Step();
        HostInput.Release(KeyCode.Mouse0);
        panel.OnSpawnEnemyClick();
        EngineLoop.Run(1f);

        var spawned = Object.FindObjectOfType<EnemyShooter>();
        // The spawned EnemyShooter must stand at x ≈ 4.44, to two decimals, and have fired within
        // the second.
        Assert.Equal(4.44f, spawned.transform.position.x, 2);
        Assert.NotEmpty(Alive<BulletBasic>());

        panel.OnDamageAllEnemies();
        Assert.Equal(1, spawned.GetDamageableBehaviour().Hp);
        panel.OnDestroyAllEnemies();
        HostInput.Press(KeyCode.Escape);
        EngineLoop.Step();
        Assert.True(spawned == null);
        // After destroy-all and Escape, the enemy is gone and the panel's CanvasGroup alpha is 0.
        Assert.Equal(0f, panel.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void PanelLoadsTheChosenLevelInPlaceOfTheTestedEnemiesAndHeroesAndStartsIt()
    {
        var game = LevelLayout.Build();
        // A full level is created and run for half a second, so a hero exists before the panel is
        // built.
        LevelMediator.CreateLevel(game.Level);
        EngineLoop.Run(0.5f);
        var oldHero = Object.FindObjectOfType<HeroController>();
        var enemy = Enemy<EnemyBase>();
        var panel = Panel();
        // The panel uses the default environment that LevelBuilder holds.
        Set(panel, "_environment", Get(Object.FindObjectOfType<LevelBuilder>(), "_defaultLevelEnvironment"));
        Set(panel, "_levels", new List<GameLevelData> { game.LevelData });
        int starts = 0;
        game.LevelData.OnStartLevel.Register(() => starts++);
        EngineLoop.Step();

        ((Dropdown)Get(panel, "_levelsDropdown")).value = 1;
        panel.SelectLevel();
        EngineLoop.Run(1.5f);

        Assert.True(enemy == null && oldHero == null);
        Assert.Single(Object.FindObjectsOfType<HeroController>());
        Assert.Equal(2, Object.FindObjectsOfType<GameLevelEnvironment>().Length);
        // After 1.5 s the earlier enemy and hero are destroyed, exactly one hero exists, there are
        // two environments and the level has started exactly once.
        Assert.Equal(1, starts);
    }
}
