/*
 * Tests the level timeline and what runs on it: timed entries, the older progress object,
 * cinematics, tutorials and a wait-time event. Every observed event appends a short text to _log,
 * so each test checks the order of starts, ends and finishes. Entry fills an entry's timing and
 * calls OnAfterDeserialize before registering its log handlers. Timeline wraps the entries in a
 * controller that logs its own finish.
 */
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Loader;

public class ProgressTests : Host
{
    /// <summary>
    /// xUnit builds a fresh instance for each test, so the log starts empty every time.
    /// </summary>
    private readonly List<string> _log = new List<string>();


    /// <summary>
    /// Returns a new event that appends the given text to the log when raised.
    /// </summary>
    private VoidGameEvent Heard(string what)
    {
        var e = new VoidGameEvent();
        e.Register(() => _log.Add(what));
        return e;
    }

    /// <summary>A timeline entry loaded as Unity loads it (OnAfterDeserialize), logging its start and end.</summary>
    private T Entry<T>(T entry, string name, float start, float duration) where T : GameTimeProgressExecution
    {
        entry.Name = name;
        entry.StartTime = start;
        entry.DurationTime = duration;
        entry.OnAfterDeserialize();
        // GetName is read when the event fires. The finale's entry has a null Name, and the test
        // expects it to log as "Finale", its GameObject's name; the cinematic entry named "intro"
        // logs as "Intro".
        entry.OnStart.Register(() => _log.Add(entry.GetName() + " start"));
        entry.OnEnd.Register(() => _log.Add(entry.GetName() + " end"));
        return entry;
    }

    private GameTimeProgressController Timeline(params GameTimeProgressExecution[] entries)
    {
        var timeline = Make<GameTimeProgressController>();
        timeline.AddGameTimeProgressList(entries.ToList());
        timeline.OnFinishTimeProgress.Register(() => _log.Add("finish"));
        return timeline;
    }

    [Fact]
    public void TimelineStartsEachEntryInItsWindowSkipsAheadPausesAndFinishes()
    {
        var intro = Entry(new GameTimeProgressExecution { BlockTime = true }, "intro", 0f, 1f);
        intro.InternalEvents.Add(new GameProgressTimeExecutionEvent { TimeToActive = 0.5f, Event = Heard("half") });
        var wave = Entry(new GameTimeProgressExecution { CanAntecipate = true }, "wave", 3f, 1f);
        var finale = Make<GameTimeProgressBehaviour>("Finale");
        Set(finale, "_gameTimeProgressExecution", Entry(new GameTimeProgressExecution { BlockTime = true }, null, 4f, 0.5f));
        var timeline = Timeline(intro, wave, finale.GetGameProgressObject());

        timeline.StartTimeProgress();
        // The first 0.2 s starts the intro. While paused, the next second must change nothing, and
        // the controller must report that it is not running.
        EngineLoop.Run(0.2f);
        timeline.PauseTimeProgress();
        EngineLoop.Run(1f);
        Assert.Equal(new[] { "intro start" }, _log);
        Assert.False(timeline.IsRunning());

        timeline.ResumeTimeProgress();
        EngineLoop.Run(0.9f);
        Assert.Equal(new[] { "intro start", "half", "intro end", "wave start" }, _log);
        // After 1.1 s of running, the intro's half event and end have fired and the clock already
        // stands at 3 or a little past. The empty span from 1 s to the wave's start at 3 s, an
        // entry with CanAntecipate set, is skipped.
        Assert.InRange(timeline.GetCurrentTime(), 3f, 3.2f);
        EngineLoop.Run(1.5f);
        // The wave ends at 4 s, then the finale runs from 4 s to 4.5 s, and the controller
        // finishes and stops.
        Assert.Equal(new[] { "wave end", "Finale start", "Finale end", "finish" }, _log.Skip(4));
        Assert.False(timeline.IsRunning());

        // Starting again begins from time 0, so the intro starts a second time.
        timeline.StartTimeProgress();
        EngineLoop.Step();
        Assert.Equal("intro start", _log.Last());
    }

    [Fact]
    public void OlderProgressObjectStartsOnceFiresItsEventsAndEndsAfterItsDuration()
    {
        var block = Make<GameProgressObjectBehaviour>("Block").GetGameProgressObject();
        block.StartTime = 1f;
        block.DurationTime = 1f;
        Set(block, "_objectEvents", new List<GameProgressObjectEvent> { new GameProgressObjectEvent { TimeToActive = 1.5f, Event = Heard("event") } });
        block.OnStart = Heard("start");
        block.OnEnd = Heard("end");

        // The block spans 1 s to 2 s, with an event at 1.5 s. Calls at 0.5, 1, 1.2 and 2.5 s are
        // expected to start it at 1, then fire the event and end it together at 2.5, each once,
        // though no call lands on 1.5 or 2.
        foreach (var time in new[] { 0.5f, 1f, 1.2f, 2.5f })
            block.Execute(time);

        // With no name set, the block takes the name of its GameObject.
        Assert.Equal("Block", block.Name);
        Assert.Equal(new[] { "start", "event", "end" }, _log);
    }

    /// <summary>A cinematic prefab: an animator whose one clip lasts two seconds, and the cinematic on it.</summary>
    private CinematicObject CinematicPrefab(bool canSkip = false)
    {
        var prefab = EngineLoop.NewPrefab("Intro", typeof(Animator));
        prefab.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
        {
            animationClips = new[] { new AnimationClip { name = "Play", length = 2f } }
        };
        var cinematic = prefab.AddComponent<CinematicObject>();
        Set(cinematic, "_canSkipCinematic", canSkip);
        Set(cinematic, "_forcePlayerPosition", true);
        Set(cinematic, "_playerPosition", new Vector2(-1f, 0f));
        // The DestroyDelay adds to the clip's 2 s, and the tests expect the hero released only
        // after it.
        cinematic.DestroyDelay = 0.5f;
        return cinematic;
    }

    private CinematicObject Listen(CinematicObject cinematic)
    {
        cinematic.OnFinishCinematic.Register(() => _log.Add("cinematic finished"));
        cinematic.OnSkipCinematic.Register(() => _log.Add("skipped"));
        return cinematic;
    }

    [Fact]
    public void CinematicOnTheTimelineHoldsAndMovesTheHeroThenReleasesItAndEndsItsEntry()
    {
        GameLayout.MainCamera();
        var hero = GameLayout.HeroObject();
        var entry = new CinematicTimeProgressInfo();
        Set(entry, "_cinematicPrefab", CinematicPrefab());
        var group = Asset<CinematicGroup>(("Cinematics", new List<CinematicTimeProgressInfo> { Entry(entry, "intro", 0f, 0f) }));
        var timeline = Timeline(group.GetProgressObjects().ToArray());

        timeline.StartTimeProgress();
        EngineLoop.Run(1.5f);
        // The cinematic only exists once its entry has started, so its handlers are attached to
        // the instance found in the scene.
        var cinematic = Listen(Object.FindObjectOfType<CinematicObject>());
        // During the cinematic the hero is held in the Cinematic state and moved to about x = −1.
        // The entry's duration is the clip's 2 s plus the 0.5 s DestroyDelay.
        Assert.Equal(HeroController.HeroState.Cinematic, hero.State);
        Assert.InRange(hero.transform.position.x, -1.1f, -0.9f);
        Assert.Equal(2.5f, entry.GetDuration());

        cinematic.FinishCinematic();
        // The hero stays held 0.4 s after FinishCinematic and is back to Normal by 0.6 s, once the
        // 0.5 s delay has passed.
        EngineLoop.Run(0.4f);
        Assert.Equal(HeroController.HeroState.Cinematic, hero.State);
        EngineLoop.Run(0.2f);
        Assert.Equal(HeroController.HeroState.Normal, hero.State);
        // The entry's end is logged ahead of the cinematic's own finish handler, and the timeline
        // finishes last.
        Assert.Equal(new[] { "Intro start", "Intro end", "cinematic finished", "finish" }, _log);
        // Unity's overloaded == treats a destroyed object as null, so this checks that the
        // cinematic was destroyed.
        Assert.True(cinematic == null);
    }

    [Fact]
    public void SkipButtonEndsACinematicAtOnceAndTheCreditsSkipInputDoesWithoutHeroes()
    {
        GameLayout.MainCamera();
        var hero = GameLayout.HeroObject();
        Listen(Object.Instantiate(CinematicPrefab(true)));
        EngineLoop.Run(0.2f);
        // Skip on player 1's input ends a skippable cinematic within one step, raising the skip
        // event before the finish, and frees the hero.
        HostDevice.PressAction(GameInput.Instance.InputP1, "Skip");
        EngineLoop.Step();
        Assert.Equal(new[] { "skipped", "cinematic finished" }, _log);
        Assert.Equal(HeroController.HeroState.Normal, hero.State);
        HostDevice.ReleaseAction(GameInput.Instance.InputP1, "Skip");
        // The hero is removed so that the second half runs with no hero in the scene.
        Object.Destroy(hero.gameObject);
        EngineLoop.Step();

        Scene<SkipCreditsUserInput>(("_player1WithRb", Asset<BoolReactiveScriptable>(("_defaultValue", true))));
        Listen(Object.Instantiate(CinematicPrefab(true)));
        EngineLoop.Step();
        HostDevice.PressAction(GameInput.Instance.InputP2, "Skip");
        EngineLoop.Step();
        // A player 2 skip through the credits skip input should end the second cinematic too,
        // adding its own skipped and finished entries for four in all.
        Assert.Equal(4, _log.Count);
    }

    /// <summary>
    /// Each tutorial spawns its coroutine holder from this source, and the tests find that holder
    /// by name while tutorials run.
    /// </summary>
    private static SpawnSource Holder() => BulletsLayout.Source(EngineLoop.NewPrefab("Holder", typeof(CoroutineHolder)));

    /// <summary>An object-pointing tutorial asset whose run is logged.</summary>
    private GameTutorialObserverObject ObjectTutorial(string name, GameCondition condition, params GameCondition[] needs)
    {
        var tutorial = Asset<GameTutorialObserverObject>(("_tutorialCondition", condition), ("_coroutineHolderSpawn", Holder()),
            ("_aditionalConditionsToStartTutorial", needs.ToList()));
        tutorial.OnStartTutorial.Register(() => _log.Add(name + " start"));
        tutorial.OnFinishTutorial.Register(() => _log.Add(name + " finish"));
        return tutorial;
    }

    [Fact]
    public void PreLevelTutorialsRunOneByOneWhenEligibleThenTheLevelMayStart()
    {
        GameCondition first = Asset<GameCondition>(), seen = Asset<GameCondition>(), last = Asset<GameCondition>();
        seen.SetValue(true);
        var tutorials = new[] { ObjectTutorial("first", first), ObjectTutorial("seen", seen), ObjectTutorial("last", last, first) };
        var controller = Scene<GameTutorialController>(("_beforeStartLevelTutorials", tutorials.Cast<GameTutorialBase>().ToList()));
        controller.OnFinishBeforeStartLevelTutorials.Register(() => _log.Add("level starts"));

        // first's condition is unmet, seen's is already met, and last also needs first. So first
        // runs alone, seen is passed over, and last starts only once first is complete.
        controller.TryProcessBeforeStartLevelTutorial();
        EngineLoop.Step();
        Assert.NotNull(GameObject.Find("TutorialCoroutineHolderGameTutorialObserverObject"));
        tutorials[0].Complete();
        EngineLoop.Run(0.1f);
        tutorials[2].Complete();
        EngineLoop.Run(0.1f);

        Assert.Equal(new[] { "first start", "first finish", "last start", "last finish", "level starts" }, _log);
        Assert.True(first.Completed.Value && last.Completed.Value);
        // Once the pre-level list is done, the coroutine holder is gone.
        Assert.Null(GameObject.Find("TutorialCoroutineHolderGameTutorialObserverObject"));
    }

    [Fact]
    public void InputTutorialShowsABannerForTheActionAndClosesOnceThePlayerPressesIt()
    {
        var parent = new GameObject("Panels", typeof(RectTransform)).GetComponent<RectTransform>();
        Scene<GameTutorialObserverInputPanelGroup>(("ObserverInputPanelsParent", parent));
        var prefab = EngineLoop.NewPrefab("Banner", typeof(Animator), typeof(AnimatorManager));
        var banner = prefab.AddComponent<GameTutorialObserverInputBannerInfo>();
        banner.AnimatorManager = prefab.GetComponent<AnimatorManager>();
        // The banner gets two button mapper and text parts, bound to the fields without and with
        // the suffix 2.
        foreach (var n in new[] { "", "2" })
        {
            var part = new GameObject("Button" + n, typeof(Text));
            part.transform.SetParent(prefab.transform);
            var mapper = part.AddComponent<ButtonAxisImageMapper>();
            mapper.mapping = Asset<ControlImageSelector>();
            Set(mapper, "_text", part.GetComponent<Text>());
            Set(banner, "_buttonAxisImageMapper" + n, mapper);
            Set(banner, "_textLocalize" + n, part.AddComponent<I2.Loc.Localize>());
        }
        var condition = Asset<GameCondition>();
        var tutorial = Asset<GameTutorialObserveInput>(("_tutorialCondition", condition), ("_coroutineHolderSpawn", Holder()),
            ("_observerInputBannerPrefab", banner), ("_inputsToObserve", new List<GameTutorialObserveInput.ObserveInputInfo>
            {
                new GameTutorialObserveInput.ObserveInputInfo { PanelActionName = "Dash", PanelActionTextKey = "TUTORIAL/DASH",
                    InputActionsInfo = new List<GameTutorialObserveInput.ObserveInputInfo.InputActionInfo>
                    {
                        new GameTutorialObserveInput.ObserveInputInfo.InputActionInfo { ActionId = "Dash", ControllerElementType = ControllerElementType.Button }
                    } }
            }));
        tutorial.OnFinishShowPanels.Register(() => _log.Add("shown"));
        tutorial.OnPressedAllControls.Register(() => _log.Add("pressed"));
        tutorial.OnFinishClosePanels.Register(() => _log.Add("closed"));

        tutorial.StartTutorialLogic();
        EngineLoop.Step();
        var shown = parent.GetComponentInChildren<GameTutorialObserverInputBannerInfo>();
        Assert.Equal("Dash", shown.GetComponentInChildren<ButtonAxisImageMapper>().ActionName);
        Assert.Equal("TUTORIAL/DASH", shown.GetComponentInChildren<I2.Loc.Localize>().mTerm);
        // The banner's press and close phases are completed as soon as they begin, so the flow
        // does not wait on them.
        shown.OnStartPress.Register(shown.FinishPress);
        shown.OnStartClose.Register(shown.FinishClose);
        // FinishShow ends the showing phase; until Dash is pressed, only the shown event is
        // logged.
        shown.FinishShow();
        EngineLoop.Run(0.5f);
        Assert.Equal(new[] { "shown" }, _log);

        HostDevice.PressAction(GameInput.Instance.InputP1, "Dash");
        EngineLoop.Run(0.5f);
        // Pressing Dash should log the press and the close, mark the condition complete and
        // destroy the banner.
        Assert.Equal(new[] { "shown", "pressed", "closed" }, _log);
        Assert.True(condition.Completed.Value);
        Assert.True(shown == null);
    }

    [Fact]
    public void ObjectTutorialPointsAtItsObjectAndCompletesWhenTheObjectIsDealtWith()
    {
        GameLayout.MainCamera();
        HeroLayout.LevelLimits();
        var type = Asset<TutorialObserverObjectType>();
        var condition = Asset<GameCondition>();
        // Set returns its target, so the tutorial is filled inline; its observed type is the one
        // the target object will carry.
        var tutorial = Set(ObjectTutorial("tutorial", condition), "_observerObjectTypes", new List<TutorialObserverObjectType> { type });
        Scene<GameTutorialController>(("_observerObjectTutorials", new List<GameTutorialObserverObject> { tutorial }))
            .TryProcessObserverObjectsTutorial();
        var pointer = EngineLoop.NewPrefab("Pointer").AddComponent<PointingObject>();
        GameObject label = new GameObject("Label", typeof(Text)), button = new GameObject("Button", typeof(Text));
        label.transform.SetParent(pointer.transform);
        button.transform.SetParent(pointer.transform);
        Set(pointer, "_localize", label.AddComponent<I2.Loc.Localize>());
        // Both localize fields point at the same label component.
        Set(pointer, "_shadowLocalize", label.GetComponent<I2.Loc.Localize>());
        Set(pointer, "_btnIndication", button);
        Set(pointer, "_buttonAxisImageMapper", Set(button.AddComponent<ButtonAxisImageMapper>(), "mapping", Asset<ControlImageSelector>()));
        var crate = Make<SpriteRenderer>("Crate");
        crate.transform.position = new Vector3(2f, 0f, 0f);

        // Creating the target should put a pointer under the crate, at the crate's position plus
        // the (0, 1, 0) offset, showing the crate's text key.
        var target = Scene<TutorialObject>(("_observerObjectType", type), ("_pointingPrefab", pointer), ("_pointingPivor", crate.transform),
            ("_pivorOffset", Vector3.up), ("_objectRenderer", crate), ("_localizeTextKey", "TUTORIAL/CRATE"), ("_showLocalize", true));
        var shown = Object.FindObjectOfType<PointingObject>();
        Assert.Same(crate.transform, shown.transform.parent);
        Assert.Equal(new Vector3(2f, 1f, 0f), shown.transform.position);
        Assert.Equal("TUTORIAL/CRATE", shown.GetComponentInChildren<I2.Loc.Localize>().mTerm);
        shown.OnFinishTutorial.Register(() => _log.Add("pointer done"));

        target.CompleteTutorial();
        EngineLoop.Run(0.1f);
        // The log must show the tutorial's start, then its finish once the target is completed,
        // and then the pointer's finish.
        Assert.Equal(new[] { "tutorial start", "tutorial finish", "pointer done" }, _log);
        Assert.True(condition.Completed.Value);
    }

    [Fact]
    public void TimelineStartsATutorialAtItsTimeUnlessDoneAndItsFinishEndsTheEntry()
    {
        GameCondition done = Asset<GameCondition>(), todo = Asset<GameCondition>();
        done.SetValue(true);
        var tutorial = ObjectTutorial("dash", todo);
        var config = Asset<GameTutorialLevelConfig>(("TutorialInfos", new List<GameTutorialTimeProgressInfo>
        {
            Entry(new GameTutorialTimeProgressInfo { _tutorialCondition = done, _gameTutorialBase = ObjectTutorial("seen", done) }, "seen entry", 0.2f, 1f),
            Entry(new GameTutorialTimeProgressInfo { _tutorialCondition = todo, _gameTutorialBase = tutorial, BlockTime = true }, "dash entry", 0.5f, 10f)
        }));
        var timeline = Timeline(config.GetProgressObjects().ToArray());

        timeline.StartTimeProgress();
        EngineLoop.Run(1f);
        // The seen entry's condition is already met, and its end is expected ahead of its start at
        // 0.2 s. The dash entry at 0.5 s starts its tutorial before logging its own start.
        Assert.Equal(new[] { "seen entry end", "seen entry start", "dash start", "dash entry start" }, _log);
        tutorial.Complete();
        EngineLoop.Run(0.1f);
        // Completing the tutorial ends the dash entry well before its 10 s duration, and with that
        // the timeline finishes.
        Assert.Equal(new[] { "dash finish", "dash entry end", "finish" }, _log.Skip(4));
        Assert.True(todo.Completed.Value);
    }

    [Fact]
    public void WaitTimeEventFiresAfterItsDelayOnceOrLoopingOnceInsideTheLevel()
    {
        GameLayout.MainCamera();
        HeroLayout.LevelLimits();
        SpriteRenderer Timer(string name, bool loop, float x)
        {
            var sprite = Make<SpriteRenderer>(name);
            sprite.transform.position = new Vector3(x, 0f, 0f);
            // Each timer fires its event after 0.5 s; the loop flag decides whether it fires
            // again.
            Scene<WaitTimeEvent>(("_waitTime", 0.5f), ("_renderer", sprite), ("_loopEvent", loop), ("OnTriggerTimeEvent", Heard(name)));
            return sprite;
        }
        Timer("once", false, 0f);
        var looping = Timer("loop", true, 30f);

        EngineLoop.Run(2f);
        // After 2 s only the timer at x = 0 has fired, and only once; the one at x = 30 has stayed
        // silent.
        Assert.Equal(new[] { "once" }, _log);
        looping.transform.position = Vector3.zero;
        EngineLoop.Run(1.1f);
        // Moved to the origin, the looping timer fires at 0.5 s and at 1 s within the next 1.1 s.
        Assert.Equal(new[] { "once", "loop", "loop" }, _log);
    }
}
