/*
 * Checks how the aspect controllers fit cameras to a changing Screen size and how the bliter
 * composes render textures, stepping the engine loop after each change. The reference shape is
 * 16:9: wider screens get side bars, narrower ones bars above and below, unless ZOOM or RESIZE is
 * chosen. Dispose puts the shared screen back to 1920×1080 before the host's own cleanup.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Xunit;
using static Loader;

public class CameraTests : Host, IDisposable
{
    void IDisposable.Dispose()
    {
        Screen.width = 1920;
        Screen.height = 1080;
        Dispose();
    }

    private static void Rect(Camera camera, float x, float y, float w, float h)
    {
        Assert.Equal(x, camera.rect.x, 3);
        Assert.Equal(y, camera.rect.y, 3);
        Assert.Equal(w, camera.rect.width, 3);
        Assert.Equal(h, camera.rect.height, 3);
    }

    [Fact]
    public void CamerasFitWideAndNarrowScreensByLetterboxZoomAndResize()
    {
        // 2560×1080 is wider than 16:9, so the view keeps (16/9)/(2560/1080) = 0.75 of the width
        // with 0.125 on each side.
        Screen.width = 2560;
        var main = GameLayout.MainCamera();
        var texture = new RenderTexture(1920, 1080, 24);
        var fitter = new GameObject("Aspect");
        fitter.SetActive(false);
        var aspect = fitter.AddComponent<CameraAspectRatioController>();
        Set(aspect, "_camerasToAdjuste", new List<Camera> { main });
        Set(aspect, "_mainCameraToLetterBox", main);
        Set(aspect, "_resizeOnUpdate", true);
        aspect._RenderTextures = new List<RenderTexture> { texture };
        fitter.SetActive(true);
        Rect(main, 0.125f, 0f, 0.75f, 1f);
        // The bar camera draws no layers, clears to black and sits at depth -1, behind the main
        // camera.
        var bars = GameObject.Find("LetterBoxCam").GetComponent<Camera>();
        Assert.Equal(0, bars.cullingMask);
        Assert.Equal(Color.black, bars.backgroundColor);
        Assert.Equal(-1f, bars.depth);
        Assert.Equal(2560, texture.width);

        // At 4:3 the view keeps (4/3)/(16/9) = 0.75 of the height, 0.125 above and below.
        Screen.width = 1440;
        EngineLoop.Step();
        Rect(main, 0f, 0.125f, 1f, 0.75f);

        // ZOOM fills the screen, hides the bars and scales the orthographic size by 1920 over the
        // screen width: 5.4 × 1920/1440 = 7.2.
        Set(aspect, "_cameraAdjusteType", CameraAspectRatioController.AdjusteAspectType.ZOOM);
        EngineLoop.Step();
        Rect(main, 0f, 0f, 1f, 1f);
        Assert.False(bars.gameObject.activeSelf);
        Assert.Equal(7.2f, main.orthographicSize, 3);
        Screen.width = 1920;
        EngineLoop.Step();
        Assert.Equal(5.4f, main.orthographicSize, 3);

        Screen.width = 2560;
        // RESIZE keeps size 5 on the full screen but projects a 16:9 view: m00 is 1/(5 × 16/9)
        // even at 2560 wide, and m11 is 1/5.
        Set(aspect, "_cameraAdjusteType", CameraAspectRatioController.AdjusteAspectType.RESIZE);
        EngineLoop.Step();
        Assert.Equal(5f, main.orthographicSize);
        Rect(main, 0f, 0f, 1f, 1f);
        Assert.Equal(1f / (5f * 16f / 9f), main.projectionMatrix.m00, 4);
        Assert.Equal(0.2f, main.projectionMatrix.m11, 4);
    }

    [Fact]
    public void LayeredCamerasLetterboxAndTheirScreenTexturesFollowTheScreen()
    {
        var game = Make<Camera>("Game Camera");
        var ui = Make<Camera>("UI Camera");
        var gameTexture = Asset<DynamicRenderTexture>();
        var fixedTexture = Asset<DynamicRenderTexture>(("_dynamicScreenSize", false));
        game.gameObject.SetActive(false);
        game.gameObject.AddComponent<RenderTextureAdder>().RenderTexture = gameTexture;
        game.gameObject.SetActive(true);
        var layered = Make<LayeredCameraAspectRatioController>();
        Set(layered, "_camerasToAdjuste", new List<Camera> { game, ui });
        Set(layered, "_resizeOnUpdate", true);
        layered._renderTextures = new List<DynamicRenderTexture> { gameTexture, fixedTexture };
        Assert.Equal(1920, game.targetTexture.width);

        // Both cameras share the 4:3 letterbox; the dynamic texture follows the screen to
        // 1440×1080 while the one with _dynamicScreenSize off keeps 1920.
        Screen.width = 1440;
        EngineLoop.Step();
        Rect(game, 0f, 0.125f, 1f, 0.75f);
        Rect(ui, 0f, 0.125f, 1f, 0.75f);
        Assert.Equal(1440, game.targetTexture.width);
        Assert.Equal(1080, game.targetTexture.height);
        Assert.Equal(1920, fixedTexture.GetReactiveRT().Value.width);
    }

    [Fact]
    public void TheBliterComposesGameOverBackgroundThenAddsTheUI()
    {
        DynamicRenderTexture bg = Asset<DynamicRenderTexture>(), game = Asset<DynamicRenderTexture>(), ui = Asset<DynamicRenderTexture>(), whole = Asset<DynamicRenderTexture>();
        var stack = Make<PostProcessingCustomStack>("Whole Game Stack");
        var vignette = new Material((Shader)null);
        stack.Add(vignette);
        var composer = new GameObject("Composer");
        composer.SetActive(false);
        var bliter = composer.AddComponent<CameraBliter>();
        bliter.BgRenderTexture = bg;
        bliter.GameRenderTexture = game;
        bliter.UiRenderTexture = ui;
        bliter.WholeGameRenderTexture = whole;
        bliter.WholeGamePps = stack;
        bliter.BlitMaterial = new Material((Shader)null);
        bliter.CurrentGameMaterial = new Material((Shader)null);
        composer.SetActive(true);

        // The whole-game texture is first drawn from the background through the stack's vignette.
        bliter.CreateWholeGameRender();
        Assert.Equal(bg.GetReactiveRT().Value, whole.GetReactiveRT().Value.BlitSource);
        Assert.Equal(vignette, whole.GetReactiveRT().Value.BlitMaterial);

        // After a post-render pass the game is blitted into the background, the game material
        // holds a copy of the whole-game texture, and the UI is the last blit into the whole-game
        // texture.
        bliter.StartCoroutine("OnPostRender");
        EngineLoop.Step();
        Assert.Equal(game.GetReactiveRT().Value, bg.GetReactiveRT().Value.BlitSource);
        Assert.Equal(bliter.BlitMaterial, bg.GetReactiveRT().Value.BlitMaterial);
        var snapshot = bliter.CurrentGameMaterial.mainTexture;
        Assert.Equal(whole.GetReactiveRT().Value, snapshot.BlitSource);
        Assert.Equal(ui.GetReactiveRT().Value, whole.GetReactiveRT().Value.BlitSource);
        Assert.Equal(bliter.BlitMaterial, whole.GetReactiveRT().Value.BlitMaterial);

        // Once the whole-game texture shrinks to 1280×720, the next pass gives the game material a
        // 1280-wide copy.
        whole.Resize(1280, 720);
        bliter.StartCoroutine("OnPostRender");
        EngineLoop.Step();
        Assert.Equal(1280, bliter.CurrentGameMaterial.mainTexture.width);
        Assert.Equal(whole.GetReactiveRT().Value, bliter.CurrentGameMaterial.mainTexture.BlitSource);
    }
}
