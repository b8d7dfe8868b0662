/*
 * Storage contract for GameData; the extension method saves DataService.Instance.Save, so callers
 * need not pass it.
 */
using UnityEngine;
using Newtonsoft.Json;


public interface IDataSource
{
    DataTask<GameData> SaveGameData(ReactiveSavedGame data);
    DataTask<GameData> LoadGameData();
    void DeleteAllData();
}

public static class DataSourceExtensions
{
    public static DataTask<GameData> SaveGameData(this IDataSource source)
    {
        return source.SaveGameData(DataService.Instance.Save);
    }
}
