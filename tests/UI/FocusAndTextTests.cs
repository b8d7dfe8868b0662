/*
 * Tests focus handling on menu buttons and the timed behaviour of text and effect components,
 * driving the engine through EngineLoop steps and timed runs and checking state between them.
 * Buttons are built with the mouse focus fix component, whose start-focus flag is set by field
 * name. Typing, wrapping, list scrolling and a spring squash effect run together in one test, so
 * their finish events land in one list in order. Canvas scaling and UI camera switching are
 * checked as the main camera's viewport and the post-processing stacks change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Loader;

public class FocusAndTextTests : Host
{
    /// <summary>
    /// The selection as the custom event system holds it; every focus assertion in this class
    /// compares against it.
    /// </summary>
    private static GameObject Selected => CustomEventSystem.EventSystem.currentSelectedGameObject;

    private static GameObject MenuButton(string name, bool focusOnStart = false)
    {
        var button = new GameObject(name, typeof(RectTransform), typeof(Button));
        // Only a button built with focusOnStart true takes the selection on the first engine step,
        // as the first test checks with Play.
        Set(button.AddComponent<UISelectableMouseChangeFocusFix>(), "_forceFocusOnStart", focusOnStart);
        return button;
    }

    [Fact]
    public void HoverMovesTheFocusAndAFocusLostToAnEmptyClickComesBack()
    {
        var play = MenuButton("Play", true);
        var options = MenuButton("Options");
        var heard = new List<string>();
        options.AddComponent<ButtonSelectionController>().OnSelectEvent.Register(e => heard.Add("Options selected"));
        Make<UIForceKeepFocusUIElement>();
        // One step lets the components start, so Play, the only button flagged to focus on start,
        // ends up selected.
        EngineLoop.Step();
        Assert.Equal(play, Selected);

        // A pointer entering Options, as a mouse hover would, moves the selection to it and raises
        // its selection event exactly once.
        ExecuteEvents.Execute(options, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
        Assert.Equal(options, Selected);
        Assert.Equal(new[] { "Options selected" }, heard);

        // After 0.6 s the selection is cleared, as a click on empty space would do; the
        // force-keep-focus element puts Options back within one step.
        EngineLoop.Run(0.6f);
        CustomEventSystem.EventSystem.SetSelectedGameObject(null);
        EngineLoop.Step();
        Assert.Equal(options, Selected);

        // A non-interactable button does not take focus on hover, so Options stays selected.
        play.GetComponent<Button>().interactable = false;
        ExecuteEvents.Execute(play, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
        Assert.Equal(options, Selected);
    }

    // A score text with the spring squash effect, run on a coroutine holder spawned for it.
    private static GameObjectEffectControl Squashable(List<string> heard)
    {
        var holder = Asset<SingleSpawnSource>();
        holder.SetPrefab(EngineLoop.NewPrefab("Holder", typeof(CoroutineHolder)));
        var squash = Asset<NumericSpringTransformScaleEffect>(("_coroutineHolderSpawn", holder));
        var effects = Make<GameObjectEffectControl>("Score");
        var info = new GameObjectEffectControl.EffectInfo { Key = "Squash", Effect = squash, OnStartEffect = new VoidGameEvent(), OnFinishEffect = new VoidGameEvent() };
        // Only the finish event is listened to; both squash tests expect it once per run of the
        // effect, even a force-stopped one.
        info.OnFinishEffect.Register(() => heard.Add("sprung"));
        Set(effects, "_effects", new List<GameObjectEffectControl.EffectInfo> { info });
        return effects;
    }

    [Fact]
    public void TextsTypeScrollWrapAndSpring()
    {
        var typer = Make<TextTyper>();
        var text = typer.gameObject.AddComponent<Text>();
        Set(typer, "_text", text);
        var heard = new List<string>();
        typer.OnCompleteTypeText.Register(() => heard.Add("typed"));

        var wrap = Make<TextWrapScript>();
        // Negative speed with goingLeft moves the text left. Once it passes maxPositionX of -0.9
        // it is sent back to x 1, so the later reading of 0.76 is 1 minus a further 0.24 of
        // travel.
        wrap.speed = -2f;
        wrap.goingLeft = true;
        wrap.maxPositionX = -0.9f;
        wrap.resetToPosition = new Vector3(1f, 0f, 0f);

        var list = new GameObject("List", typeof(RectTransform)).AddComponent<ScrollRectAutoScroll>();
        var first = new GameObject("First", typeof(RectTransform)).GetComponent<RectTransform>();
        var last = new GameObject("Last", typeof(RectTransform)).GetComponent<RectTransform>();
        // Last sits 600 units below First, so scrolling to the end moves First up to y 600 over
        // the 1 s vertical duration; near halfway the check accepts anything from 250 to 350.
        last.anchoredPosition = new Vector2(0f, -600f);
        Set(list, "_firstObjectRect", first);
        Set(list, "_lastObjectRect", last);
        Set(list, "_lerpVertical", true);
        Set(list, "_scrollVerticalDuration", 1f);
        list.OnFinishScroll.Register(() => heard.Add("scrolled"));

        var effects = Squashable(heard);

        // All three start in the same frame: typing shows its first character, and the squash
        // shows its first spring scale, before any time passes.
        typer.TypeText("Hi!");
        list.StartScroll();
        effects.DoEffectByKey("Squash");
        Assert.Equal("H", text.text);
        Assert.Equal(1.439f, effects.transform.localScale.x, 3);
        EngineLoop.Run(0.13f);
        Assert.Equal("Hi", text.text);
        Assert.Equal(-0.24f, wrap.transform.localPosition.x, 2);
        EngineLoop.Run(0.35f);
        Assert.Equal("Hi!", text.text);
        Assert.InRange(first.anchoredPosition.y, 250f, 350f);
        EngineLoop.Run(0.1f);
        Assert.Equal(0.76f, wrap.transform.localPosition.x, 2);
        EngineLoop.Run(0.5f);
        Assert.Equal(600f, first.anchoredPosition.y, 2);
        Assert.Equal(Vector3.one, effects.transform.localScale);
        // The order shows the spring finishing before the three-character typing, and the 1 s
        // scroll after both.
        Assert.Equal(new[] { "sprung", "typed", "scrolled" }, heard);
    }

    [Fact]
    public void CanvasesFollowTheViewportAndThePostProcessingStacks()
    {
        // Layer 5 is named UI so the culling masks below can be written with that layer number.
        GameLayout.Layers();
        EngineLoop.SetLayerName(5, "UI");
        var main = GameLayout.MainCamera();
        var scaler = new GameObject("HUD", typeof(RectTransform), typeof(Canvas)).AddComponent<CanvasScaler>();
        Set(Make<CanvasScalerViewPortAddapter>(), "_canvasScalers", new List<CanvasScaler> { scaler });
        var gameCanvas = scaler.gameObject.AddComponent<GameCanvas>();
        var activator = Make<RBUICameraActivator>();
        activator.MainCamera = main;
        activator.UICamera = Make<Camera>("UI Camera");
        activator.BGCamera = Make<Camera>("BG Camera");
        activator.UICanvas = scaler.GetComponent<Canvas>();
        activator.MainCameraCustomPPStack = Make<PostProcessingCustomStack>();
        activator.BGCameraCustomPPStack = Make<PostProcessingCustomStack>();
        EngineLoop.Step();
        // With the full-screen main camera the scaler matches width (0), the UI camera is off and
        // the canvas renders through the main camera.
        Assert.Equal(0f, scaler.matchWidthOrHeight);
        Assert.False(activator.UICamera.gameObject.activeSelf);
        Assert.Equal(main, activator.UICanvas.worldCamera);

        // Halving the viewport width switches matching to height (1); halving both sides gives
        // 0.5, the value between.
        main.rect = new Rect(0f, 0f, 0.5f, 1f);
        EngineLoop.Step();
        Assert.Equal(1f, scaler.matchWidthOrHeight);
        main.rect = new Rect(0f, 0f, 0.5f, 0.5f);
        EngineLoop.Step();
        Assert.Equal(0.5f, scaler.matchWidthOrHeight);

        // A material in each custom stack turns the UI and background cameras on, moves the canvas
        // onto the UI camera and drops the UI layer (5) and the Background layer from the main
        // camera's mask.
        activator.MainCameraCustomPPStack.Add(new Material((Shader)null));
        activator.BGCameraCustomPPStack.Add(new Material((Shader)null));
        Assert.True(activator.UICamera.gameObject.activeSelf);
        Assert.True(activator.BGCamera.gameObject.activeSelf);
        Assert.Equal(activator.UICamera, activator.UICanvas.worldCamera);
        Assert.Equal(~(1 << 5 | 1 << GameLayout.Background), main.cullingMask);
        // Emptying only the main stack turns the UI camera off and gives the UI layer back to the
        // main camera, while Background stays excluded because the background stack still holds a
        // material.
        activator.MainCameraCustomPPStack.RemoveLast();
        Assert.False(activator.UICamera.gameObject.activeSelf);
        Assert.Equal(~(1 << GameLayout.Background), main.cullingMask);

        gameCanvas.InvertCanvasRender();
        Assert.False(activator.UICanvas.enabled);
    }

    [Fact]
    public void AForceStoppedSquashStaysAtTheOriginalScale()
    {
        var heard = new List<string>();
        var effects = Squashable(heard);
        // Stopping 0.05 s into the spring snaps the scale back to one and still raises the finish
        // event once. A later run starts again from the same first spring scale.
        effects.DoEffectByKey("Squash");
        EngineLoop.Run(0.05f);
        effects.ForceStopByKey("Squash");
        Assert.Equal(Vector3.one, effects.transform.localScale);
        EngineLoop.Run(0.1f);
        Assert.Equal(Vector3.one, effects.transform.localScale);
        Assert.Equal(new[] { "sprung" }, heard);
        effects.DoEffectByKey("Squash");
        Assert.Equal(1.439f, effects.transform.localScale.x, 3);
    }
}
