/*
 * Singleton front end for saving and loading GameData. Awake creates a child JsonPersistenceSource
 * and loads the save. The static Save and Load methods start a DataTask on that source and wait
 * for it in a coroutine, then update the shared Save reactive value and invoke the caller's
 * callback. Before each write, elapsed play time and the current conditions are folded into the
 * selected story save. The condition helpers forward to ConditionDataBase and do nothing while no
 * instance exists.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class DataService : Singleton<DataService>
{
    private IDataSource _source;
    public ReactiveSavedGame Save;
    public GameConditionDataBase ConditionDataBase;

    /// <summary>
    /// Cleared once any load completes, so an Awake that runs after that skips the startup load.
    /// </summary>
    private bool _needInitializeOnAwake = true;

    #region Accessing Methods

    protected override void Awake()
    {
        var newSource = new GameObject("DataSource");

        base.Awake();
        _source = newSource.AddComponent<JsonPersistenceSource>();
        newSource.transform.SetParent(transform);

        if (_needInitializeOnAwake)
        {
            // Skipped if the load failed, since Result is then null.
            LoadGameData((result) => { if (result.Success) result.Result.ForceInitializeCurrentSelected(); });
        }
    }

    public static void SaveGameData(System.Action<DataResult<GameData>> callBack)
    {
        Instance.Save.Value.LastSaved = System.DateTime.UtcNow;
        Instance.Save.Value.LastDevicePlayedId = SystemInfo.deviceUniqueIdentifier;
        if (Instance.Save.Value.TryGetCurrentStorySave(out StorySave currentSave))
        {
            // Adds the time since the last save, load or save selection. For example, with a
            // baseline of 100 s and now at 160 s it adds 60 s. The baseline then moves to 160, so
            // the next save counts only from here.
            currentSave.GetTotalPlayedTime += Time.realtimeSinceStartup - Instance.Save.Value.LastSaveOrLoadTime;
            Instance.Save.Value.LastSaveOrLoadTime = Time.realtimeSinceStartup;
            currentSave.CurrentCondition = Instance.ConditionDataBase.PersistConditions();
        }

        // Resolves to the DataSourceExtensions overload, which passes Instance.Save.
        var task = Instance._source.SaveGameData();
        Instance.CreateDataTask(task, () =>
        {
            // Here the callback runs before Save is updated, whereas LoadGameData updates Save
            // first.
            callBack.Invoke(task.Result);
            if (task.Result.Success)
            {
                Instance.Save.SetValueAndForceNotify(task.Result.Result);
            }
            Debug.Log("[Data] Game Saved");
        });
    }

    public static void LoadGameData(System.Action<DataResult<GameData>> callBack)
    {
        var task = Instance._source.LoadGameData();
        Instance.CreateDataTask(task, () =>
        {
            if (task.Result.Success)
            {
                Instance.Save.SetValueAndForceNotify(task.Result.Result);
            }

            callBack.Invoke(task.Result);
            Debug.Log("[Data] Save Loaded");
            Instance._needInitializeOnAwake = false;
        });
    }

    private void CreateDataTask(DataTask task, System.Action callBack)
    {
        StartCoroutine(InternalCourotine(task, callBack));
    }

    private IEnumerator InternalCourotine(DataTask task, System.Action callBack)
    {
        // Polls the task once per frame until Finish is set; task.Result and the callback are read
        // only after that.
        yield return StartCoroutine(task.AwaitFinish());
        callBack.Invoke();
    }

    public static void DeleteAllData()
    {
        Instance._source.DeleteAllData();
    }

    public static void DeleteSaveStory(StorySave saveToBeDeleted, bool autoSave)
    {
        Instance.Save.DeleteSavedStory(saveToBeDeleted, autoSave);
    }

    [InspectorButton]
    public void ForceSave()
    {
        SaveGameData(result => { Debug.Log("Force GameSave"); });
    }


    [InspectorButton]
    public void ForceDeleteAllData()
    {
        Instance._source.DeleteAllData();
    }


    public static void TryResetAllConditions()
    {
        // Checks _instance rather than going through Instance and returns with no effect when no
        // service exists; GameData.SetCurrentSave calls these helpers.
        if (_instance == null) return;
        
        Instance.ConditionDataBase.ResetAllConditions();
    }

    public static void TryResetDontPersistConditions()
    {
        if (_instance == null) return;
        
        Instance.ConditionDataBase.ResetDontPersistConditions();
    }

    public static void TryUpdateConditions(List<PersistentGameCondition> saveCurrentCondition)
    {
        if (_instance == null) return;
        
        Instance.ConditionDataBase.UpdatePersistConditions(saveCurrentCondition);
    }

    #endregion
}
