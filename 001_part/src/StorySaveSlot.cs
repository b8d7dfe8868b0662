/*
 * Shows one story save in the save menu and holds its selection state. Build stores the save and
 * its last level information, swaps the animator controller for PlatinumPlayer saves, calls
 * Refresh to fill the texts, icon, banner and played time, and then marks the slot as built.
 * Refresh can run again later to pick up renamed data. SetSelectedForDelete picks the confirmation
 * message, and OnHighLight raises an event carrying the save's UID.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
public class StorySaveSlot : SaveSlotObject
{
    public Text SaveName;
    public Text TimeAndMinutes;
    public Localize GameSet;
    public Text Orbs;
    public Text GamePercent;
    public Localize WorldName;
    public Image WorldImage;
    public Image       ArcadeModeIcon;
    
    [SerializeField] private Sprite    _fakeEndBanner;
    [SerializeField] private Sprite    _trueEndBanner;
    [SerializeField] private Animator  _animator;
    [SerializeField] private AnimatorOverrideController _animatorController;
    
    /// <summary>
    /// Level information for the save's last opened level; Refresh reads set, world names and
    /// banner from it, so Build must run before Refresh.
    /// </summary>
    private GameLevelInformation _saveInformation;
    [SerializeField] private Localize _messageLocalize;
    [SerializeField] private string _confirmDeleteMessageKey;
    [SerializeField] private string _confirmSelectionMessageKey;
    
    public VoidGameEvent OnDeleteSave;
    public StringGameEvent OnHighlightSlot;
    
    [SerializeField, ReadOnly] private StorySave _storySave;
    [ReadOnly]                 private bool      _selectedForDelete;
    private                              bool      _isBuilded;

    public bool SelectedForDelete => _selectedForDelete;

    public bool IsBuilded => _isBuilded;

    public void Build(StorySave save, GameLevelInformation lastLevelInformation)
    {
        _storySave         = save;
        _saveInformation = lastLevelInformation;

        if (save.PlatinumPlayer)
        {
            _animator.runtimeAnimatorController = _animatorController;
        }
        
        Refresh();
        _isBuilded = true;
    }

    public void Refresh()
    {
        SaveName.text = _storySave.SaveName;
        // The set name goes in as a suffix to the small world term, so the label reads as the
        // world name, " - ", then the set name.
        GameSet.TermSuffix = " - " + LocalizationManager.GetTranslation(_saveInformation.SetNameKey + "_SMALL");
        GameSet.SetTerm(_saveInformation.WorldName + "_SMALL");
        WorldName.SetTerm(_saveInformation.WorldName);
        
        ArcadeModeIcon.gameObject.SetActive(_storySave.ArcadeModeInfo.Platined);
        
        // The true-end banner takes priority over the fake-end one; with neither, the world's own
        // banner is shown.
        if (_storySave.WatchedTrueEnd)
        {
            WorldImage.sprite = _trueEndBanner;
        }
        else if (_storySave.WatchedFakeEnd)
        {
            WorldImage.sprite = _fakeEndBanner;
        }
        else
        {
            WorldImage.sprite = _saveInformation.WorldBanner;
        }
        TimeSpan span = TimeSpan.FromSeconds(_storySave.GetTotalPlayedTime);
        // Shows hours and minutes only; hours are the total hours of the span, so 25 hours shows as
        // "25:00".
        TimeAndMinutes.text = ((int)span.TotalHours).ToString("00") + ":" + span.ToString("mm");
    }

    public void SetSelectedForDelete(bool value)
    {
        _selectedForDelete = value;
        
        // The flag only changes the message term here; the controller reads SelectedForDelete to
        // choose between deleting and loading.
        if (SelectedForDelete)
        {
            _messageLocalize.SetTerm(_confirmDeleteMessageKey);
        }
        else
        {
            _messageLocalize.SetTerm(_confirmSelectionMessageKey);    
        }
    }

    public StorySave StorySave => _storySave;

    public void OnHighLight()
    {
        if (_storySave == null)
        {
            Debug.LogError("StorySaveSlot: SaveSlot with null story save value!");
        }
        else
        {
            OnHighlightSlot.Setup(_storySave.UID);
        }
        
        // The event is raised even when the save is null, only without a UID set up.
        OnHighlightSlot.Trigger();
    }
}
