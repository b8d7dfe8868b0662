using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's part for the tests: a fresh engine with the same random sequence for each test, saved files in a
/// temp folder, and the loader's field setters (tests/Layout/Loader.cs).
/// </summary>
public abstract class Host : IDisposable
{
    protected readonly string DataPath;

    protected Host()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        Debug.WriteToConsole = false;
        EngineLoop.Reset();
        UnityEngine.Random.InitState(1);
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        try
        {
            Directory.Delete(DataPath, true);
        }
        catch (IOException)
        {
        }
    }

    public static T Set<T>(T target, string field, object value) => Loader.Set(target, field, value);

    public static object Get(object target, string field) => Loader.Get(target, field);

    public static T Make<T>(string name = null) where T : Component => Loader.Make<T>(name);

    public static T Scene<T>(params (string field, object value)[] fields) where T : Component => Loader.Scene<T>(fields);
}
