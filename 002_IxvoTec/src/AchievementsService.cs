/*
 * Scene singleton that prepares the achievement database on Start and initializes its source with
 * the device user. It then routes events and clear requests to that source. Start skips
 * initialization while either the source or the database is unassigned. The process and clear
 * methods return without effect when no source is set.
 */
using UniRx.Async;
using UnityEngine;

public class AchievementsService : Singleton<AchievementsService>
{
    public AchievementsDataBase DataBase;

    [SerializeField]
    private IAchievementsSource _source;

    protected override void Awake()
    {
        base.Awake();
    }

    private void Start()
    {
        // When either reference is missing, no event gets Setup and the source is never
        // initialized.
        if (Instance._source == null || Instance.DataBase == null)
        {
            return;
        }

        DataBase.Initialize();

        _source.Initialize(AchievementsBaseUser.Data);
    }

    /// <summary>
    /// Re-runs Start. This resets every listed event's key to its default and initializes the
    /// source again with the session's user.
    /// </summary>
    public static void RefreshInitialize()
    {
        if (Instance == null)
        {
            return;
        }

        Instance.Start();
    }

    /// <summary>
    /// Awaits the source's task, unlike ProcessSync, which starts the same work and returns without
    /// waiting for it.
    /// </summary>
    public static async UniTask ProcessAsync(AchievementsEvent achievementsEvent)
    {
        if (Instance._source == null)
        {
            return;
        }

        await Instance._source.Process(achievementsEvent);
    }

    public static void ProcessSync(AchievementsEvent achievementsEvent)
    {
        if (Instance._source == null)
        {
            return;
        }

        Instance._source.Process(achievementsEvent);
    }

    [InspectorButton]
    public void ClearAllAchievements()
    {
        if (Instance == null || Instance._source == null || Instance.DataBase == null)
        {
            return;
        }

        foreach (var achievement in DataBase.Events)
        {
            Instance._source.Clear(achievement);
        }
    }

    public void ClearAchievement(AchievementsEvent achievementsEvent)
    {
        if (Instance == null || Instance._source == null)
        {
            return;
        }

        Instance._source.Clear(achievementsEvent);
    }
}
