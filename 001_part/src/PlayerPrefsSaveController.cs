/*
 * Loads stored PlayerPrefs values into reactive scriptable objects once, at Start. Each configured
 * field names a key, a target object and a field type. The type picks the matching PlayerPrefs
 * getter and the subclass the target must be. The loaded value is passed to that target's
 * SetValue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class PlayerPrefsSaveController : MonoBehaviour
{
    [SerializeField]
    private List<SaveFieldConfig> _fieldConfigs;

    private void Start()
    {
        LoadSavedConfigs();
    }

    private void LoadSavedConfigs()
    {
        for (int i = 0; i < _fieldConfigs.Count; i++)
        {
            SaveFieldConfig fieldConfig = _fieldConfigs[i];
            
            switch (fieldConfig.FieldType)
            {
                case FieldType.Int:
                    // A target of the wrong type logs and returns from the whole method, so
                    // configs after it in the list are not loaded.
                    if (fieldConfig.ReactiveScriptable is IntReactiveScriptable == false)
                    {
                        Debug.Log($"LoadSavedConfigs: ReactiveScriptable from field \"{fieldConfig.Key}\" isn't a IntReactiveScriptable.");
                        return;
                    }
                    var intReactiveScriptable = (fieldConfig.ReactiveScriptable as IntReactiveScriptable);
                    // The default is cast to dynamic so that the GetInt overload is chosen at
                    // runtime. Unity does not serialize an object field, so a missing default
                    // falls back to the getter's own.
                    intReactiveScriptable.SetValue(PlayerPrefs.GetInt(fieldConfig.Key, (dynamic)(fieldConfig.DefaultValue ?? 0)));
                    break;
                case FieldType.Float:
                    if (fieldConfig.ReactiveScriptable is FloatReactiveScriptable == false)
                    {
                        Debug.Log($"LoadSavedConfigs: ReactiveScriptable from field \"{fieldConfig.Key}\" isn't a FloatReactiveScriptable.");
                        return;
                    }
                    var floatReactiveScriptable = (fieldConfig.ReactiveScriptable as FloatReactiveScriptable);
                    // A null default becomes 0f here, while the int case uses 0.
                    floatReactiveScriptable.SetValue(PlayerPrefs.GetFloat(fieldConfig.Key, (dynamic)(fieldConfig.DefaultValue ?? 0f)));
                    break;
                case FieldType.String:
                    if (fieldConfig.ReactiveScriptable is StringReactiveScriptable == false)
                    {
                        Debug.Log($"LoadSavedConfigs: ReactiveScriptable from field \"{fieldConfig.Key}\" isn't a StringReactiveScriptable.");
                        return;
                    }
                    
                    var stringReactiveScriptable = (fieldConfig.ReactiveScriptable as StringReactiveScriptable);
                    // Unlike the numeric cases, the string default is passed as it is, with no
                    // substitute for null.
                    stringReactiveScriptable.SetValue(PlayerPrefs.GetString(fieldConfig.Key, (dynamic)fieldConfig.DefaultValue));
                    break;
                default:
                    // Reached only for a FieldType value outside the three declared members.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
    
    private void OnReactiveScriptableChange()
    {
        
    }

    [Serializable]
    private class SaveFieldConfig
    {
        /// <summary>
        /// The PlayerPrefs key this field is read from.
        /// </summary>
        public string Key;
        /// <summary>
        /// Must be the subclass matching FieldType, or loading stops at this entry.
        /// </summary>
        public TypeReactiveScriptable ReactiveScriptable;
        public FieldType FieldType;
        /// <summary>
        /// Declared as object so that one config type can carry int, float or string defaults. Its
        /// runtime type must match FieldType; Unity leaves it null.
        /// </summary>
        public object DefaultValue;
    }
    
    private enum FieldType
    {
        Int,
        Float,
        String
    }
}
