/*
 * Forwards initialization and every analytics event to each non-null child source, last element
 * first, and reports completion at once without awaiting the children's tasks.
 */
using UniRx.Async;

public class CompositeAnalyticsSource : IAnalyticsSource
{
    public IAnalyticsSource[] Sources;

    public override void Initialize(AnalyticsUser user)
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

    public override UniTask Process(AnalyticsInformation analyticsInformation)
    {
        for (int i = Sources.Length - 1; i >= 0; i--)
        {
            var source = Sources[i];
            if (source == null)
            {
                continue;
            }

            source.Process(analyticsInformation);
        }

        return UniTask.CompletedTask;
    }
}
