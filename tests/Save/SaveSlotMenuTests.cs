/*
 * Builds the story save menu by hand from a layered canvas, a UI group, a slot prefab and an empty
 * slot, then drives it with simulated menu actions or direct slot selection. Each test boots fresh
 * services, creates saves, opens the menu and then checks three things: the slot list, the save
 * file on disk and which selection events fired. Boot must run before NewSave and Menu, since both
 * read the context it stores.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using I2.Loc;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Loader;

public class SaveSlotMenuTests : Host
{
    /// <summary>
    /// Records, in order, the menu's new-save and load-save events and any slot unselect events a
    /// test hooks up.
    /// </summary>
    private readonly List<string> _heard = new List<string>();
    private ContextLayout.Context _context;

    /// <summary>
    /// Adds a named child with one component under the parent, keeping local layout because
    /// worldPositionStays is false.
    /// </summary>
    private static T Child<T>(Component parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    // A slot with its animator (Idle, Unselect and Delete states) and its selection events heard.
    private T Slot<T>(GameObject go) where T : SaveSlotObject
    {
        // Unselect lasts 0.3 s and Delete 0.5 s; the delete test's 1 s run is long enough to cover
        // the Delete clip.
        go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
        {
            animationClips = new[] { new AnimationClip { name = "Idle" }, new AnimationClip { name = "Unselect", length = 0.3f }, new AnimationClip { name = "Delete", length = 0.5f } }
        };
        var slot = go.AddComponent<T>();
        slot.AnimatorManager = go.AddComponent<AnimatorManager>();
        return slot;
    }

    private StorySaveSlot SlotPrefab()
    {
        // The menu gets this as its saved-slot prefab. Each text, localize and image part is a
        // real child, so the tests can read what a slot shows.
        var slot = Slot<StorySaveSlot>(EngineLoop.NewPrefab("SaveSlot", typeof(RectTransform)));
        slot.SaveName = Child<Text>(slot, "Name");
        slot.TimeAndMinutes = Child<Text>(slot, "Time");
        slot.GameSet = Child<Localize>(slot, "Set");
        slot.WorldName = Child<Localize>(slot, "World");
        slot.WorldImage = Child<Image>(slot, "Banner");
        slot.ArcadeModeIcon = Child<Image>(slot, "Arcade");
        Set(slot, "_messageLocalize", Child<Localize>(slot, "Message"));
        Set(slot, "_animator", slot.GetComponent<Animator>());
        return slot;
    }

    // The save menu panel on a one-layer canvas: the saves list (ending with the empty slot) is built when it shows.
    private SaveStoryModeController Menu()
    {
        // The layer definition carries the layer prefab, the canvas lists only that layer, and the
        // group then targets it.
        var layer = Asset<UILayerDefinition>(("LayerPrefab", EngineLoop.NewPrefab("Layer", typeof(RectTransform), typeof(CanvasGroup))));
        var canvas = EngineLoop.NewPrefab("UI", typeof(RectTransform), typeof(UILayeredCanvas));
        Set(canvas.GetComponent<UILayeredCanvas>(), "_layers", new List<UILayerDefinition> { layer });
        var window = new GameObject("SaveMenu", typeof(RectTransform), typeof(CanvasGroup));
        // The window stays inactive while its components and fields are wired, and is activated
        // only once all of them are set.
        window.SetActive(false);
        var group = window.AddComponent<UIGroup>();
        Set(group, "_id", "SaveMenu");
        Set(group, "_layeredCanvasDefinition", Asset<UILayeredCanvasDefinition>(("LayeredCanvasPrefab", canvas.GetComponent<UILayeredCanvas>())));
        Set(group, "_layerDefinition", layer);
        // The line after the rect transform turns off the group's show animations, so the short
        // run at the end of Menu is enough to show it.
        Set(group, "_canvasGroup", window.GetComponent<CanvasGroup>());
        Set(group, "_rectTransform", window.transform);
        ((UIGroupAnimations)Get(group, "_uiGroupAnimations")).Type = UIGroupAnimations.AnimationType.None;
        var saves = Child<RectTransform>(window.transform, "Saves");
        Slot<EmptySaveSlot>(Child<RectTransform>(saves, "EmptySlot").gameObject);
        var menu = window.AddComponent<SaveStoryModeController>();
        Set(menu, "_currentSave", _context.Save);
        Set(menu, "_uiGroup", group);
        Set(menu, "_savedSlotPrefab", SlotPrefab());
        Set(menu, "_windowContent", window);
        Set(menu, "_savesContent", saves);
        // The two selection events append "new save" and "load save" to the heard list.
        Set(menu, "_levelDataBase", _context.Levels);
        ((VoidGameEvent)Get(menu, "_onSelectNewSaveAction")).Register(() => _heard.Add("new save"));
        ((VoidGameEvent)Get(menu, "_onSelectSaveInitializedAction")).Register(() => _heard.Add("load save"));
        // The slot list is rebuilt from the current save each time the group starts showing.
        group.OnStartShow.Register(g => menu.UpdateSavesByCurrentSave());
        window.SetActive(true);
        EngineLoop.Step();
        group.Show();
        EngineLoop.Run(0.1f);
        return menu;
    }

    private StorySave NewSave(float playedSeconds, int character)
    {
        // The save is given an empty name. The names shown come from list position: two saves read
        // Slot 1 and Slot 2, and after the first is deleted the remaining one reads Slot 1.
        var save = _context.Save.CreateNewSave("", false);
        save.GetTotalPlayedTime = playedSeconds;
        save.Player1Infos.CurrentCharacter = character;
        return save;
    }

    /// <summary>
    /// Press and release fall on separate steps, so the action registers as one press.
    /// </summary>
    private static void Press(string action)
    {
        HostDevice.PressAction(GameInput.Instance.InputP1, action);
        EngineLoop.Step();
        HostDevice.ReleaseAction(GameInput.Instance.InputP1, action);
        EngineLoop.Step();
    }

    private static StorySaveSlot[] Slots(Component menu) => menu.GetComponentsInChildren<StorySaveSlot>();

    private void Boot()
    {
        _context = ContextLayout.Services("127.0.0.1", 9);
        EngineLoop.Boot();
        EngineLoop.Step();
    }

    [Fact]
    public void TheMenuListsTheSavesDeletesOneAndLoadsAnother()
    {
        Boot();
        var first = NewSave(600f, 0);
        var second = NewSave(5400f, 1);
        // Pointing the second save at the last level makes its slot show WORLD_4, while the first
        // shows WORLD_1.
        second.LastOpenedLevel.LevelUID = _context.LastLevel.UID;
        var menu = Menu();
        var slots = Slots(menu);
        Assert.Equal(new[] { "Slot 1", "Slot 2" }, System.Array.ConvertAll(slots, s => s.SaveName.text));
        // 5400 s is 90 minutes, shown as hours and minutes: 01:30.
        Assert.Equal("01:30", slots[1].TimeAndMinutes.text);
        Assert.Equal("WORLD_4", slots[1].WorldName.mTerm);
        Assert.Equal("WORLD_1", slots[0].WorldName.mTerm);
        foreach (var slot in slots)
            slot.OnDeleteSave.Register(() => slot.AnimatorManager.Play("Delete"));

        CustomEventSystem.EventSystem.SetSelectedGameObject(slots[0].gameObject);
        // With the first slot selected, changing character and then confirming deletes that save.
        // The 1 s run covers the 0.5 s Delete clip before the file and the list are checked.
        Press("MenuChangeCharacter");
        Press("MenuConfirm");
        EngineLoop.Run(1f);
        Assert.Equal(second.UID, Assert.Single(SavedGame().Saves).UID);
        Assert.Equal("Slot 1", Assert.Single(Slots(menu)).SaveName.text);

        // Two confirms on the remaining slot fire only the load-save event, and that save becomes
        // the current one.
        Press("MenuConfirm");
        Press("MenuConfirm");
        Assert.Equal(new[] { "load save" }, _heard);
        Assert.True(_context.Save.Value.TryGetCurrentStorySave(out var current));
        Assert.Same(second, current);
    }

    [Fact]
    public void ConfirmingAnotherSlotUnselectsTheFirstAndTheEmptySlotCreatesASave()
    {
        Boot();
        NewSave(0f, 0);
        var menu = Menu();
        var slot = Assert.Single(Slots(menu));
        var empty = menu.GetComponentInChildren<EmptySaveSlot>();
        slot.UnSelectEvent.Register(() => _heard.Add("slot unselected"));

        // Selecting a second slot unselects the first. Selecting the empty slot again creates a
        // save, and after a step both the file and the list hold two.
        menu.OnSelectSlot(slot);
        menu.OnSelectSlot(empty);
        Assert.Equal(new[] { "slot unselected" }, _heard);
        menu.OnSelectSlot(empty);
        EngineLoop.Step();
        Assert.Equal(new[] { "slot unselected", "new save" }, _heard);
        Assert.Equal(2, SavedGame().Saves.Count);
        Assert.Equal(2, Slots(menu).Length);
    }

    [Fact]
    public void WithNoSavesConfirmingTheFocusedEmptySlotTwiceCreatesAndStartsASave()
    {
        Boot();
        var menu = Menu();
        // With no saves only the empty slot exists and already has focus, so two confirms need no
        // explicit selection.
        Assert.Empty(Slots(menu));

        Press("MenuConfirm");
        Press("MenuConfirm");
        Assert.Equal(new[] { "new save" }, _heard);
        Assert.Single(SavedGame().Saves);
        Assert.True(_context.Save.Value.TryGetCurrentStorySave(out _));
    }

    /// <summary>
    /// Reads the save file from disk, so the checks see what was written rather than the in-memory
    /// data.
    /// </summary>
    private GameData SavedGame() => JsonConvert.DeserializeObject<GameData>(File.ReadAllText(Path.Combine(DataPath, "SaveSky.racket")));
}
