/*
 * Drives the story-mode save menu. It mirrors the saves in the reactive current save as
 * StorySaveSlot objects, followed by one empty slot kept as the last sibling, and turns menu input
 * into a two-step select protocol. Each Update, while the saves container is active, it first
 * unarms the armed slot if focus has left it, then reads confirm, cancel and erase buttons from
 * both players. Confirm and erase go through OnSelectSlot: the first press on a slot arms it, and
 * a second press fires its SecondSelectionEvent, whose handlers (registered in Build and
 * FindEmptySlot) create, load or delete a save. Input is read only between the UI group's
 * finish-show and start-close events and is blocked during a delete animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static CustomEventSystem;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
public class SaveStoryModeController : MonoBehaviour
{
    /// <summary>
    /// Reactive holder of the game data; its Value.Saves list is what the slots are built from and
    /// what create and delete calls change.
    /// </summary>
    [SerializeField] private ReactiveSavedGame _currentSave;
    [SerializeField] private UIGroup _uiGroup;
    /// <summary>
    /// The slot that creates a new save, found among children including inactive ones and moved to
    /// last sibling so it comes after every save slot.
    /// </summary>
    private EmptySaveSlot             _emptyReference;

    [SerializeField] private StorySaveSlot _savedSlotPrefab;
    [SerializeField] private GameObject    _windowContent;
    [SerializeField] private RectTransform _savesContent;

    /// <summary>
    /// The armed slot, set by a first selection and cleared by a second selection, by a cancel, or
    /// when focus moves to another object.
    /// </summary>
    private SaveSlotObject _lastSelection;

    [SerializeField] private VoidGameEvent _onSelectSaveInitializedAction;
    [SerializeField] private VoidGameEvent _onSelectNewSaveAction;
    [SerializeField] private VoidGameEvent _onDeleteSaveAction;

    /// <summary>
    /// Slot objects in display order; after Build, index i shows saves[i].
    /// </summary>
    private List<SaveSlotObject> _slots = new List<SaveSlotObject>();

    /// <summary>
    /// Slot counter; Build resets it from the children, and Awake, FindEmptySlot and DeleteSave
    /// adjust it.
    /// </summary>
    private int          _currentChildrenCount;
    private IDisposable _disposable;

    [SerializeField] private LevelDataBase _levelDataBase;

    /// <summary>
    /// Gates ProcessPlayerCommands; false until the UI group finishes showing.
    /// </summary>
    private bool _canProcessInputs;
    /// <summary>
    /// Set when a save is chosen and not cleared in this class, so from then on OnSelectSlot
    /// ignores every selection.
    /// </summary>
    private bool _isLoadingSave;

    private void Awake()
    {
        _canProcessInputs = false;
        // Counts every SaveSlotObject child, inactive ones included; FindEmptySlot then takes one
        // off for the empty slot.
        _currentChildrenCount = GetComponentsInChildren<SaveSlotObject>(true).Length;

        FindEmptySlot();
        RegisterEvents();
    }

    private void RegisterEvents()
    {
        // Button presses during the group's open and close transitions are ignored because the
        // flag is only true between these two events.
        _uiGroup.OnFinishShow.Register(group => { _canProcessInputs = true; });
        _uiGroup.OnStartClose.Register(group => { _canProcessInputs = false; });
    }

    private void InternalUpdateSaves(GameData data)
    {
        // Rebuilds only while the window content is active in the hierarchy; otherwise the data is
        // left unread.
        if (!_windowContent.activeInHierarchy)
        {
            return;
        }

        if (_emptyReference == null)
        {
            FindEmptySlot();
        }

        Build(data.Saves);
    }

    /// <summary>
    /// Rebuilds from the current data and focuses the first slot, or the empty slot when there are
    /// none.
    /// </summary>
    public void UpdateSavesByCurrentSave()
    {
        InternalUpdateSaves(_currentSave.Value);

        EventSystem.SetSelectedGameObject(_slots.Count > 0 ? _slots[0].gameObject : _emptyReference.gameObject);
    }

    private void OnDisable() { _disposable?.Dispose(); }

    public void FindEmptySlot()
    {
        // Runs its body once, so the empty slot's handler is registered once and the counter is
        // decremented once.
        if (_emptyReference != null) return;

        _currentChildrenCount--;
        // Needs an EmptySaveSlot among the children, since the lines below dereference the result.
        _emptyReference = GetComponentInChildren<EmptySaveSlot>(true);
        (_emptyReference.transform as RectTransform)?.SetAsLastSibling();

        // Registers CreateNewSave for the empty slot's second selection, together with a condition
        // that is true when the empty slot is not active and enabled.
        _emptyReference.SecondSelectionEvent.Register(CreateNewSave,
                                                      () => !_emptyReference.isActiveAndEnabled);
    }

    private void CreateNewSave()
    {
        // Fires the empty slot's unselect before the new save is created and the slots are
        // rebuilt.
        _emptyReference.UnSelectEvent.Trigger();
        // The new save is selected at once, so no further confirm is needed; SelectSave then
        // raises the new-save or loaded-save event depending on ValidSave.
        var save = _currentSave.CreateNewSave("NewSave", true);
        Build(_currentSave.Value.Saves);
        SelectSave(save);
    }

    /// <summary>
    /// Matches the number of slot objects to saves.Count, then builds slots not yet built or holding
    /// a different save.
    /// Example: 3 saves and 1 slot adds 2 slots; 1 save and 3 slots hides and drops the first 2.
    /// </summary>
    public void Build(List<StorySave> saves)
    {
        var cnt = saves.Count;

        // Collects every StorySaveSlot child, inactive ones included, so slots hidden by an
        // earlier shrink are reused before any new one is instantiated.
        _slots = GetComponentsInChildren<StorySaveSlot>(true).Select(x => (SaveSlotObject) x).ToList();
        _currentChildrenCount = _slots.Count;

        // With no saves, no save slot is touched and focus goes to the empty slot.
        if (cnt != 0)
        {
            // Example: 2 saves and 5 children give deltaCnt -3, so three slots are hidden and
            // removed from the list, leaving two.
            var deltaCnt = cnt - _currentChildrenCount;
            var negative = deltaCnt < 0;

            if (deltaCnt != 0)
            {
                deltaCnt = Mathf.Abs(deltaCnt);

                if (!negative)
                {
                    for (var i = 0; i < deltaCnt; i++)
                    {
                        var slot = Instantiate(_savedSlotPrefab, _savesContent);
                        _slots.Add(slot);
                        _currentChildrenCount++;
                    }
                }
                else
                {
                    for (var i = 0; i < deltaCnt; i++)
                    {
                        _currentChildrenCount--;
                        // Hidden slots stay children of the content, so the next Build collects
                        // them again.
                        _slots[0].gameObject.SetActive(false);
                        _slots.RemoveAt(0);
                    }
                }
            }

            // Indexing _slots[i] needs at least cnt slots, which the resize above provides.
            for (var i = 0; i < cnt; i++)
            {
                SaveSlotObject currentSlot = _slots[i];
                var            saveSlot    = currentSlot.GetComponent<StorySaveSlot>();
                currentSlot.gameObject.SetActive(true);

                // Built slots keep their handlers, so they are never registered twice; a built slot
                // is only rebuilt when it holds a different save.
                var isBuilded = saveSlot.IsBuilded;
                if (!isBuilded || saveSlot.StorySave != saves[i])
                {
                    var save = saves[i];
                    // Names follow list position, so the third save becomes "Slot 3" each time it
                    // is rebuilt.
                    save.SaveName = "Slot " + (i + 1);
                    // The slot shows the save's last opened level, or the first level when that id
                    // is not found.
                    saveSlot.Build(save, GetLevelInformationForLastOpenedLevel(save.LastOpenedLevel));

                    if (!isBuilded)
                    {
                        // The handler reads SelectedForDelete at the moment of the second confirm,
                        // so the same slot either deletes or loads depending on whether erase or
                        // confirm armed it.
                        saveSlot.SecondSelectionEvent.Register(
                                                               () =>
                                                               {
                                                                   if (saveSlot.SelectedForDelete)
                                                                       DeleteSave(saveSlot);
                                                                   else
                                                                       SelectSave(saveSlot);
                                                               },
                                                               () => saveSlot.gameObject == null ||
                                                                     !saveSlot.gameObject.activeSelf ||
                                                                     !saveSlot.gameObject.activeInHierarchy);
                    }
                    
                    // Focus ends on the last slot rebuilt in this pass.
                    EventSystem.SetSelectedGameObject(saveSlot.gameObject);
                }
            }
        }
        else
        {
            EventSystem.SetSelectedGameObject(_emptyReference.gameObject);
        }

        (_emptyReference.transform as RectTransform)?.SetAsLastSibling();
    }

    private GameLevelInformation GetLevelInformationForLastOpenedLevel(SaveOpenLevel lastOpenedLevel)
    {
        // The boolean result is ignored; a null information alone triggers the fallback.
        _levelDataBase.TryGetLevelById(lastOpenedLevel.LevelUID, out var information);

        if (information == null)
        {
            information = _levelDataBase.GetFirstLevelInformation();
        }

        return information;
    }

    private void Update()
    {
        // While the saves container is inactive, neither selection tracking nor input runs.
        if (!_savesContent.gameObject.activeSelf) return;

        DoRemoveAutoLastSelection();
        ProcessPlayerCommands();
    }

    private void DoRemoveAutoLastSelection()
    {
        if (_lastSelection == null) return;

        // When navigation moves focus off the armed slot, the slot is unarmed, so a later confirm
        // starts again from the first step.
        if (EventSystem.currentSelectedGameObject != _lastSelection.gameObject)
        {
            _lastSelection.UnSelectEvent.Trigger();
            _lastSelection = null;
        }
    }

    private void ProcessPlayerCommands()
    {
        if (!_canProcessInputs) return;

        // Either player can drive the menu; at most one command is handled per frame, with confirm
        // checked before cancel and erase.
        if (GameInput.Instance.InputP1.GetButtonDown("MenuConfirm") ||
            GameInput.Instance.InputP2.GetButtonDown("MenuConfirm"))
        {
            ProcessConfirmCommand();
        }
        else if (GameInput.Instance.InputP1.GetButtonDown("MenuCancel") ||
                 GameInput.Instance.InputP2.GetButtonDown("MenuCancel"))
        {
            ProcessCancelCommand();
        }
        else if (GameInput.Instance.InputP1.GetButtonDown("MenuChangeCharacter") ||
                 GameInput.Instance.InputP2.GetButtonDown("MenuChangeCharacter"))
        {
            ProcessEraseCommand();
        }
    }

    private void ProcessConfirmCommand()
    {
        var selection = EventSystem.currentSelectedGameObject.GetComponent<SaveSlotObject>();

        // Ignores the press while the selected slot reports IsPlayingUnselect.
        if (selection == null || selection.IsPlayingUnselect) return;

        switch (selection)
        {
            case StorySaveSlot slot:
                // Confirming a slot that is not armed clears its delete flag, so the first press
                // arms it for loading; confirming the armed slot keeps the flag, and the second
                // press acts on it.
                if (_lastSelection != slot)
                {
                    slot.SetSelectedForDelete(false);
                }

                OnSelectSlot(slot);
                break;

            case EmptySaveSlot emptySaveSlot:
                // Uses the stored empty-slot reference, the one that has CreateNewSave registered.
                OnSelectSlot(_emptyReference);
                break;
        }
    }

    private void ProcessCancelCommand()
    {
        var selection = EventSystem.currentSelectedGameObject.GetComponent<SaveSlotObject>();

        // With nothing armed, cancel closes the whole menu; with a slot armed, it only unarms that
        // slot, and only while the slot still holds focus.
        if (_lastSelection == null)
        {
            _uiGroup.Close();
            return;
        }

        if (selection == null || selection.IsPlayingUnselect || _lastSelection != selection) return;

        _lastSelection.UnSelectEvent.Trigger();
        _lastSelection = null;
    }

    private void ProcessEraseCommand()
    {
        // Erase works only when nothing is armed; it arms the focused save slot with the delete
        // flag, so the next confirm on it deletes the save.
        if (_lastSelection != null) return;

        var selection = EventSystem.currentSelectedGameObject.GetComponent<SaveSlotObject>();

        if (selection == null || selection.IsPlayingUnselect) return;

        switch (selection)
        {
            case StorySaveSlot slot:
                slot.SetSelectedForDelete(true);
                OnSelectSlot(slot);
                break;
        }
    }

    private void DeleteSave(StorySaveSlot storySaveSlot)
    {
        // The save leaves the data first; the slot object stays until its Delete animation ends.
        _currentSave.DeleteSavedStory(storySaveSlot.StorySave, true);
        _onDeleteSaveAction.Trigger();
        
        storySaveSlot.OnDeleteSave.Trigger();
        
        // Turning off the event system and inputs during the animation keeps focus and commands
        // away from the slot being deleted.
        _canProcessInputs             = false;
        EventSystem.enabled = false;

        // The registration's last argument reads finished, which the callback sets to true once it
        // has run.
        bool finished = false;

        storySaveSlot.AnimatorManager.RegisterOnFinishAnimation("Delete", () =>
                                                                          {
                                                                              finished             = true;
                                                                              EventSystem.enabled   = true;
                                                                              _canProcessInputs    = true;
                                                                              storySaveSlot.gameObject.SetActive(false);
                                                                              // The index is taken before removal so focus moves
                                                                              // to the slot that takes the deleted one's place.
                                                                              // Example: deleting index 1 of 3 focuses the former
                                                                              // index 2, now at 1; deleting the last one focuses
                                                                              // the empty slot.
                                                                              var index = _slots.IndexOf(storySaveSlot);
                                                                              _slots.Remove(storySaveSlot);
                                                                              if (_slots.Count > 0 && index <= _slots.Count - 1)
                                                                              {
                                                                                  EventSystem.SetSelectedGameObject(_slots[index].gameObject);
                                                                              }
                                                                              else
                                                                              {
                                                                                  EventSystem.SetSelectedGameObject(_emptyReference
                                                                                      .gameObject);
                                                                              }
                                                                              Destroy(storySaveSlot.gameObject);
                                                                              _currentChildrenCount--;
                                                                              // Renumbers the names so they stay consecutive after
                                                                              // the removal.
                                                                              UpdateSaveSlotNames();
                                                                          },
                                                                          () => finished);
    }

    private void UpdateSaveSlotNames()
    {
        // Names in the data are renumbered by list position, then built slots read them again
        // through Refresh.
        for (int i = 0; i < _currentSave.Value.Saves.Count; i++)
        {
            _currentSave.Value.Saves[i].SaveName = "Slot " + (i + 1);
        }

        for (int i = 0; i < _slots.Count; i++)
        {
            var saveSlot = _slots[i].GetComponent<StorySaveSlot>();
            if (saveSlot.IsBuilded)
            {
                saveSlot.Refresh();
            }
        }
    }

    private void SelectSave(StorySaveSlot storySaveSlot) { SelectSave(storySaveSlot.StorySave); }

    private void SelectSave(StorySave storySave)
    {
        // Once this is set, OnSelectSlot ignores all further selections in this component.
        _isLoadingSave = true;
        _currentSave.Value.SetCurrentSave(storySave);
        // A save that is not ValidSave counts as a new game and raises the new-save event;
        // otherwise the loaded-save event is raised.
        if (!storySave.ValidSave)
        {
            // SET NEW GAME INITIAL SETTINGS
            _onSelectNewSaveAction.Trigger();
        }
        else
        {
            _onSelectSaveInitializedAction.Trigger();
        }
    }

    /// <summary>
    /// The first confirm arms a slot and a second confirm on the same slot fires its action;
    /// confirming another slot unselects the armed one and arms that one.
    /// </summary>
    public void OnSelectSlot(SaveSlotObject obj)
    {
        // After a save is chosen, nothing is armed or fired.
        if (_isLoadingSave) return;

        if (_lastSelection != null && _lastSelection != obj)
        {
            _lastSelection.UnSelectEvent.Trigger();
        }

        if (_lastSelection == obj)
        {
            // The armed reference is cleared after the handler runs, so a later press on the same
            // slot starts from the first step again.
            obj.SecondSelectionEvent.Trigger();
            _lastSelection = null;
        }
        else
        {
            obj.FirstSelectionEvent.Trigger();
            _lastSelection = obj;
        }
    }

    public void FocusFirstSaveSlot()
    {
        // Clearing first makes the target selected anew even when it already held focus.
        EventSystem.SetSelectedGameObject(null);
        
        if (_slots.Count > 0)
        {
            EventSystem.SetSelectedGameObject(_slots[0].gameObject);
        }
        else
        {
            EventSystem.SetSelectedGameObject(_emptyReference.gameObject);
        }
    }
}
