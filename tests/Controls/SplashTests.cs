/*
 * Tests front-end screens. The splash controller's sign-up popup opens on a key, moves selection
 * through its fields on Return, and loads the game scene only for a valid email. The video
 * controller picks a clip from the save, follows time-scale pauses and raises play and loop.
 * UIVideoPlayer shows a clip on a RawImage, the version label shows the build and hides, and
 * GoToSceneByButton loads a scene on its key. Tap presses and releases a key a frame apart.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using static Loader;

public class SplashTests : Host
{
    private static void Tap(KeyCode key)
    {
        HostInput.Press(key);
        EngineLoop.Step();
        HostInput.Release(key);
        EngineLoop.Step();
    }

    [Fact]
    public void Splash_AKeyOpensThePopup_ReturnWalksTheFields_ConfirmOpensTheLevel()
    {
        // Registers a builder for the game scene so Confirm has a scene it can load.
        EngineLoop.RegisterScene(LevelBuilderDefinitions.GameScene, () => new GameObject("Stage"));
        var go = new GameObject("Splash");
        go.SetActive(false);
        var splash = go.AddComponent<SplashTelriDexController>();
        var popup = MapLayout.Obj("Popup", go.transform);
        popup.SetActive(false);
        var name = MapLayout.Obj("Name", popup.transform).AddComponent<InputField>();
        var email = MapLayout.Obj("Email", popup.transform).AddComponent<InputField>();
        var confirm = MapLayout.Obj("Confirm", popup.transform).AddComponent<Button>();
        // Confirm is wired to the button by hand, as the inspector would do.
        confirm.onClick.AddListener(splash.Confirm);
        Set(splash, "_eventSystem", Make<EventSystem>());
        Set(splash, "_popUp", popup);
        Set(splash, "_nameField", name);
        Set(splash, "_emailField", email);
        Set(splash, "_confirmButton", confirm);
        Set(splash, "_stage", Asset<GameLevelInformation>());
        go.SetActive(true);

        // Pressing a key such as A opens the popup.
        Tap(KeyCode.A);
        Assert.True(popup.activeSelf);
        name.Select();
        // With the name still empty, Return keeps the selection on the name field.
        Tap(KeyCode.Return);
        Assert.Same(name.gameObject, EventSystem.current.currentSelectedGameObject);
        name.text = "Ana";
        // Once a name is typed, Return moves the selection to the email field.
        Tap(KeyCode.Return);
        email.text = "ana.example.com";
        Tap(KeyCode.Return);
        confirm.onClick.Invoke();
        EngineLoop.Step();
        // This address is rejected, so the game scene is not loaded.
        Assert.NotEqual(LevelBuilderDefinitions.GameScene, SceneManager.GetActiveScene().name);

        email.text = "ana@example.com";
        Tap(KeyCode.Return);
        // With a valid address, Return moves the selection to the confirm button.
        Assert.Same(confirm.gameObject, EventSystem.current.currentSelectedGameObject);
        confirm.onClick.Invoke();
        EngineLoop.Run(0.1f);
        Assert.Equal(LevelBuilderDefinitions.GameScene, SceneManager.GetActiveScene().name);
        // The load completes within 0.1 s, and the entered address is kept in the static
        // CurrentPlayer.
        Assert.Equal("ana@example.com", SplashTelriDexController.CurrentPlayer.Email);
    }

    [Fact]
    public void Videos_PlayTheSavesClip_FollowPause_RaiseLoopAndEnd()
    {
        var save = LevelLayout.StorySave(Asset<GameLevelInformation>());
        var heard = new List<string>();
        var go = new GameObject("Demo");
        go.SetActive(false);
        var player = go.AddComponent<VideoPlayer>();
        var demo = go.AddComponent<VideoPlayerController>();
        Set(demo, "_videoPlayer", player);
        Set(demo, "_spriteRenderer", go.AddComponent<SpriteRenderer>());
        // All three clips are 2 s long.
        Set(demo, "_rbVideoClip", new VideoClip("RB", 2d, 1280, 720));
        Set(demo, "_rgVideoClip", new VideoClip("RG", 2d, 1280, 720));
        Set(demo, "_2PVideoClip", new VideoClip("2P", 2d, 1280, 720));
        Set(demo, "_player1WithRb", save.Player1WithRb);
        Set(demo, "_save", save);
        demo.OnPlayVideo.Register(() => heard.Add("Play"));
        demo.OnLoopVideo.Register(() => heard.Add("Loop"));
        go.SetActive(true);
        Assert.Equal("RG", player.clip.name);
        // On enable, with the save as StorySave builds it, the RG clip is chosen and the sprite
        // starts fully transparent.
        Assert.Equal(0f, go.GetComponent<SpriteRenderer>().color.a);

        demo.PlayVideo();
        EngineLoop.Run(0.5f);
        Time.timeScale = 0f;
        EngineLoop.Step();
        // A time scale of 0 pauses the video.
        Assert.False(player.isPlaying);
        Time.timeScale = 1f;
        EngineLoop.Run(2f);
        // 0.5 s plus 2 s of play runs past the clip's 2 s length, so Loop follows Play, and the
        // sprite is now fully opaque.
        Assert.Equal(new[] { "Play", "Loop" }, heard);
        Assert.Equal(1f, go.GetComponent<SpriteRenderer>().color.a);

        save.Value.TryGetCurrentStorySave(out var story);
        story.HaveTwoPlayer = true;
        go.SetActive(false);
        go.SetActive(true);
        // With two players in the save, re-enabling the controller picks the 2P clip.
        Assert.Equal("2P", player.clip.name);

        var ui = new GameObject("VideoUI");
        ui.SetActive(false);
        var uiPlayer = ui.AddComponent<VideoPlayer>();
        uiPlayer.clip = new VideoClip("Intro", 1d, 640, 360);
        var image = ui.AddComponent<RawImage>();
        var video = ui.AddComponent<UIVideoPlayer>();
        Set(video, "_player", uiPlayer);
        Set(video, "_image", image);
        ui.SetActive(true);
        video.ShowVideo();
        EngineLoop.Step();
        // After one step the image shows the clip's output, 640 pixels wide.
        Assert.Equal(640, image.texture.width);
        Assert.True(uiPlayer.isPlaying);
        video.HideVideo();
        Assert.False(uiPlayer.isPlaying);
    }

    [Fact]
    public void VersionShowsTheBuildAndHides_GoToSceneByButtonLoadsItsSceneOnItsKey()
    {
        EngineLoop.AddResource("BuildInformation", Asset<BuildInformation>(("_buildVersion", "1.4.2")));
        var go = new GameObject("Version");
        go.SetActive(false);
        var version = go.AddComponent<VersionInfoCanvas>();
        var text = MapLayout.Obj("Text", go.transform).AddComponent<Text>();
        Set(version, "_versionTxt", text);
        // The label's text comes from this localization term.
        Set(version, "_versionText", new I2.Loc.LocalizedString { mTerm = "GENERAL/VERSION" });
        go.SetActive(true);
        EngineLoop.Step();
        // The label shows the build version from the BuildInformation resource.
        Assert.Equal("Version 1.4.2", text.text);
        EngineLoop.Run(5.1f);
        // The label hides itself after about five seconds.
        Assert.False(text.gameObject.activeSelf);

        EngineLoop.RegisterScene("Title", () => new GameObject("TitleScreen"));
        var button = Make<GoToSceneByButton>();
        Set(button, "_name", "Title");
        Set(button, "_key", KeyCode.F5);
        Tap(KeyCode.F5);
        EngineLoop.Step();
        // Pressing F5 loads the Title scene that was registered above.
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
    }
}
