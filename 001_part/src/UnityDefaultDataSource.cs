/*
 * IDataSource that keeps GameData as one JSON string in PlayerPrefs under DataKey. Saving waits
 * one frame in a coroutine before writing, while loading is synchronous.
 */
using System;
using System.Collections;
using UnityEngine;
using Newtonsoft.Json;

public class UnityDefaultDataSource : MonoBehaviour, IDataSource
{
    private string DataKey = "SkyRacket_GameData";


    public DataTask<GameData> SaveGameData(ReactiveSavedGame data)
    {
        DataTask<GameData> task = new DataTask<GameData>();
        StartCoroutine(SaveGameRoutine(task, data.Value));
        return task;
    }

    private IEnumerator SaveGameRoutine(DataTask<GameData> task, GameData data)
    {
        // The task stays unfinished for a frame, so callers that wait on it wait at least that
        // long.
        yield return null;
        var json = JsonConvert.SerializeObject(data);
        PlayerPrefs.SetString(DataKey, json);
        task.FinishTask(new DataResult<GameData>(data, true));

        Debug.Log("[Data] Game Saved");
    }

    public DataTask<GameData> LoadGameData()
    {
        // With no stored key, fresh GameData is written first, so a first load returns new
        // GameData.
        if (!PlayerPrefs.HasKey(DataKey))
        {
            PlayerPrefs.SetString(DataKey, JsonConvert.SerializeObject(GameData.BuildNewGameData()));
        }

        DataTask<GameData> task = new DataTask<GameData>();
        try
        {
            var json = PlayerPrefs.GetString(DataKey);
            var gameData = JsonConvert.DeserializeObject<GameData>(json);
            task.FinishTask(new DataResult<GameData>(gameData, true));
        }
        catch (Exception e)
        {
            task.Error(e.Message);
            throw;
        }

        return task;
    }

    public void DeleteAllData()
    {
        // Clears every PlayerPrefs key, not only DataKey.
        PlayerPrefs.DeleteAll();
    }
}
