/*
 * Analytics event asset with a key and a list of named string parameters. Setup copies the
 * serialized defaults into runtime state. Callers then choose a parameter name with
 * SetParamKeyToAddOrUpdate and supply a value through one of the SetParamValue overloads, and a
 * trigger hands the event to AnalyticsService. The chosen name stays set, so later values go to
 * the same parameter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[CreateAssetMenu(fileName = "Simple Event Trigger", menuName = "Analytics/SimpleEvent")]
public class AnalyticsInformation : GlobalEvent
{
    [SerializeField]
    protected string DefaultKey;
    [SerializeField]
    protected List<AnalyticsCustomParam> DefaultParams = new List<AnalyticsCustomParam>();

    protected string RuntimeKey;
    protected List<AnalyticsCustomParam> RuntimeParams;

    protected string _paramKeyToAddOrUpdate;

    public string Key => RuntimeKey;
    public List<AnalyticsCustomParam> Params => RuntimeParams;

    public virtual void Setup()
    {
        RuntimeKey = DefaultKey;
        // ToList makes a new list, so parameters added at runtime never grow the serialized
        // DefaultParams list.
        RuntimeParams = DefaultParams.ToList();
    }

    protected override void OnTriggerLogic(object caller)
    {
        base.OnTriggerLogic(caller);

        AnalyticsService.ProcessAsync(this);
    }

    public virtual void SetParamKeyToAddOrUpdate(string key)
    {
        _paramKeyToAddOrUpdate = key;
    }

    public virtual void SetParamValue(string value)
    {
        AddOrUpdateParameterLogic(_paramKeyToAddOrUpdate, value);
    }

    public virtual void SetParamValue(int value)
    {
        AddOrUpdateParameterLogic(_paramKeyToAddOrUpdate, value.ToString());
    }

    public virtual void SetParamValue(float value)
    {
        // Uses current-culture formatting, so 1.5 can become "1,5" on some locales; the bool
        // overload yields "True" or "False".
        AddOrUpdateParameterLogic(_paramKeyToAddOrUpdate, value.ToString());
    }

    public virtual void SetParamValue(bool value)
    {
        AddOrUpdateParameterLogic(_paramKeyToAddOrUpdate, value.ToString());
    }

    protected virtual void AddOrUpdateParameterLogic(string key, string value)
    {
        // Nothing is stored until a parameter name has been chosen.
        if (string.IsNullOrEmpty(key))
        {
            return;
        }

        // Matching is exact and case-sensitive. With params [level=3], key "level" and value "4"
        // update index 0, while key "score" appends a new entry.
        var currentIndex = Params.FindIndex(x => x.Key.Equals(key));

        if (currentIndex == -1)
        {
            AddParameter(key, value);
            return;
        }

        UpdateParameter(currentIndex, value);
    }

    protected virtual void AddParameter(string key, string value)
    {
        Params.Add(new AnalyticsCustomParam() { Key = key, Value = value });
    }

    protected virtual void UpdateParameter(int index, string value)
    {
        if (Params.Count - 1 < index)
        {
            return;
        }

        var parameter = Params[index];
        parameter.Value = value;

        Params[index] = parameter;
    }
}
