/*
 * Builds and starts the level scene: CreateLevel stores the chosen level in a static field and
 * loads the game scene, and on that scene's start the mediator builds the stage from it, or from
 * the inspector test level if none was set.
 */
using IxvoTec;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class LevelMediator : Singleton<LevelMediator>
{
    [SerializeField]
    protected GameLevelInformation _levelToTest = default;

    [SerializeField]
    protected int _players = 1;

    static GameLevelInformation currentLevelInformation = default;


    BaseLevelEnvironment environment;

    protected virtual IEnumerator Start()
    {
        // WaitForSeconds below runs on scaled time, so a timeScale of 0 left by the previous scene
        // would stall it.
        Time.timeScale = 1f;

        yield return new WaitForSeconds(0.1f);

        if (currentLevelInformation == null)
        {
            currentLevelInformation = _levelToTest;
        }
        
        environment = LevelBuilder.BuildStage(currentLevelInformation, _players);

        if (environment == null)
            yield break;

        yield return new WaitForEndOfFrame();

        environment.StartLogic();

        yield break;
    }

    public static void CreateLevel(GameLevelInformation levelInfos)
    {
        if (levelInfos == null)
            return;

        currentLevelInformation = levelInfos;
        SceneTransitionManager.LoadScene(true, LevelBuilderDefinitions.GameScene, "default");
    }

    public void RestartLevel()
    {
        CreateLevel(currentLevelInformation);
    }

    private void OnDisable()
    {
        if (environment != null)
        {
            environment.StopAllSoundsEvents();
        }
    }
}
