/*
 * Shows and applies one player's buddy choice for assist mode. The current buddy is read from the
 * player's entry in the current story save and matched to a `content` entry by its id with the
 * level part removed. `_index` points into `content`, and index 0 shows the text in place of a
 * sprite. `UpgradeIndex` and `DowngradeIndex` only move `_index` and redraw. The choice reaches
 * `action` only when `SetNewBuddy` or `SetCurrentBuddy` runs with assist mode enabled, or when
 * `RemoveBuddy` sends an empty id.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using UnityEngine.UI;


public class BuddyAssistMode : MonoBehaviour
{
    public ChangeBuddyAction action;
    public List<BuddyContent> content;
    public Image buddyImage;
    public Text text;
    public int playerId;
    public ReactiveSavedGame savedGame;

    [SerializeField]
    private BoolReactiveScriptable _assistModeEnabled;
    [SerializeField]
    private SliderToButtonHelper _slider;

    private int _index;

    /// <summary>
    /// Returns the part of the id before the first "lvl", so "abclvl3" gives "abc". Ids are
    /// expected to contain "lvl".
    /// </summary>
    public string parseBuddyWithNoLevel(string buddyUID)
    {
        int index = buddyUID.IndexOf("lvl", StringComparison.Ordinal);
        return buddyUID.Substring(0, index);
    }

    private void OnEnable()
    {
        StorySave data;
        savedGame.Value.TryGetCurrentStorySave(out data);
        // The slider's range follows the number of buddies opened in the current story save.
        _slider.Slider.maxValue = data.OpenBuddies.Count;
    }

    public void SetCurrentBuddy()
    {
        if (!isActiveAndEnabled)
            return;

        // Resyncs `_index` from the save before applying, discarding any unapplied slider moves.
        _index = CurrentBuddyIndex();
        UpdateBuddyLogic();
    }

    public void SetNewBuddy()
    {
        if (!isActiveAndEnabled)
            return;

        UpdateBuddyLogic();
    }

    private void UpdateBuddyLogic()
    {
        UpdateVisual();
        var id = content[_index].id;
        if (_assistModeEnabled.Value)
        {
            // Player 0 is passed as true and any other id as false.
            action.SetPlayer(playerId == 0 ? true : false);
            action.SetBuddyAndTrigger(id);
        }
        // Tells the slider helper the applied index so it can track the previous value.
        _slider.UpdatePreviousValue(_index);
    }

    private void UpdateVisual()
    {
        // Index 0 shows the text and hides the image; any other index does the reverse.
        text.gameObject.SetActive(_index == 0);
        buddyImage.enabled = _index != 0;
        buddyImage.sprite = content[_index].sprite;
        buddyImage.SetNativeSize();
    }

    public int CurrentBuddyIndex()
    {
        StorySave data;
        savedGame.Value.TryGetCurrentStorySave(out data);
        var currentBuddy = playerId == 0 ? data.Player1Infos.Buddy.BuddyUID : data.Player2Infos.Buddy.BuddyUID;
        if (string.IsNullOrEmpty(currentBuddy))
        {
            return 0;
        }

        // Compares ids without their level part, so a saved buddy at any level matches its
        // `content` entry. Entries with an empty id are skipped, and the first match wins.
        var index = content.FindIndex(x => !string.IsNullOrEmpty(x.id) && parseBuddyWithNoLevel(x.id) == parseBuddyWithNoLevel(currentBuddy));

        // An unknown saved buddy falls back to index 0.
        if (index < 0)
        {
            return 0;
        }

        return index;
    }

    public void UpgradeIndex()
    {
        _index++;
        // Clamps at the last entry, so repeated upgrades stay on `content.Count - 1`.
        if (_index == content.Count)
        {
            _index = content.Count - 1;
        }
        UpdateVisual();
    }

    public void DowngradeIndex()
    {
        _index--;
        if (_index < 0)
        {
            _index = 0;
        }
        UpdateVisual();
    }

    public void RemoveBuddy()
    {
        _index = 0;
        text.gameObject.SetActive(true);
        buddyImage.enabled = false;
        buddyImage.sprite = content[_index].sprite;
        buddyImage.SetNativeSize();
        action.SetPlayer(playerId == 0 ? true : false);
        // Sends an empty id to clear the buddy, even when assist mode is off.
        action.SetBuddyAndTrigger("");
    }
}

[Serializable]
public class BuddyContent
{
    public string id;
    public Sprite sprite;
}
