/*
 * Analytics singleton that, on Start, runs Setup on every database entry and initializes its
 * source with the device user; RefreshInitialize repeats this. Events reach the source through the
 * Process methods, which do nothing while no source is set.
 */
using UniRx.Async;
using UnityEngine;

public class AnalyticsService : Singleton<AnalyticsService>
{
    public AnalyticsDataBase AnalyticsDataBase;

    [SerializeField]
    private IAnalyticsSource _source;

    protected override void Awake()
    {
        base.Awake();
    }

    private void Start()
    {
        if (Instance == null || Instance._source == null || Instance.AnalyticsDataBase == null)
        {
            return;
        }

        AnalyticsDataBase.InitializeAnalytics();

        _source.Initialize(AnalyticsUser.Data);
    }

    public static void RefreshInitialize()
    {
        if (Instance == null)
        {
            return;
        }

        Instance.Start();
    }

    public static async UniTask ProcessAsync(AnalyticsInformation analyticsInformation)
    {
        if (Instance._source == null)
        {
            return;
        }

        await Instance._source.Process(analyticsInformation);
    }

    /// <summary>
    /// Starts processing without awaiting it, so the caller continues before the source finishes.
    /// </summary>
    public static void ProcessSync(AnalyticsInformation analyticsInformation)
    {
        if (Instance._source == null)
        {
            return;
        }

        Instance._source.Process(analyticsInformation);
    }
}
