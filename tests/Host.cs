using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's part for the tests: a fresh engine for each test, saved files in a temp folder, and the
/// field setter that stands in for Unity's loader filling [SerializeField] fields.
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

    /// <summary>Sets a field (private ones too, inherited ones too) as Unity's loader would.</summary>
    public static T Set<T>(T target, string field, object value)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var f = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                f.SetValue(target, value);
                return target;
            }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    /// <summary>Reads a field (private ones too).</summary>
    public static object Get(object target, string field)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var f = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
                return f.GetValue(target);
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    /// <summary>A new object with one component.</summary>
    public static T Make<T>(string name = null) where T : Component
        => new GameObject(name ?? typeof(T).Name).AddComponent<T>();
}
