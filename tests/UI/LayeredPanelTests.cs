/*
 * Tests panels shown on a layered canvas. Each test gets two layer definitions, Back and Front,
 * and a canvas prefab holding them in that order, then builds panels whose show and close events
 * go into one shared list so their order can be checked. Panels use Animator, tween Script or no
 * animation and may sit under a parent panel. The tests check where panels are parented, which
 * layers and buttons are interactable, which button holds focus, and that closing a parent closes
 * its inner panels first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Loader;

public class LayeredPanelTests : Host
{
    /// <summary>
    /// Shared by every panel in a test; xUnit creates a new instance for each test, so the list
    /// never carries over between tests.
    /// </summary>
    private readonly List<string> _heard = new List<string>();
    private UILayeredCanvasDefinition _canvas;
    private UILayerDefinition _back, _front;

    public LayeredPanelTests()
    {
        // Back is listed before Front, the order the tests treat as behind and in front.
        _back = Layer("Back");
        _front = Layer("Front");
        var prefab = EngineLoop.NewPrefab("UI", typeof(RectTransform), typeof(UILayeredCanvas));
        Set(prefab.GetComponent<UILayeredCanvas>(), "_layers", new List<UILayerDefinition> { _back, _front });
        _canvas = Asset<UILayeredCanvasDefinition>(("LayeredCanvasPrefab", prefab.GetComponent<UILayeredCanvas>()));
    }

    private static UILayerDefinition Layer(string name)
    {
        var layer = Asset<UILayerDefinition>(("LayerPrefab", EngineLoop.NewPrefab(name, typeof(RectTransform), typeof(CanvasGroup))));
        layer.name = name;
        return layer;
    }

    // A panel as its prefab is built: a CanvasGroup, a button to focus, and its show and close events heard.
    private UIGroup Panel(string id, UILayerDefinition layer, UIGroupAnimations.AnimationType type, UIGroup parent = null)
    {
        var go = new GameObject(id, typeof(RectTransform), typeof(CanvasGroup));
        var button = new GameObject(id + " Button", typeof(RectTransform));
        button.transform.SetParent(go.transform, false);
        var group = go.AddComponent<UIGroup>();
        Set(group, "_id", id);
        Set(group, "_layeredCanvasDefinition", _canvas);
        Set(group, "_layerDefinition", layer);
        Set(group, "_canvasGroup", go.GetComponent<CanvasGroup>());
        Set(group, "_rectTransform", go.transform);
        Set(group, "_focusComponent", button.AddComponent<Button>());
        // Showing the panel moves the selection to this button.
        Set(group, "_changeFocusOnShow", true);
        Set(group, "_parentGroup", parent);
        var animations = (UIGroupAnimations)Get(group, "_uiGroupAnimations");
        animations.Type = type;
        if (type == UIGroupAnimations.AnimationType.Animator)
        {
            var animator = go.AddComponent<Animator>();
            // The Show and Close clips last 0.5 s each, which bounds when an animated panel
            // becomes interactable.
            animator.runtimeAnimatorController = new RuntimeAnimatorController
            {
                animationClips = new[] { new AnimationClip { name = "Idle", length = 1f }, new AnimationClip { name = "Show", length = 0.5f }, new AnimationClip { name = "Close", length = 0.5f } }
            };
            animations.AnimatorManager = go.AddComponent<AnimatorManager>();
            animations.ShowAnimationStateName = "Show";
            animations.CloseAnimationStateName = "Close";
        }
        else if (type == UIGroupAnimations.AnimationType.Script)
        {
            animations.Script = go.AddComponent<UIGroupTweenPositionAnimationScript>();
        }
        group.OnStartShow.Register(g => _heard.Add(g.Id + " start show"));
        group.AfterOnFinishShow.Register(g => _heard.Add(g.Id + " shown"));
        group.OnStartClose.Register(g => _heard.Add(g.Id + " start close"));
        group.AfterOnFinishClose.Register(g => _heard.Add(g.Id + " closed"));
        return group;
    }

    private static GameObject Selected => CustomEventSystem.EventSystem.currentSelectedGameObject;

    private static Transform LayerOf(string name) => GameObject.Find(name).transform;

    [Fact]
    public void PanelsShowOnTheirLayersBlockWhatIsBehindAndCloseInnerPanelsFirstGivingFocusBack()
    {
        var menu = Panel("Menu", _back, UIGroupAnimations.AnimationType.Animator);
        var options = Panel("Options", _front, UIGroupAnimations.AnimationType.Script);
        var confirm = Panel("Confirm", _front, UIGroupAnimations.AnimationType.None, options);
        Set(confirm, "_blockInteractOtherGroupsInSameLayer", false);
        // One step lets the layered canvas and the panels start before anything is shown.
        EngineLoop.Step();

        menu.Show();
        EngineLoop.Run(0.2f);
        // Mid-animation at 0.2 s the menu is not yet interactable; by 0.7 s it is, sits on the
        // Back layer and holds focus.
        Assert.False(menu.CanvasGroup.interactable);
        EngineLoop.Run(0.5f);
        Assert.Equal(LayerOf("Back"), menu.transform.parent);
        Assert.True(menu.CanvasGroup.interactable);
        Assert.Equal(menu.FocusComponent.gameObject, Selected);

        options.Show();
        EngineLoop.Run(0.25f);
        // The tween brings the panel from an x offset to 0: about halfway it is between -70 and
        // -30, and closing returns it to -100.
        Assert.InRange(options.RectTransform.anchoredPosition.x, -70f, -30f);
        EngineLoop.Run(0.4f);
        Assert.Equal(0f, options.RectTransform.anchoredPosition.x, 3);
        Assert.Equal(LayerOf("Front"), options.transform.parent);
        // A panel on the Front layer makes the whole Back layer non-interactable, and the menu's
        // button with it.
        Assert.False(LayerOf("Back").GetComponent<CanvasGroup>().interactable);
        Assert.False(menu.FocusComponent.IsInteractable());
        Assert.Equal(options.FocusComponent.gameObject, Selected);

        confirm.Show();
        EngineLoop.Run(0.1f);
        // A panel with a parent group is placed under the parent's transform.
        Assert.Equal(options.transform, confirm.transform.parent);
        Assert.Equal(confirm.FocusComponent.gameObject, Selected);

        // Closing options first closes its inner panel confirm, then options itself; once both are
        // closed the Back layer is interactable again and focus returns to the menu.
        options.Close();
        EngineLoop.Run(1f);
        Assert.Equal(new[]
        {
            "Menu start show", "Menu shown", "Options start show", "Options shown", "Confirm start show", "Confirm shown",
            "Confirm start close", "Confirm closed", "Options start close", "Options closed"
        }, _heard);
        Assert.Equal(-100f, options.RectTransform.anchoredPosition.x, 3);
        Assert.True(LayerOf("Back").GetComponent<CanvasGroup>().interactable);
        Assert.True(menu.FocusComponent.IsInteractable());
        Assert.Equal(menu.FocusComponent.gameObject, Selected);
    }

    [Fact]
    public void AnInnerPanelShownBeforeItsParentStartedIsStillClosedFirst()
    {
        var shop = Panel("Shop", _back, UIGroupAnimations.AnimationType.None);
        var item = Panel("Item", _back, UIGroupAnimations.AnimationType.None, shop);
        // Both are shown in the same frame, so both start before either finishes; closing the shop
        // still closes the item first.
        shop.Show();
        item.Show();
        EngineLoop.Run(0.1f);

        shop.Close();
        EngineLoop.Run(0.1f);
        Assert.Equal(new[] { "Shop start show", "Item start show", "Shop shown", "Item shown", "Item start close", "Item closed", "Shop start close", "Shop closed" }, _heard);
    }
}
