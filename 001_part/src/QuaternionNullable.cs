using System;
using UnityEngine;

/// <summary>
/// Serializable optional rotation; an unset value leaves the caller's rotation as it is.
/// </summary>
[Serializable]
public class QuaternionNullable
{
    [SerializeField]
    private bool _hasValue;
    [SerializeField]
    private Quaternion _value = Quaternion.identity;

    public bool HasValue => _hasValue;

    public QuaternionNullable()
    {
    }

    public QuaternionNullable(Quaternion value)
    {
        _hasValue = true;
        _value = value;
    }

    public Quaternion GetValueOrDefault(Quaternion defaultValue)
    {
        return _hasValue ? _value : defaultValue;
    }
}
