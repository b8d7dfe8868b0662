/*
 * Checks the save pipeline from boot: loading the save file, and falling back to a new game data
 * when the file is missing or unreadable. It also checks writing through SaveGameAction with a
 * backup of the previous file, and creating, selecting and deleting story saves. Boot stores fresh
 * services and one persistent tutorial condition whose completed state follows the current save,
 * so every test boots before touching the context.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class SaveTests : Host
{
    private ContextLayout.Context _context;
    /// <summary>
    /// The only registered game condition. It is persistent, so its value follows the current story
    /// save's CurrentCondition entry with the same UID.
    /// </summary>
    private GameCondition _tutorialSeen;

    private string SaveFile => Path.Combine(DataPath, "SaveSky.racket");
    private string BackupFile => Path.Combine(DataPath, "LastSaveBackup.racket");

    private void Boot()
    {
        _context = ContextLayout.Services("127.0.0.1", 9);
        _tutorialSeen = Loader.Asset<GameCondition>(("_uid", "tutorial-seen"), ("_persist", true));
        _context.Conditions.Conditions = new[] { _tutorialSeen };
        EngineLoop.Boot();
        EngineLoop.Step();
    }

    [Fact]
    public void LoadAtStartReadsTheSaveFileAndSelectsItsFirstSave()
    {
        // Written before Boot, so the load at startup reads it. The single save holds 90 s of
        // play, character 0 and the tutorial condition completed.
        File.WriteAllText(SaveFile, "{\"Saves\":[{\"UID\":\"s1\",\"SaveName\":\"Slot 1\",\"GetTotalPlayedTime\":90," +
            "\"Player1Infos\":{\"PlayerId\":\"P1\",\"CurrentCharacter\":0},\"CurrentCondition\":[{\"UID\":\"tutorial-seen\",\"Completed\":true}]}]}");
        Boot();

        Assert.True(_context.Save.Value.TryGetCurrentStorySave(out var current));
        Assert.Equal("s1", current.UID);
        Assert.Equal(90f, current.GetTotalPlayedTime);
        // Character 0 in Player1Infos turns Player1WithRb on, as the selection test below also
        // shows.
        Assert.True(_context.Player1WithRb.Value);
        Assert.True(_tutorialSeen.Completed.Value);
    }

    [Fact]
    public void WithoutASaveFileTheGameStartsANewGameDataAndACorruptFileIsLoggedAndKept()
    {
        Boot();
        Assert.Empty(_context.Save.Value.Saves);
        Assert.False(_context.Save.Value.TryGetCurrentStorySave(out _));

        // Reset tears down the first boot, so the second Boot loads again, this time from a
        // truncated file.
        EngineLoop.Reset();
        File.WriteAllText(SaveFile, "{\"Saves\":[{\"UID\":");
        string logged = null;
        // Keeps the message of the last exception logged; other log types leave it unchanged.
        Application.logMessageReceived += (log, stack, type) => logged = type == LogType.Exception ? log : logged;
        Boot();
        Assert.Contains("JsonSerializationException", logged);
        Assert.True(DataService.Instance != null);
        Assert.Empty(_context.Save.Value.Saves);
        // The unreadable file stays on disk exactly as written; loading it does not replace it.
        Assert.Equal("{\"Saves\":[{\"UID\":", File.ReadAllText(SaveFile));
    }

    [Fact]
    public void SaveGameActionWritesTheStampedSaveAndKeepsTheOldFileAsBackup()
    {
        Boot();
        var save = _context.Save.CreateNewSave("NewSave", false);
        _context.Save.Value.SetCurrentSave(save);
        // The forced save and the 2 s run give the first file to be backed up and about 2 s of
        // played time on the current save, checked later as 1.9 to 2.1.
        DataService.Instance.ForceSave();
        EngineLoop.Run(2f);
        string first = File.ReadAllText(SaveFile);

        _tutorialSeen.SetValue(true);
        var action = Loader.Asset<SaveGameAction>(("_saveGame", _context.Save), ("_levelDataBase", _context.Levels),
            ("_missionDataBase", _context.Missions), ("_currentInfos", Loader.Asset<CurrentLevelInfo>(("LevelInfos", _context.FirstLevel))));
        // Triggering the action writes again. The previous file contents go to the backup, and the
        // new file carries the device id, a UTC timestamp and the condition set just before.
        action.SelfTrigger();
        EngineLoop.Run(0.1f);

        Assert.Equal(first, File.ReadAllText(BackupFile));
        string json = File.ReadAllText(SaveFile);
        var written = JsonConvert.DeserializeObject<GameData>(json);
        // Round-tripping the written JSON and matching it to the in-memory data shows the file is
        // exactly the serialized game data.
        Assert.Equal(json, JsonConvert.SerializeObject(written));
        Assert.Equal(json, JsonConvert.SerializeObject(_context.Save.Value));
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, written.LastDevicePlayedId);
        Assert.InRange((DateTime.UtcNow - written.LastSaved).TotalSeconds, 0, 10);
        Assert.InRange(written.Saves[0].GetTotalPlayedTime, 1.9f, 2.1f);
        Assert.True(written.Saves[0].CurrentCondition.Find(c => c.UID == "tutorial-seen").Completed);

        // Deleting all data removes the save file but leaves the backup holding the last written
        // JSON.
        DataService.DeleteAllData();
        Assert.False(File.Exists(SaveFile));
        Assert.Equal(json, File.ReadAllText(BackupFile));
    }

    [Fact]
    public void StorySavesAreCreatedSelectedAndDeleted()
    {
        Boot();
        var first = _context.Save.CreateNewSave("A", false);
        // The second save uses the default argument. After one step the file holds both saves, and
        // the second starts at the first level.
        var second = _context.Save.CreateNewSave("B");
        EngineLoop.Step();
        Assert.Equal(2, JsonConvert.DeserializeObject<GameData>(File.ReadAllText(SaveFile)).Saves.Count);
        Assert.Equal(_context.FirstLevel.UID, second.LastOpenedLevel.LevelUID);

        first.Player1Infos.CurrentCharacter = 1;
        second.Player1Infos.CurrentCharacter = 0;
        second.CurrentCondition.Add(new PersistentGameCondition { UID = "tutorial-seen", Completed = true });
        // Switching the current save re-applies its data. Character 0 and the stored tutorial
        // entry turn both values on; the first save, with character 1 and no entry, turns them
        // off.
        _context.Save.Value.SetCurrentSave(second);
        Assert.True(_context.Player1WithRb.Value);
        Assert.True(_tutorialSeen.Completed.Value);
        _context.Save.Value.SetCurrentSave(first);
        Assert.False(_context.Player1WithRb.Value);
        Assert.False(_tutorialSeen.Completed.Value);

        // After deleting the first save and one step, the file holds only B.
        _context.Save.DeleteSavedStory(first, true);
        EngineLoop.Step();
        var saves = JsonConvert.DeserializeObject<GameData>(File.ReadAllText(SaveFile)).Saves;
        Assert.Equal("B", Assert.Single(saves).SaveName);
    }
}
