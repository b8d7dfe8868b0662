/*
 * Fans each achievement call out to a list of child sources, skipping null slots and visiting them
 * from last to first, so with [A, null, B] B runs before A.
 */
using UniRx.Async;

public class CompositeAchievementsSource : IAchievementsSource
{
    public IAchievementsSource[] Sources;

    public override void Initialize(AchievementsBaseUser user)
    {
        for (int i = Sources.Length - 1; i >= 0; i--)
        {
            var source = Sources[i];
            if (source == null)
            {
                continue;
            }

            source.Initialize(user);
        }
    }

    public override UniTask Process(AchievementsEvent achievementEvent)
    {
        for (int i = Sources.Length - 1; i >= 0; i--)
        {
            var source = Sources[i];
            if (source == null)
            {
                continue;
            }

            source.Process(achievementEvent);
        }

        // Child tasks are started but not awaited, so the returned task is already complete while
        // children may still be working.
        return UniTask.CompletedTask;
    }

    public override UniTask Clear(AchievementsEvent achievementEvent)
    {
        for (int i = Sources.Length - 1; i >= 0; i--)
        {
            var source = Sources[i];
            if (source == null)
            {
                continue;
            }

            source.Clear(achievementEvent);
        }

        return UniTask.CompletedTask;
    }
}
