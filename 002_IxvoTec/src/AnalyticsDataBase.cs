/*
 * Analytics counterpart of the achievements database: InitializeAnalytics calls Setup on each
 * non-null event, restoring its runtime key and parameter list from serialized defaults.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AnalyticsDataBase", menuName = "Analytics/DataBase")]
public class AnalyticsDataBase : CustomScriptableObject
{
    public AnalyticsInformation[] AnalyticsInformation;

    public void InitializeAnalytics()
    {
        for (int i = 0; i < this.AnalyticsInformation.Length; i++)
        {
            var analyticsInfo = this.AnalyticsInformation[i];
            if (analyticsInfo != null)
            {
                analyticsInfo.Setup();
            }
        }
    }
}
