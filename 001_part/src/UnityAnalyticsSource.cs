/*
 * Sends each analytics event to Unity Analytics as a custom event named by its key, with its
 * params copied into one reused dictionary.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;
using UniRx.Async;

public class UnityAnalyticsSource : IAnalyticsSource
{
    private Dictionary<string, object> _paramsDictionary = new Dictionary<string, object>();

    public override void Initialize(AnalyticsUser user)
    {
        _paramsDictionary.Clear();
    }

    public override UniTask Process(AnalyticsInformation analyticsInformation)
    {
        SetupParamsDictionary(analyticsInformation);

        AnalyticsEvent.Custom(analyticsInformation.Key, _paramsDictionary);

        return UniTask.CompletedTask;
    }

    private void SetupParamsDictionary(AnalyticsInformation analyticsInformation)
    {
        // Cleared on every call so params of the previous event never leak in; Add throws if two
        // params share a key.
        _paramsDictionary.Clear();

        foreach (var param in analyticsInformation.Params)
        {
            _paramsDictionary.Add(param.Key, param.Value);
        }
    }
}
