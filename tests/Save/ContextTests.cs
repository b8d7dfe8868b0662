/*
 * Boots the game context and checks that each service type has exactly one instance, and that the
 * Instance properties point at those instances. It also checks that a scene load keeps the same
 * services and leaves the target frame rate at 60.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class ContextTests : Host
{
    private static readonly Type[] ServiceTypes =
    {
        typeof(CustomErrorTracker), typeof(GameInput), typeof(GameConditionManager), typeof(SoundManager), typeof(DataService),
        typeof(AnalyticsService), typeof(AchievementsService)
    };

    /// <summary>
    /// Assert.Single fails on zero or several instances. Indices follow ServiceTypes, so 1 is
    /// GameInput and 4 is DataService.
    /// </summary>
    private static Object[] Services() => Array.ConvertAll(ServiceTypes, t => Assert.Single(Object.FindObjectsOfType(t)));

    [Fact]
    public void BootCreatesTheServicesOnceAndKeepsThemAcrossScenes()
    {
        ContextLayout.Services("127.0.0.1", 9);
        EngineLoop.Boot();
        var booted = Services();
        Assert.Same(booted[4], DataService.Instance);
        Assert.Same(booted[1], GameInput.Instance);

        EngineLoop.RegisterScene("Menu", () => new GameObject("MenuCanvas"));
        SceneManager.LoadScene("Menu");
        EngineLoop.Run(0.1f);
        Assert.NotNull(GameObject.Find("MenuCanvas"));
        Assert.Equal(booted, Services());
        Assert.Equal(60, Application.targetFrameRate);
    }
}
