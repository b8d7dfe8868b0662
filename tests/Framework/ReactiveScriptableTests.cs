/*
 * Exercises the reactive value assets and the components that read or fill them. Assets come from
 * CreateInstance or EngineLoop.NewAsset, and private fields are wired by name through Set, which
 * returns its target so calls can be chained. Tests that use components advance the engine with
 * EngineLoop.Step and Run before reading text, active flags, toggles or the slider. The tests
 * check the order of change notifications, clamping by linked bound assets, parsing from plain
 * text and keyed text, and the forwarding of a bool to listeners.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ReactiveScriptableTests : Host
{
    /// <summary>
    /// Creates a bare asset; used where no private field has to be set before the asset is first
    /// used.
    /// </summary>
    private static T Asset<T>() where T : ScriptableObject => ScriptableObject.CreateInstance<T>();

    [Fact]
    public void SetIncrementAndToggleNotifySubscribersOfEachChange()
    {
        var score = Asset<IntReactiveScriptable>();
        var heard = new List<int>();
        // The first 0 in the expected list can only come from the subscription itself, because
        // IncrementInt(5) already yields 5.
        score.Subscribe(heard.Add);
        score.IncrementInt(5);
        score.SetValue(5);
        score.SetValueIfMax(3);
        score.SetValueIfMax(8);
        score.SetValueIfMin(2);
        score.ResetValue();
        // Trace: subscribe 0, IncrementInt(5) gives 5, SetValue(5) repeats 5 and adds nothing,
        // SetValueIfMax(3) is below 5 and is ignored, SetValueIfMax(8) gives 8, SetValueIfMin(2)
        // gives 2, ResetValue gives 0.
        Assert.Equal(new[] { 0, 5, 8, 2, 0 }, heard);

        var flag = Asset<BoolReactiveScriptable>();
        flag.ToogleValue();
        Assert.True(flag.Value);
        // The int overload on a bool asset is expected to map 0 to false.
        flag.SetValue(0);
        Assert.False(flag.Value);
    }

    [Fact]
    public void RangeFormsClampToTheirBoundsAndFollowThem()
    {
        var min = Asset<FloatReactiveScriptable>();
        var max = Asset<FloatReactiveScriptable>();
        max.SetValue(10f);
        var ranged = EngineLoop.NewAsset<RangeFloatReactiveScriptable>(r => Set(Set(r, "_min", min), "_max", max));

        // 42 is cut to the max asset's 10, and -3 is raised to the min asset's 0, the value of a
        // fresh float asset.
        ranged.SetValue(42f);
        Assert.Equal(10f, ranged.Value);
        ranged.SetValue(-3f);
        Assert.Equal(0f, ranged.Value);
        // Raising the bound alone pulls the held 0 up to 4 without another SetValue on the ranged
        // asset.
        min.SetValue(4f);
        Assert.Equal(4f, ranged.Value);
    }

    [Fact]
    public void DataBindersPopulateFromText()
    {
        var lives = Asset<IntReactiveScriptable>();
        var name = Asset<StringReactiveScriptable>();
        var root = Asset<RootReactiveDataBinder>();
        root.Variable = lives;
        root.Build("3");
        Assert.Equal(3, lives.Value);
        // "three" does not parse as a number, so the held 3 stays.
        root.Build("three");
        Assert.Equal(3, lives.Value);

        var binder = Asset<KeyValueReactiveDataBinder>();
        binder.Variables.Add(new KeyValueReactiveDataBinder.DataBindPair { Key = "Lives", Data = lives });
        binder.Variables.Add(new KeyValueReactiveDataBinder.DataBindPair { Key = "name", Data = name });
        // Keys match regardless of case ("Lives" to "lives", "name" to "NAME"), and "other" has no
        // binder and is skipped.
        binder.Build("{\"lives\": 7, \"NAME\": \"Ana\", \"other\": 1}");
        Assert.Equal(7, lives.Value);
        Assert.Equal("Ana", name.Value);
    }

    [Fact]
    public void UiBindersShowOrForwardTheHeldValue()
    {
        var count = Asset<IntReactiveScriptable>();
        var label = Make<Text>("Label");
        var text = label.gameObject.AddComponent<TextStringRSC>();
        var word = Asset<StringReactiveScriptable>();
        Set(text, "_reactiveScriptable", word);
        Set(text, "_prefix", "<");
        Set(text, "_suffix", ">");
        var mesh = Make<TextMesh>();
        var meshReader = mesh.gameObject.AddComponent<TextMeshStringRSC>();
        Set(meshReader, "_reactiveScriptable", word);

        var counter = Make<Text>("Counter").gameObject.AddComponent<TextIntRSC>();
        Set(counter, "_reactiveScriptable", count);
        // With a 0.5 s lerp from 0 to 2, the text shows 1 after 0.2 s and 2 only after the extra
        // 0.5 s run.
        Set(counter, "_lerpDuration", 0.5f);
        Set(counter, "_format", "{0}");

        var flag = Asset<BoolReactiveScriptable>();
        var shown = new GameObject("shown");
        var hidden = new GameObject("hidden");
        var switcher = Make<ChangeObjectsEnableToRSC>();
        Set(switcher, "_reactiveScriptable", flag);
        Set(switcher, "_gameObjectToEnable", new List<GameObject> { shown });
        Set(switcher, "_gameObjectToDisable", new List<GameObject> { hidden });

        var toggles = Make<IntToggleRSC>();
        for (int i = 0; i < 3; i++)
            Make<Toggle>("t" + i).transform.SetParent(toggles.transform);
        var steps = Asset<IntReactiveScriptable>();
        Set(toggles, "_reactiveScriptable", steps);
        // With the value at 1, the expected toggles are the first two on and the third off, so
        // indexes 0 through the value are lit.
        toggles.ProgressBarLike = true;

        var slider = Make<SliderFloatRSC>();
        var level = Asset<FloatReactiveScriptable>();
        Set(slider, "_reactiveScriptable", level);
        var forward = Make<BoolConditionalReader>();
        Set(forward, "_reactiveScriptable", flag);
        var forwarded = new List<bool>();
        forward.CallWhenTrue.AddListener(forwarded.Add);
        forward.CallWhenFalse.AddListener(forwarded.Add);

        // This frame runs while every asset still holds its default, so the changes below land
        // after the components have had a frame.
        EngineLoop.Step();
        word.SetValue("hi");
        count.SetValue(2);
        steps.SetValue(1);
        flag.SetValue(true);
        level.SetValue(0.75f);
        // The slider is pushed explicitly here, not left to a frame.
        slider.UpdateValue();
        EngineLoop.Run(0.2f);

        Assert.Equal("<hi>", label.text);
        Assert.Equal("hi", mesh.text);
        Assert.Equal("1", counter.GetComponent<Text>().text);
        EngineLoop.Run(0.5f);
        Assert.Equal("2", counter.GetComponent<Text>().text);
        Assert.True(shown.activeSelf);
        Assert.False(hidden.activeSelf);
        Assert.Equal(new[] { true, true, false }, System.Array.ConvertAll(toggles.GetComponentsInChildren<Toggle>(), t => t.isOn));
        Assert.Equal(0.75f, slider.GetComponent<Slider>().value);
        // Both events feed one list, so the expected false then true is the order in which the two
        // events fired.
        Assert.Equal(new[] { false, true }, forwarded);
    }
}
