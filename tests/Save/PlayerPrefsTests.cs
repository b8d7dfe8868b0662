/*
 * Covers two PlayerPrefs-backed paths. A data source writes the whole game data as JSON under one
 * prefs key and reads it back unchanged. A controller's private field configs, built here by
 * reflection, pull stored values into reactive settings when it first updates.
 */
using System;
using System.Collections;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class PlayerPrefsTests : Host
{
    [Fact]
    public void UnityDefaultDataSourceSavesAndLoadsTheGameDataInPlayerPrefs()
    {
        var context = ContextLayout.Services("127.0.0.1", 9);
        var save = context.Save.CreateNewSave("Slot 1", false);
        save.GetTotalPlayedTime = 75f;
        var source = Make<UnityDefaultDataSource>();
        var saving = source.SaveGameData(context.Save);
        // Saving completes over later frames, so the loop runs until the save operation reports
        // Finish before the prefs are read.
        EngineLoop.RunUntil(() => saving.Finish, 1f);

        var stored = JsonConvert.DeserializeObject<GameData>(PlayerPrefs.GetString("SkyRacket_GameData"));
        Assert.Equal(75f, stored.Saves[0].GetTotalPlayedTime);
        var loaded = source.LoadGameData().Result.Result;
        // Comparing serialized JSON checks every field of the loaded data against the in-memory
        // save, not only the played time.
        Assert.Equal(JsonConvert.SerializeObject(context.Save.Value), JsonConvert.SerializeObject(loaded));
    }

    [Fact]
    public void PlayerPrefsSaveControllerLoadsItsSettingsWhenItStarts()
    {
        PlayerPrefs.SetInt("Vibration", 1);
        PlayerPrefs.SetString("PlayerName", "Telri");
        var vibration = Loader.Asset<IntReactiveScriptable>();
        var volume = Loader.Asset<FloatReactiveScriptable>();
        var name = Loader.Asset<StringReactiveScriptable>();
        var controller = Make<PlayerPrefsSaveController>();
        var configs = (IList)Get(controller, "_fieldConfigs");
        volume.SetValue(0.8f);
        configs.Add(Config("Vibration", vibration, "Int"));
        configs.Add(Config("MusicVolume", volume, "Float"));
        configs.Add(Config("PlayerName", name, "String"));
        // The configs are added after creation but before the first step, so the load runs on
        // start. MusicVolume has no stored key, so its preset 0.8 ends as 0.
        EngineLoop.Step();

        Assert.Equal(1, vibration.Value);
        Assert.Equal(0f, volume.Value);
        Assert.Equal("Telri", name.Value);
    }

    /// <summary>
    /// Creates an instance of the non-public nested config type by reflection and parses the field
    /// type from its enum name, for example "Float". The caller adds whatever the final Set returns
    /// to the controller's list.
    /// </summary>
    private static object Config(string key, TypeReactiveScriptable setting, string fieldType)
    {
        var type = typeof(PlayerPrefsSaveController).GetNestedType("SaveFieldConfig", BindingFlags.NonPublic);
        var kind = typeof(PlayerPrefsSaveController).GetNestedType("FieldType", BindingFlags.NonPublic);
        var config = Activator.CreateInstance(type);
        Set(config, "Key", key);
        Set(config, "ReactiveScriptable", setting);
        return Set(config, "FieldType", Enum.Parse(kind, fieldType));
    }
}
