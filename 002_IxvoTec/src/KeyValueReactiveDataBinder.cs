/*
 * Asset that parses a JSON object and routes each top-level entry to the reactive asset registered
 * under the same key. Keys are matched case-insensitively. The string overload deserializes with
 * Newtonsoft.Json and passes the dictionary to the second overload. That overload turns each value
 * into text and passes it to the matched asset's PopulateData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

[CreateAssetMenu(fileName = "KeyValueReactiveDataBinder", menuName = "CustomScriptables/ReactiveType/DataBinder/KeyValueReactiveDataBinder")]
public class KeyValueReactiveDataBinder : BaseReactiveDataBinder
{
    [Serializable]
    public class DataBindPair
    {
        public string Key;
        public TypeReactiveScriptable Data;
    }

    public List<DataBindPair> Variables = new List<DataBindPair>();

    public override void Build(string rawData)
    {
        var rawDataDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(rawData);
        Build(rawDataDictionary);
    }

    public void Build(Dictionary<string, object> rawDataDictionary)
    {
        // Pairs with no asset are dropped first, so the lookup below never dereferences a null
        // Data.
        Variables.RemoveAll(pair => pair.Data == null);
        foreach (var keyPair in rawDataDictionary)
        {
            // When two pairs share a key, the first one wins. JSON keys with no matching pair are
            // ignored.
            var foundData = Variables.FirstOrDefault(x => x.Key.ToLowerInvariant() == keyPair.Key.ToLowerInvariant());
            // A JSON null becomes the text "null" rather than a null string.
            foundData?.Data.PopulateData(keyPair.Value == null ? "null" : keyPair.Value.ToString());
        }
    }
}
