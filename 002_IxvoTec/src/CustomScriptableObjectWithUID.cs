using System;
using UnityEngine;

/// <summary>
/// Data asset with a stable identifier that saves refer to. An asset without one gets a new one
/// the first time it is asked.
/// </summary>
public abstract class CustomScriptableObjectWithUID : CustomScriptableObject
{
    [SerializeField] private string _uid;

    public string UID
    {
        get
        {
            if (string.IsNullOrEmpty(_uid))
                _uid = Guid.NewGuid().ToString();
            return _uid;
        }
    }
}
