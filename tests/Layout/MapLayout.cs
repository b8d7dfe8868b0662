using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using static Loader;
using Talk = MapBuddyTalkController;

/// <summary>
/// The world map scene as the project holds it (its scene and prefabs are not in the repo): level 1 (played) and
/// level 2 (the last opened one, behind a gate of 10 orbs) joined by a dotted track, a buddy waypoint below level 1
/// and the arcade waypoint above it, the two map characters, the big level popup and the buddy talk panel on a
/// layered canvas, and the MapNavigationController that sets the map going. Built inactive: a test changes the
/// save, then activates Root. Shared by the tests and the example.
/// </summary>
public static class MapLayout
{
    /// <summary>
    /// Buddy 1 is given to a player in the save. Buddy 2 is opened and is the one met at the buddy
    /// waypoint.
    /// </summary>
    public const string Buddy1 = "buddy01lvl01", Buddy2 = "buddy02lvl01";

    public sealed class Map
    {
        public GameObject Root;
        public ReactiveSavedGame Save;
        public StorySave Story;
        public GameLevelInformation Level1, Level2;
        public LevelMapWayPoint W1, W2;
        public BuddyMapWayPoint BuddyPoint;
        public ArcadeModeMapWayPoint ArcadePoint;
        public MapCharacter Rb, Rg;
        public MapCharacterController Party;
        public BigLevelPopup BigPopup;
        public Talk Talk;
        public IntReactiveScriptable Orbs;
        public ArcadeModeData Arcade;
    }

    public static Map Build()
    {
        var m = new Map { Root = new GameObject("Map") };
        m.Root.SetActive(false);
        var root = m.Root.transform;
        GameLayout.MainCamera();
        m.Level1 = Asset<GameLevelInformation>(("SetNameKey", "SET_1"), ("SetBanner", new Sprite { name = "Set1Banner" }));
        m.Level2 = Asset<GameLevelInformation>(("SetNameKey", "SET_2"), ("SetBanner", new Sprite { name = "Set2Banner" }));
        m.Save = LevelLayout.StorySave(m.Level1);
        m.Save.Player1WithRb.SetValue(true);
        m.Save.Value.TryGetCurrentStorySave(out m.Story);
        // Level 1 is played with 1200 points and one of its two missions done. The two banner
        // icons in LevelPoint match these two missions.
        m.Story.SavedLevels.Add(new SavedGameLevel
        {
            LevelUID = m.Level1.UID, LevelScore = 1200,
            Missions = new List<SavedMission> { new SavedMission { Completed = true }, new SavedMission() }
        });
        // Opening level 2 makes it the last opened level.
        m.Story.ProcessOpenLevelProgressLogic(m.Level2);
        m.Story.AddOpenBuddy(Buddy2);
        m.Story.ChangePlayerBuddy(true, Buddy1);
        // Seven orbs, fewer than the 10 that W2's gate below asks for.
        m.Orbs = Asset<IntReactiveScriptable>(("_defaultValue", 7));
        // The buddy database, the change-buddy action and the arcade data all read the same save.
        var buddies = Asset<BuddyDataBase>(("Buddies", new[] { BuddyInfo(Buddy1), BuddyInfo(Buddy2) }), ("CurrentSave", m.Save));
        var changeBuddy = Asset<ChangeBuddyAction>(("_saveGame", m.Save), ("_buddies", buddies));
        m.Arcade = Asset<ArcadeModeData>(("_save", m.Save), ("_arcadeModeLevels", new List<GameLevelInformation> { m.Level1, m.Level2 }),
            ("_goToSceneOnExit", Asset<ChangeSceneAction>(("_sceneName", "Map"))));

        m.W1 = LevelPoint(m, "W1", Vector3.zero, m.Level1);
        m.W2 = LevelPoint(m, "W2", new Vector3(4f, 0f), m.Level2);
        Set(m.W2, "_useBlockedPopup", true);
        // W2 compares against the fixed count below instead of the maximum orbs.
        Set(m.W2, "_compareWithMaxOrbs", false);
        Set(m.W2, "_orbsToCompare", 10);
        // The points sit at W1 (0, 0), W2 (4, 0), buddy (0, -3) and arcade (0, 3), which matches
        // the link directions below.
        m.BuddyPoint = WayPoint<BuddyMapWayPoint>(root, "Buddy", new Vector3(0f, -3f));
        m.BuddyPoint.BuddyUID = Buddy2;
        Set(m.BuddyPoint, "_changeBuddyAction", changeBuddy);
        m.ArcadePoint = WayPoint<ArcadeModeMapWayPoint>(root, "Arcade", new Vector3(0f, 3f));
        Link(m.W1, m.W2, "Right", "Left");
        Link(m.W1, m.BuddyPoint, "Down", "Up");
        Link(m.W1, m.ArcadePoint, "Up", "Down");

        m.Rb = Character(root, "RacketBoy");
        m.Rg = Character(root, "RacketGirl");
        m.Party = Obj("Party", root).AddComponent<MapCharacterController>();
        Set(m.Party, "_player1WithRb", m.Save.Player1WithRb);
        Set(m.Party, "_rbMapCharacter", m.Rb);
        Set(m.Party, "_rgMapCharacter", m.Rg);

        var canvas = Canvas();
        m.BigPopup = Panel(root, "BigLevelPopup", canvas).gameObject.AddComponent<BigLevelPopup>();
        // Panel already added the UIGroup, and the popup uses that same one.
        m.BigPopup.UIGroup = m.BigPopup.GetComponent<UIGroup>();
        m.BigPopup.AnimatorManager = Animated(m.BigPopup.gameObject, "Idle");
        Set(m.BigPopup, "_missionGroupInfo", Obj("Missions", m.BigPopup.transform));
        Set(m.BigPopup, "_levelMissionGroupSaveStateRender", Obj("Banners", m.BigPopup.transform).AddComponent<LevelMissionGroupSaveStateRender>());
        Set(m.BigPopup, "_arcadeModeGroupInfo", Obj("ArcadeInfo", m.BigPopup.transform));
        Set(m.BigPopup, "_arcadeModeBanner", new Sprite { name = "ArcadeBanner" });
        Set(m.BigPopup, "_levelBannnerImg", Obj("Banner", m.BigPopup.transform).AddComponent<Image>());
        m.Talk = BuddyTalk(root, canvas, m.Save.Player1WithRb);

        var navigation = Obj("MapNavigation", root).AddComponent<MapNavigationController>();
        Set(navigation, "_save", m.Save);
        Set(navigation, "_buddies", buddies);
        Set(navigation, "_changeBuddyAction", changeBuddy);
        Set(navigation, "_arcadeModeData", m.Arcade);
        Set(navigation, "_worlds", new List<MapWorldConfig> { new MapWorldConfig { World = World(root, m) } });
        Set(navigation, "_characterController", m.Party);
        Set(navigation, "_bigLevelPopup", m.BigPopup);
        Set(navigation, "_buddyTalkController", m.Talk);
        return m;
    }

    private static MapWorld World(Transform root, Map m)
    {
        var world = Obj("World1", root).AddComponent<MapWorld>();
        world.WayPoints = new List<BaseMapWayPoint> { m.W1, m.W2, m.BuddyPoint, m.ArcadePoint };
        return world;
    }

    private static BuddyInformation BuddyInfo(string id)
    {
        var inGame = EngineLoop.NewPrefab(id, typeof(BuddyProfile), typeof(SimpleBuddy));
        Set(inGame.GetComponent<BuddyProfile>(), "_id", id);
        var map = EngineLoop.NewPrefab(id + "Map", typeof(DestroyAt), typeof(MapBuddy));
        map.GetComponent<MapBuddy>().DestroyAt = map.GetComponent<DestroyAt>();
        return new BuddyInformation { InGamePrefab = inGame.GetComponent<SimpleBuddy>(), MapPrefab = map.GetComponent<MapBuddy>() };
    }

    public static GameObject Obj(string name, Transform parent, Vector3 position = default)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        // Set after parenting with worldPositionStays false, so the position is relative to the
        // parent.
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>An animator whose controller has these states (the first is the entry state).</summary>
    public static AnimatorManager Animated(GameObject go, params string[] states)
    {
        // Every clip lasts 0.3 s. ClipTransitions plays a state when the trigger of the same name
        // is set.
        var controller = new RuntimeAnimatorController
        {
            animationClips = states.Select(s => new AnimationClip { name = s, length = 0.3f }).ToArray()
        };
        go.AddComponent<Animator>().runtimeAnimatorController = controller;
        go.AddComponent<ClipTransitions>();
        return go.AddComponent<AnimatorManager>();
    }

    private static T WayPoint<T>(Transform root, string name, Vector3 position) where T : BaseMapWayPoint
    {
        var go = Obj(name, root, position);
        // Half a unit above the waypoint.
        var pivot = Obj("PlayerPivot", go.transform, new Vector3(0f, 0.5f));
        var wayPoint = go.AddComponent<T>();
        wayPoint.WayPointUID = name;
        wayPoint.PlayerPivot = pivot.transform;
        wayPoint.AnimatorManager = Animated(go, "Locked", "Avaliable", "Played", "Completed");
        return wayPoint;
    }

    /// <summary>A level node whose state event plays its animator state, with its small and blocked popup prefabs.</summary>
    private static LevelMapWayPoint LevelPoint(Map m, string name, Vector3 position, GameLevelInformation level)
    {
        var wayPoint = WayPoint<LevelMapWayPoint>(m.Root.transform, name, position);
        wayPoint.LevelInfo = level;
        wayPoint.SmallLevelPopupPivot = Obj("PopupPivot", wayPoint.transform, new Vector3(0f, 1.5f)).transform;
        wayPoint.LevelMapWayPointState.Register(wayPoint.AnimatorManager.Play);

        var small = EngineLoop.NewPrefab(name + "SmallPopup");
        var popup = small.AddComponent<SmallLevelPopup>();
        popup.AnimatorManager = Animated(small, "Open", "Close");
        // This is the same Animator that Animated just added.
        popup.PopupAnimator = small.GetComponent<Animator>();
        popup.OneMissionAC = new AnimatorOverrideController { name = "OneMission" };
        var icons = Obj("Icons", small.transform).AddComponent<LevelMissionGroupIconSaveStateRender>();
        Set(icons, "_icons", new List<LevelMissionBannerIcon> { Icon(icons.transform), Icon(icons.transform) });
        Set(popup, "_levelMissionGroupIconSaveStateRender", icons);
        Set(popup, "_scoreText", Obj("Score", small.transform).AddComponent<TextMesh>());
        Set(popup, "_characterSpriteRenderer", Obj("Character", small.transform).AddComponent<SpriteRenderer>());
        Set(popup, "_player1WithRb", m.Save.Player1WithRb);
        Set(wayPoint, "_smallLevelPopupPrefab", popup);

        var blocked = EngineLoop.NewPrefab(name + "BlockedPopup").AddComponent<BlockedLevelPopup>();
        blocked.AnimatorManager = Animated(blocked.gameObject, "Open", "Unlock", "Close");
        Set(blocked, "_playerCurrentOrbs", m.Orbs);
        Set(blocked, "_player1WithRb", m.Save.Player1WithRb);
        Set(blocked, "_textMesh", Obj("Orbs", blocked.transform).AddComponent<TextMesh>());
        Set(wayPoint, "_levelBlockedPopupPrefab", blocked);
        return wayPoint;
    }

    private static LevelMissionBannerIcon Icon(Transform parent)
    {
        var go = Obj("Icon", parent);
        var icon = go.AddComponent<LevelMissionBannerIcon>();
        Set(icon, "_animatorManager", Animated(go, "Idle"));
        return icon;
    }

    /// <summary>Two-way link: a dotted track from a to b, walked forward from a and backward from b; b opens it.</summary>
    private static void Link(BaseMapWayPoint a, BaseMapWayPoint b, string aToB, string bToA)
    {
        // The track is a child of a, and its curve runs from a's origin to b's offset. W1 to W2
        // gives (0, 0) to (4, 0).
        var track = Obj("Track" + a.name + b.name, a.transform).AddComponent<DotTrackRender>();
        Set(track, "_curve", LevelLayout.Path(Vector3.zero, b.transform.position - a.transform.position));
        Set(track, "_dotTrackPrefab", EngineLoop.NewPrefab("Dot"));
        // Dots are 50 apart and appear 0.05 s after one another.
        Set(track, "_distanceBetweenPoints", 50f);
        Set(track, "_delayBetweenCreatePoints", 0.05f);
        Set(a, aToB, new MoveBaseMapWayPointData { TargetWayPoint = b, TargetTrack = track });
        // The way back reuses the same track, walked in reverse.
        Set(b, bToA, new MoveBaseMapWayPointData { TargetWayPoint = a, TargetTrack = track, DoInverseMove = true });
        b.TracksToUnlock.Add(track);
    }

    /// <summary>A map character: its walker on the root, its animator on a child "Visual", and its pivots.</summary>
    private static MapCharacter Character(Transform root, string name)
    {
        var go = Obj(name, root);
        var walker = go.AddComponent<MapPathWalker>();
        Set(walker, "_moveSpeed", 10f);
        Set(walker, "_customMoveLerpDuration", 0.15f);
        var character = go.AddComponent<MapCharacter>();
        character.MapPathWalker = walker;
        character.OtherPlayerPivor = Obj("OtherPlayerPivot", go.transform, new Vector3(-0.8f, 0f)).transform;
        character.BuddyPivor = Obj("BuddyPivot", go.transform, new Vector3(0.6f, 0.4f)).transform;
        // The animator sits on the child, so a finished DropOut hides only Visual and leaves the
        // walker and pivots active.
        character.AnimatorManager = Animated(Obj("Visual", go.transform), "DropIn", "Idle", "DropOut", "Racket", "Victory");
        return character;
    }

    public static UILayeredCanvasDefinition Canvas()
    {
        var layer = Asset<UILayerDefinition>(("LayerPrefab", EngineLoop.NewPrefab("Popups", typeof(RectTransform), typeof(CanvasGroup))));
        layer.name = "Popups";
        var prefab = EngineLoop.NewPrefab("UI", typeof(RectTransform), typeof(UILayeredCanvas));
        Set(prefab.GetComponent<UILayeredCanvas>(), "_layers", new List<UILayerDefinition> { layer });
        return Asset<UILayeredCanvasDefinition>(("LayeredCanvasPrefab", prefab.GetComponent<UILayeredCanvas>()));
    }

    /// <summary>A panel shown and closed without animation on the canvas's only layer.</summary>
    public static UIGroup Panel(Transform root, string name, UILayeredCanvasDefinition canvas)
    {
        var go = Obj(name, root);
        var group = go.AddComponent<UIGroup>();
        Set(group, "_layeredCanvasDefinition", canvas);
        // The layer is read back from the prefab's own list, so it is the same object the canvas
        // holds.
        Set(group, "_layerDefinition", ((List<UILayerDefinition>)Get(canvas.LayeredCanvasPrefab, "_layers"))[0]);
        Set(group, "_canvasGroup", go.AddComponent<CanvasGroup>());
        Set(group, "_rectTransform", go.AddComponent<RectTransform>());
        ((UIGroupAnimations)Get(group, "_uiGroupAnimations")).Type = UIGroupAnimations.AnimationType.None;
        return group;
    }

    /// <summary>
    /// The talk panel of buddy 2: a first-visit greeting, then the offer with yes/no shown, and a goodbye on cancel;
    /// lines are typed from I2 terms (MAP/BUDDY02_*).
    /// </summary>
    private static Talk BuddyTalk(Transform root, UILayeredCanvasDefinition canvas, BoolReactiveScriptable player1WithRb)
    {
        var talk = Panel(root, "BuddyTalk", canvas).gameObject.AddComponent<Talk>();
        talk.UIGroup = talk.GetComponent<UIGroup>();
        var line = Obj("Line", talk.transform);
        var typer = line.AddComponent<TextTyper>();
        Set(typer, "_text", line.AddComponent<Text>());
        // 0.01 s per revealed character.
        Set(typer, "_revealCharactersDelay", 0.01f);
        Set(talk, "_textTyper", typer);
        Set(talk, "_textLocalize", line.AddComponent<Localize>());
        Set(talk, "_characterSelectionGroup", Obj("Select", talk.transform).AddComponent<CanvasGroup>());
        Set(talk, "_confirmSelectionGroup", Obj("Confirm", talk.transform).AddComponent<CanvasGroup>());
        var p1 = Obj("P1", talk.transform);
        Set(talk, "_p1CharacterSelectionImg", p1.AddComponent<Image>());
        p1.AddComponent<Button>();
        Set(talk, "_p1CharacterSelectionSelectable", p1.AddComponent<UISelectableMouseChangeFocusFix>());
        Set(talk, "_p2CharacterSelectionImg", Obj("P2", talk.transform).AddComponent<Image>());
        Set(talk, "_player1WithRb", player1WithRb);
        Set(talk, "_yesTextLocalize", Obj("Yes", talk.transform).AddComponent<Localize>());
        Set(talk, "_noTextLocalize", Obj("No", talk.transform).AddComponent<Localize>());
        Set(talk, "_buddyImage", Obj("Buddy", talk.transform).AddComponent<Image>());
        // One state asset serves the setup, every line and the only buddy image.
        var happy = Asset<MapBuddyTalkState>();
        Set(talk, "_buddyStateImagesConfig", new List<Talk.BuddyStateImageConfig>
        {
            new Talk.BuddyStateImageConfig
            {
                BuddyId = Buddy2, StatesImage = new List<Talk.BuddyStateImage> { new Talk.BuddyStateImage { State = happy, Image = new Sprite { name = "Happy" } } }
            }
        });
        Set(talk, "_buddyTalkConfigs", new List<Talk.BuddyTalkConfig>
        {
            new Talk.BuddyTalkConfig
            {
                BuddyId = Buddy2, OnSetupState = happy,
                SequenceTalks = new List<Talk.BuddyTalk>
                {
                    new Talk.BuddyTalk { State = happy, TalkKey = Term("MAP/BUDDY02_HELLO"), ShowOnlyInFirstTime = true },
                    new Talk.BuddyTalk { State = happy, TalkKey = Term("MAP/BUDDY02_JOIN"), EnableConfirmSelection = true }
                },
                OnCancelTalk = new Talk.BuddyTalk { State = happy, TalkKey = Term("MAP/BUDDY02_BYE") },
                YesTextKey = Term("GENERAL/YES"), NoTextKey = Term("GENERAL/NO")
            }
        });
        return talk;
    }

    private static LocalizedString Term(string term) => new LocalizedString { mTerm = term };
}

/// <summary>
/// Stand-in data of the project's animator controllers and clips: a trigger plays the state of its name, a
/// DropOut clip hides its object at its end, and an object shown again starts from the entry state (Unity
/// rebinds an animator when its object is turned off).
/// </summary>
public class ClipTransitions : MonoBehaviour
{
    /// <summary>
    /// Looked up on every access, so it works whatever order the components were added in.
    /// </summary>
    private Animator Animator => GetComponent<Animator>();

    private void OnDisable() => Animator.Rebind();

    private void LateUpdate()
    {
        foreach (var clip in Animator.runtimeAnimatorController.animationClips)
        {
            // The trigger is reset before its state is played, so each set trigger plays that
            // state once.
            if (Animator.GetBool(clip.name))
            {
                Animator.ResetTrigger(clip.name);
                Animator.Play(clip.name);
            }
        }
        // Only layer 0 is checked.
        var state = Animator.GetCurrentAnimatorStateInfo(0);
        // normalizedTime reaches 1 once the clip has played through. With 0.3 s clips, DropOut
        // hides its object after about 0.3 s.
        if (state.IsName("DropOut") && state.normalizedTime >= 1f)
            gameObject.SetActive(false);
    }
}
