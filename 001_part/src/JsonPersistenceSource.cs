/*
 * File-based IDataSource that stores GameData as JSON under Application.persistentDataPath and
 * moves the previous file into a single backup before each write. The save coroutine never yields
 * before it finishes, so the task is done by the time StartCoroutine returns. Loading runs
 * synchronously, and a missing save file loads as fresh GameData.
 */
using System;
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public class JsonPersistenceSource : MonoBehaviour, IDataSource
{
    private string fileName = "SaveSky.racket";
    private DataTask<GameData> _lastTask;

    public string SavedFile => SavePath + fileName;

    public string SavePath => Application.persistentDataPath + "/";
    public string BackupFile => SavePath + "LastSaveBackup.racket";


    public DataTask<GameData> SaveGameData(ReactiveSavedGame data)
    {
        // While a save is still in progress, its task is handed back instead of starting another
        // write.
        if (_saving) return _lastTask;

        DataTask<GameData> task = new DataTask<GameData>();
        _lastTask = task;
        StartCoroutine(SaveGameRoutine(task, data.Value));

        return task;
    }

    private bool _saving => _lastTask != null && !_lastTask.Finish;

    private IEnumerator SaveGameRoutine(DataTask<GameData> task, GameData data)
    {
        // The old file becomes the backup and replaces any earlier backup, so the writer below
        // starts a new file.
        if (File.Exists(SavedFile))
        {
            if (File.Exists(BackupFile)) File.Delete(BackupFile);
            File.Move(SavedFile, BackupFile);
        }
        else
        {
            // CreatedAt is stamped only when no save file exists yet.
            data.CreatedAt = DateTime.UtcNow;
        }


        try
        {
            var json = JsonConvert.SerializeObject(data);
            using (StreamWriter writer = new StreamWriter(SavedFile, true))
            {
                writer.Write(json);
            }
        }
        catch (Exception e)
        {
            task.Error(e.Message);
            task.FinishTask(new DataResult<GameData>(null, false));
            throw;
        }

        task.FinishTask(new DataResult<GameData>(data, true));
        yield break;
    }

    public DataTask<GameData> LoadGameData()
    {
        DataTask<GameData> task = new DataTask<GameData>();
        try
        {
            if (!File.Exists(SavedFile))
            {
                // On a first run, the load succeeds with new, empty GameData.
                task.FinishTask(new DataResult<GameData>(GameData.BuildNewGameData(), true));
                return task;
            }

            var json = ReadFromDisk(SavedFile);
            var gameData = JsonConvert.DeserializeObject<GameData>(json);
            task.FinishTask(new DataResult<GameData>(gameData, true));
        }
        catch (Exception e)
        {
            task.Error(e.Message);
            task.FinishTask(new DataResult<GameData>(null, false));
            throw;
        }

        return task;
    }

    private string ReadFromDisk(string s)
    {
        return File.ReadAllText(s);
    }

    public void DeleteAllData()
    {
        // Does nothing when there is no save; otherwise the save ends up as the backup file.
        if (!File.Exists(SavedFile)) return;
        if (File.Exists(BackupFile)) File.Delete(BackupFile);
        File.Move(SavedFile, BackupFile);
        File.Delete(SavedFile);
    }
}
