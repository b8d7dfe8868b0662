/*
 * Creates a single drop at this object from the DropDefinition registered under a string key. It
 * logs a warning and does nothing when the key is empty, no config matches, or the matching config
 * has no definition.
 */
using System.Collections.Generic;
using UnityEngine;

public class DropBehaviourByKey : MonoBehaviour
{ 
    [SerializeField]
    private List<DropConfig> _dropConfigs;

    public void DoDrop(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            Debug.LogWarning("DropBehaviourByKey: key can't be null!");
            return;
        }

        // Only the first config with a matching key is used.
        var dropConfig = _dropConfigs.Find(x => x.Key.Equals(key));
        if (dropConfig == null)
        {
            Debug.LogWarning("DropBehaviourByKey: don't find drop config with key value \"" + key + "\"!");
            return;
        }

        if (dropConfig.Definition == null)
        {
            Debug.LogWarning("DropBehaviourByKey: Drop config with key value \"" + key + "\" don't has definition value!");
            return;
        }

        dropConfig.Definition.CreateDrop(gameObject);
    }

    [System.Serializable]
    private class DropConfig
    {
        public string Key;
        public DropDefinition Definition;
    }
}
