/*
 * Configuration asset shared by every level kind. It holds the level info, start sounds, intro and
 * cinematics, objects spawned at build and pools to warm up. It also holds the events the
 * environment raises as the level finishes setup, starts and finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class BaseLevelData : CustomScriptableObject
{
    public GameLevelInformation Infos;

    [Header("Sound Events")]
    public PlaySoundConfig[] StartSoundConfigs;

    [Header("Cinematic Config")]
    public LevelIntroObject LevelIntro;
    public CinematicObject StartLevelCinematic;
    public CinematicObject EndLevelCinematic;

    [Header("Start Objects Config")]
    public List<GameObject> SpawnObjectsOnStart;

    /// <summary>
    /// The environment's end-cinematic step reads both flags.
    /// </summary>
    public bool FinishLevelAfterEndLevelCinematic = true;
    public bool CancelPlayerInputAfterEndLevelCinematic = true;

    [Header("Preload Pool Configs")]
    public List<PreloadPoolSource> PreloadPoolSources = new List<PreloadPoolSource>();

    [Header("Game Events")]
    public VoidGameEvent OnFinishSetupLevel = new VoidGameEvent();
    public VoidGameEvent OnStartLevel = new VoidGameEvent();
    public VoidGameEvent OnFinishLevel = new VoidGameEvent();
}
