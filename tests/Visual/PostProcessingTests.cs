/*
 * Drives the custom post-processing stack by hand: shader event assets add and remove their
 * materials through a global event listener, and each call to the stack's OnRenderImage chains the
 * current materials from the source texture to the screen texture. Each texture's recorded
 * BlitSource and BlitMaterial show how the chain ran. Curved effects fade their parameters in and
 * out across renders, and a removed fading effect stays in the stack until its fade-out has run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Loader;

public class PostProcessingTests : Host
{
    private readonly PostProcessingCustomStack _stack;
    private readonly RenderTexture _source = new RenderTexture(1920, 1080, 24), _screen = new RenderTexture(1920, 1080, 24);

    /// <summary>
    /// xUnit creates a new instance per test, so each test gets its own stack and textures.
    /// </summary>
    public PostProcessingTests() => _stack = Make<PostProcessingCustomStack>("Main Camera");

    // A shader event asset with its materials, wired in the inspector to the camera's stack.
    private T Effect<T>(params string[] materials) where T : ShaderEvent
    {
        var effect = Asset<T>();
        effect.ShaderMaterials = materials.Select(m => new Material((Shader)null) { name = m }).ToList();
        var listener = new GlobalEventListener { Event = effect };
        listener.Response.AddListener(_stack.AddShaderByGlobalEvent);
        effect.AddListener(listener);
        return effect;
    }

    // The camera renders frames through its stack.
    private void Render(int times = 1)
    {
        for (int i = 0; i < times; i++)
            _stack.OnRenderImage(_source, _screen);
    }

    private InOutShaderEvent Fade()
    {
        var fade = Effect<InOutShaderEvent>("Fade");
        // _Amount is the only curved parameter; with both speeds at 0.5 the fade is expected to
        // take two renders each way.
        fade.ShaderMaterials[0].SetFloat("_Amount", 0.8f);
        fade.ParametersToCurve.Add("_Amount");
        fade.SpeedIn = fade.SpeedOut = 0.5f;
        fade.ProgressOut = new CurvedFloatValue(1f, 0f);
        return fade;
    }

    [Fact]
    public void ShaderEventsAddTheirMaterialsWhichTheStackChainsOnEachRender()
    {
        var blur = Effect<GaussianBlurEvent>("Blur H", "Blur V");
        var wave = Effect<Shockwave>("Wave");
        wave.Speed = 0.5f;
        var fade = Fade();
        var amount = new List<float>();

        blur.AddShader();
        Assert.Equal(2, _stack.ShaderCount);
        Assert.Equal(1f / 1920f, blur.ShaderMaterials[0].GetFloat("_TexelSizeX"), 6);
        Render();
        Assert.Equal(2f, blur.ShaderMaterials[1].GetFloat("_Progress"));
        // The screen's last blit used the second blur material on a texture made from the source
        // with the first, so materials chain in the order added.
        Assert.Equal(blur.ShaderMaterials[1], _screen.BlitMaterial);
        Assert.Equal(blur.ShaderMaterials[0], _screen.BlitSource.BlitMaterial);
        Assert.Equal(_source, _screen.BlitSource.BlitSource);

        wave.AddShader();
        // _AspectRatioFix is 1080/1920 = 0.5625 for x and 1 for y.
        Assert.Equal(new Vector4(0.5625f, 1f, 0f, 0f), wave.ShaderMaterials[0].GetVector("_AspectRatioFix"));
        Render();
        Assert.Equal(0.5f, wave.ShaderMaterials[0].GetFloat("_Progress"));
        Assert.Equal(wave.ShaderMaterials[0], _screen.BlitMaterial);
        // Two renders on, the wave has left the stack and blur's second material is last again.
        Render(2);
        Assert.Equal(2, _stack.ShaderCount);
        Assert.Equal(blur.ShaderMaterials[1], _screen.BlitMaterial);

        blur.RemoveShader();
        fade.AddShader();
        // Fading in, _Amount goes 0.8 × 0.5 = 0.4 then 0.8 and holds; after removal it reaches 0
        // in two renders while still counted, and leaves on the next.
        for (int i = 0; i < 3; i++)
        {
            Render();
            amount.Add(fade.ShaderMaterials[0].GetFloat("_Amount"));
        }
        fade.RemoveShader();
        Render(2);
        amount.Add(fade.ShaderMaterials[0].GetFloat("_Amount"));
        Assert.Equal(1, _stack.ShaderCount);
        Render();
        Assert.Equal(new[] { 0.4f, 0.8f, 0.8f, 0f }, amount);
        Assert.Equal(0, _stack.ShaderCount);
        Render();
        Assert.Equal(_source, _screen.BlitSource);
        Assert.Null(_screen.BlitMaterial);
    }

    [Fact]
    public void AFadedOutEffectFadesInAgainOnItsNextUse()
    {
        var fade = Fade();
        fade.AddShader();
        Render(3);
        fade.RemoveShader();
        Render(3);
        Assert.Equal(0, _stack.ShaderCount);

        // Adding again restarts the fade-in, so the first render gives 0.4, not 0.8.
        fade.AddShader();
        Render();
        Assert.Equal(0.4f, fade.ShaderMaterials[0].GetFloat("_Amount"));
    }

    [Fact]
    public void HelpersRampTheDrugIntensityAndInjectTheViewport()
    {
        GameLayout.MainCamera().rect = new Rect(0f, 0.125f, 1f, 0.75f);
        var drugs = Effect<ShaderEvent>("Drugs");
        var helper = Make<DrogasShaderIntensityHelper>();
        Set(helper, "_shaderEvent", drugs);
        var board = Make<SpriteRenderer>("Board");
        board.sharedMaterial = new Material((Shader)null);
        Set(Make<InjectViewPortRectOnShadder>(), "_renderers", new List<Renderer> { board });

        // _intensity ramps over about a second each way, near 0.5 midway and 1 by 1.1 s; once
        // finished the effect has left the stack and _intensity reads 1.
        helper.StartDrogasShader();
        Assert.Equal(1, _stack.ShaderCount);
        EngineLoop.Run(0.5f);
        Assert.InRange(drugs.ShaderMaterials[0].GetFloat("_intensity"), 0.4f, 0.6f);
        EngineLoop.Run(0.6f);
        Assert.Equal(1f, drugs.ShaderMaterials[0].GetFloat("_intensity"));
        helper.FinishDrogasShader();
        EngineLoop.Run(0.5f);
        Assert.InRange(drugs.ShaderMaterials[0].GetFloat("_intensity"), 0.4f, 0.6f);
        EngineLoop.Run(0.6f);
        Assert.Equal(0, _stack.ShaderCount);
        Assert.Equal(1f, drugs.ShaderMaterials[0].GetFloat("_intensity"));

        // The injected vector is the main camera rect as (x, y, height, width): (0, 0.125, 1,
        // 0.75) gives (0, 0.125, 0.75, 1), and a frame after the rect changes it follows.
        Assert.Equal(new Vector4(0f, 0.125f, 0.75f, 1f), board.material.GetVector("_INJECT_VIEWPORT_RECT"));
        Camera.main.rect = new Rect(0.125f, 0f, 0.75f, 1f);
        EngineLoop.Step();
        Assert.Equal(new Vector4(0.125f, 0f, 1f, 0.75f), board.material.GetVector("_INJECT_VIEWPORT_RECT"));
    }
}
