/*
 * Covers framework services that are not tied to one game object. DownloadManager is run against a
 * local HTTP server to show a repeated URL is fetched only once. Other tests cover the camera
 * visibility checks, error reporting from a thrown coroutine, small value helpers, build
 * information read from resources, the third-person example moved by a CnControls virtual axis,
 * and an FMOD event track played through a hand-built playable graph. Engine time moves through
 * EngineLoop, and the download test polls with a time limit instead of waiting forever.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading;
using CnControls;
using FMOD.Studio;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

public class ServicesAndToolsTests : Host
{
    [Fact]
    public void DownloadManagerFetchesAUrlOnceAndReusesTheDownload()
    {
        int requests = 0;
        var listener = new HttpListener();
        // System.Random.Next excludes its upper bound, so the port falls between 20000 and 39999.
        int port = new System.Random().Next(20000, 40000);
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        // Serves "hello" to every request and counts them; when Stop makes GetContext throw
        // HttpListenerException, the loop ends. IsBackground keeps the thread from holding the
        // process open.
        var server = new Thread(() =>
        {
            try
            {
                while (true)
                {
                    var ctx = listener.GetContext();
                    // Interlocked keeps the count consistent, because the test thread reads it.
                    Interlocked.Increment(ref requests);
                    var body = Encoding.UTF8.GetBytes("hello");
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
            }
            catch (HttpListenerException)
            {
            }
        }) { IsBackground = true };
        server.Start();
        try
        {
            string url = "http://127.0.0.1:" + port + "/file.txt";
            string first = null, second = null;
            DownloadManager.Download(url, www => first = www.text);
            StepUntil(() => first != null);
            DownloadManager.Download(url, www => second = www.text);
            StepUntil(() => second != null);
            Assert.Equal("hello", first);
            Assert.Equal("hello", second);
            // One request for two downloads shows the second call reused the first result.
            Assert.Equal(1, requests);
        }
        finally
        {
            // Stopping in finally ends the server loop even when an assertion fails.
            listener.Stop();
        }
    }

    /// <summary>
    /// Steps frames until the condition holds or 10 seconds pass; on timeout it returns quietly and
    /// the following asserts report the failure.
    /// </summary>
    private static void StepUntil(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed < TimeSpan.FromSeconds(10))
        {
            EngineLoop.Step();
            Thread.Sleep(1);
        }
    }

    /// <summary>
    /// An empty component that only gives the coroutine a host.
    /// </summary>
    private class Runner : MonoBehaviour
    {
    }

    /// <summary>
    /// Yields one frame first, so the exception surfaces during a Step rather than when the
    /// coroutine starts.
    /// </summary>
    private static IEnumerator FailsAfterAFrame()
    {
        yield return null;
        throw new InvalidOperationException("broken");
    }

    [Fact]
    public void CameraToolCoroutineUtilsAndValueHelpers()
    {
        var cam = Make<Camera>("Main");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0f, 0f, -10f);
        var near = Make<SpriteRenderer>();
        near.transform.position = new Vector3(3f, 1f, 0f);
        var far = Make<SpriteRenderer>();
        far.transform.position = new Vector3(20f, 0f, 0f);
        Assert.True(near.IsOnScreen());
        Assert.False(far.IsOnScreen());
        // The two points put the top edge of the visible area between y 4.9 and 5.1 for this
        // camera at z -10.
        Assert.True(CameraTool.CheckPositionIsOnScreen(new Vector3(8f, 4.9f, 0f)));
        Assert.False(CameraTool.CheckPositionIsOnScreen(new Vector3(0f, 5.1f, 0f)));

        Exception reported = null;
        bool called = false;
        Make<Runner>().StartThrowingCoroutine(FailsAfterAFrame(), e => { called = true; reported = e; });
        EngineLoop.Step();
        Assert.True(called);
        Assert.IsType<InvalidOperationException>(reported);

        // 15 is the midpoint of 10 and 20 at t 0.5; the incremental value is 2 + 0.5 * 4 = 4.
        Assert.Equal(15f, new CurvedFloatValue(10f, 20f).Evaluate(0.5f));
        Assert.Equal(4f, new IncrementalFloat(2f, 0.5f).GetValueByIncrement(4));

        // Registered under the resource name that the static BuildInfo reads.
        EngineLoop.AddResource("BuildInformation", EngineLoop.NewAsset<BuildInformation>(b => Set(b, "_buildVersion", "1.2.3")));
        Assert.Equal("1.2.3", BuildInformation.BuildInfo);
    }

    [Fact]
    public void ThirdPersonExampleMovesItsCharacterByTheStickAxes()
    {
        var cam = Make<Camera>("Main");
        cam.tag = "MainCamera";
        var player = Make<ThidPersonExampleController>();
        var horizontal = new VirtualAxis("Horizontal") { Value = 1f };
        CnInputManager.RegisterVirtualAxis(horizontal);
        EngineLoop.Run(0.5f);
        // Unregistering after the run keeps the axis from leaking into other tests.
        CnInputManager.UnregisterVirtualAxis(horizontal);
        // A full axis for 0.5 s should carry the player about 5 units along x, and y is only
        // expected to drop below 0.
        Assert.InRange(player.transform.position.x, 4.5f, 5.5f);
        Assert.True(player.transform.position.y < 0f);
    }

    [Fact]
    public void FmodTrackStartsAClipsEventWhileTheTimelineIsInsideIt()
    {
        var track = ScriptableObject.CreateInstance<FMODEventTrack>();
        var clip = track.CreateClip<FMODEventPlayable>();
        clip.start = 1d;
        clip.duration = 2d;
        ((FMODEventPlayable)clip.asset).eventName = "event:/Music/Boss";
        var target = new GameObject("Speaker");
        var director = Make<PlayableDirector>();
        director.SetGenericBinding(track, target);

        // Clip playable into track mixer into a root playable, the chain a director would build
        // for one track.
        var graph = PlayableGraph.Create();
        var mixer = track.CreateTrackMixer(graph, director.gameObject, 1);
        var input = ((FMODEventPlayable)clip.asset).CreatePlayable(graph, director.gameObject);
        graph.Connect(input, 0, mixer, 0);
        var timeline = Playable.Create(graph, 1);
        graph.Connect(mixer, 0, timeline, 0);
        Assert.Same(target, ((FMODEventPlayable)clip.asset).TrackTargetObject);

        // Instances made earlier are counted, so the one this clip starts is found at that index.
        int before = FMODUnity.RuntimeManager.CreatedInstances.Count;
        // Evaluate advances by a delta, so graph time goes 0.5, 1.5, 3.5 against a clip spanning 1
        // to 3: nothing yet, then playing, then stopped.
        graph.Evaluate(0.5f);
        Assert.Equal(before, FMODUnity.RuntimeManager.CreatedInstances.Count);
        graph.Evaluate(1f);
        var started = FMODUnity.RuntimeManager.CreatedInstances[before];
        started.getPlaybackState(out var state);
        started.getPath(out var path);
        Assert.Equal(PLAYBACK_STATE.PLAYING, state);
        Assert.Equal("event:/Music/Boss", path);
        graph.Evaluate(2f);
        started.getPlaybackState(out state);
        Assert.Equal(PLAYBACK_STATE.STOPPED, state);
    }
}
