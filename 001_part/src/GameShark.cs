/*
 * Provides debug cheats. While the _isEnable flag is set, Update checks each SharkEntry in order
 * and runs its SharkEvent when all of the entry's keys report GetKeyDown in the same frame.
 * SharkEvent.Execute switches on EventType and finds its target in the scene by type, doing
 * nothing when none is found. Heroes are chosen by their Player value, "P1" or "P2".
 * ExecuteInEditMode makes Update run in the editor as well.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class GameShark : Singleton<GameShark> {
    [SerializeField]
    List<SharkEntry> Entries = new List<SharkEntry>();
    [SerializeField]
    private BoolReactiveScriptable _isEnable;

    /// <summary>
    /// Does nothing while Instance is null or for a null entry.
    /// </summary>
    public static void Execute(SharkEntry sharkEntry) {
        if (Instance == null || sharkEntry == null) {
            return;
        }
        sharkEntry.Execute();
    }

    public void Update() {
        // A missing flag asset counts as disabled.
        if (_isEnable == null || !_isEnable.Value) {
            return;
        }
        foreach (var sharkEntry in Entries) {
            bool canExecuteThisEntry = true;
            // An entry with no keys never fires.
            if (sharkEntry.Keys.Any()) {
                foreach (var key in sharkEntry.Keys) {
                    // GetKeyDown is true only in the frame a key goes down. For a combination such
                    // as LeftShift plus F1, both keys must be pressed in the very same frame;
                    // holding one and then pressing the other does not fire the entry.
                    if (!Input.GetKeyDown(key)) {
                        canExecuteThisEntry = false;
                        break;
                    }
                }
                if (canExecuteThisEntry) {
                    Execute(sharkEntry);
                }
            }
        }
    }
}

[System.Serializable]
public class SharkEntry {
    [HideInInspector]
    public string EntryName;
    public List<KeyCode> Keys = new List<KeyCode>();
    public SharkEvent Event;

    public void Execute() {
        Event.Execute();
    }
}

[System.Serializable]
public class SharkEvent {
    public enum SharkEventType {
        DestroyWave,
        ToogleHideImmortalityPlayer1,
        ToogleHideImmortalityPlayer2,
        CreateObject,
        DisableUi,
        HurtBoss,
        MuteSound,
        MuteSFX,
        RecoveryLifePlayer1,
        TakeDamagePlayer1,
        RecoveryLifePlayer2,
        TakeDamagePlayer2,
        ToogleShowWaveAndTimelineInfo,
        ToogleGameTimeProgress,
    }
    /// <summary>
    /// Only read by the CreateObject case.
    /// </summary>
    public GameObject Prefab2Create;
    public SharkEventType EventType;

    public void Execute() {
        switch (EventType) {
            case SharkEventType.DestroyWave:
                var _enemyManager = GameObject.FindObjectOfType<EnemyManager>();
                if (_enemyManager != null) {
                    _enemyManager.DestroyAllEnemies();
                }
                break;
            case SharkEventType.HurtBoss:
                var boss = GameObject.FindObjectOfType<BossManager>();
                if (boss != null && boss.Boss != null) {
                    boss.Boss.SharedDamageable.ProcessDamageLogic(DamageInfo.CreateDamageInfo(5));
                }
                break;
            case SharkEventType.CreateObject:
                // The copy takes the prefab's own position and rotation and has no parent.
                GameObject.Instantiate(Prefab2Create);
                break;
            case SharkEventType.DisableUi:
                var gc = GameObject.FindObjectOfType<GameCanvas>();
                if (gc) {
                    gc.InvertCanvasRender();
                }
                break;
            case SharkEventType.RecoveryLifePlayer1:
                var heroes = GameObject.FindObjectsOfType<HeroController>();
                HeroController hero1 = null;
                // The first returned hero whose Player equals "P1" is used; the other hero cases
                // below find their hero the same way.
                for (int i = 0; i < heroes.Length; i++) {
                    if (heroes[i].Player.Equals("P1")) {
                        hero1 = heroes[i];
                        break;
                    }
                }
                if (hero1 != null) {
                    hero1.GetDamageableBehaviour().Heal(1);
                }
                break;
            case SharkEventType.RecoveryLifePlayer2:
                var heroes2 = GameObject.FindObjectsOfType<HeroController>();
                HeroController hero2P = null;
                for (int i = 0; i < heroes2.Length; i++) {
                    if (heroes2[i].Player.Equals("P2")) {
                        hero2P = heroes2[i];
                        break;
                    }
                }
                if (hero2P != null) {
                    hero2P.GetDamageableBehaviour().Heal(1);
                }
                break;
            case SharkEventType.TakeDamagePlayer1:
                var heroes3 = GameObject.FindObjectsOfType<HeroController>();
                HeroController hero1D = null;
                for (int i = 0; i < heroes3.Length; i++) {
                    if (heroes3[i].Player.Equals("P1")) {
                        hero1D = heroes3[i];
                        break;
                    }
                }
                if (hero1D != null) {
                    // The damage cases pass a damage info built from 1, while HurtBoss builds one
                    // from 5 for the boss's shared damageable.
                    hero1D.GetDamageableBehaviour().ProcessDamageLogic(DamageInfo.CreateDamageInfo(1));
                }
                break;
            case SharkEventType.TakeDamagePlayer2:
                var heroes4 = GameObject.FindObjectsOfType<HeroController>();
                HeroController hero2 = null;
                for (int i = 0; i < heroes4.Length; i++) {
                    if (heroes4[i].Player.Equals("P2")) {
                        hero2 = heroes4[i];
                        break;
                    }
                }
                if (hero2 != null) {
                    hero2.GetDamageableBehaviour().ProcessDamageLogic(DamageInfo.CreateDamageInfo(1));
                }
                break;
            case SharkEventType.ToogleHideImmortalityPlayer1:
                var heroes5 = GameObject.FindObjectsOfType<HeroController>();
                HeroController hero1P = null;
                for (int i = 0; i < heroes5.Length; i++) {
                    if (heroes5[i].Player.Equals("P1")) {
                        hero1P = heroes5[i];
                        break;
                    }
                }
                if (hero1P != null) {
                    hero1P.GetDamageableBehaviour().ToogleHideImmortality();
                    // Logs the state read back after the toggle.
                    Debug.Log("Player1 HideImmortality: " + hero1P.GetDamageableBehaviour().HideImmortality);
                }
                break;
            case SharkEventType.ToogleHideImmortalityPlayer2:
                var heroes6 = GameObject.FindObjectsOfType<HeroController>();
                HeroController hero2PL = null;
                for (int i = 0; i < heroes6.Length; i++) {
                    if (heroes6[i].Player.Equals("P2")) {
                        hero2PL = heroes6[i];
                        break;
                    }
                }
                if (hero2PL != null) {
                    hero2PL.GetDamageableBehaviour().ToogleHideImmortality();
                    Debug.Log("Player2 HideImmortality: " + hero2PL.GetDamageableBehaviour().HideImmortality);
                }
                break;
            case SharkEventType.ToogleShowWaveAndTimelineInfo:
                var gameTimeProgress = GameObject.FindObjectOfType<GameTimeProgressController>();
                if (gameTimeProgress != null) {
                    gameTimeProgress.ToogleShowExecutionsWaveAndTimeInfo();
                    Debug.Log("ShowingWaveAndTimelineInfo: " + gameTimeProgress.IsShowingWaveAndTimeInfo);
                }
                break;
            case SharkEventType.ToogleGameTimeProgress:
                var playTimeProgress = GameObject.FindObjectOfType<GameTimeProgressController>();
                if (playTimeProgress != null) {
                    playTimeProgress.ToogleTimeProgress();
                }
                break;
            case SharkEventType.MuteSound:
                break;
            case SharkEventType.MuteSFX:
                break;
        }
    }
}
