/*
 * ScriptableObject that holds the live GameData as a reactive value. On enable it subscribes
 * handlers that repair saves against LastGameLevel and sync Player1WithRb and orb values from the
 * selected save. It also creates and deletes story saves, optionally saving right away.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;

[CreateAssetMenu(fileName = "SavedGame", menuName = "CustomScriptables/ReactiveType/SavedGame")]
public class ReactiveSavedGame : TypeReactiveScriptable<ReactiveSavedGameProperty, GameData>
{
    public GameLevelInformation FirstGameLevel;
    public GameLevelInformation LastGameLevel;


    public BoolReactiveScriptable Player1WithRb;

    public UpdateOrbsValue UpdateOrbsValue;

    protected override void OnEnable()
    {
        base.OnEnable();
        Subscribe(TryFixSave);
        Subscribe(UpdatePlayer1Character);
    }

    private void TryFixSave(GameData obj)
    {
        obj.TryFixSaves(LastGameLevel.UID);
    }

    private void UpdatePlayer1Character(GameData obj)
    {
        if (obj.TryGetCurrentStorySave(out StorySave save))
        {
            // Character 0 maps to true and any other character to false.
            Player1WithRb.SetValue(save.Player1Infos.CurrentCharacter == 0);
            UpdateOrbsValue.UpdateOrbsValuesFromCurrentSave();
        }
    }

    protected override bool TryParse(string rawData, out GameData outer)
    {
        try
        {
            outer = JsonConvert.DeserializeObject<GameData>(rawData);
            return true;
        }
        catch (Exception e)
        {
            // A parse failure is written to the console and reported as false with a null result.
            Console.WriteLine(e);
            outer = null;
        }

        return false;
    }


    public StorySave CreateNewSave(string saveName, bool autoSave = true)
    {
        StorySave saveData = StorySave.Build(saveName, FirstGameLevel);
        // The new save is added to the list but not selected as the current one.
        _observable.Value.Saves.Add(saveData);

        if (!autoSave) return saveData;

        // The save is fire-and-forget; its result is ignored.
        DataService.SaveGameData(result =>
        {
           
        });

        return saveData;
    }

    public void DeleteSavedStory(StorySave saveToBeDeleted, bool autoSave)
    {
        _observable.Value.Saves.Remove(saveToBeDeleted);

        if (autoSave)
        {
            DataService.SaveGameData(result =>
            {
              
            });
        }
    }
}
