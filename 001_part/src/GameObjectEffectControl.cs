/*
 * Lets a GameObject run or stop named effects from its _effects list, passing itself as the
 * target; an unknown key does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameObjectEffectControl : MonoBehaviour
{
    [Serializable]
    public class EffectInfo
    {
        public string Key;
        public GameObjectEffect Effect;
        public VoidGameEvent OnStartEffect;
        public VoidGameEvent OnFinishEffect;
    }

    [SerializeField] private List<EffectInfo> _effects;
    

    public void DoEffectByKey(string key)
    {
        var info = _effects.Find(x => x.Key.Equals(key));
        info?.Effect.ExecuteEffect(this, info);
    }

    public void ForceStopByKey(string key)
    {
        // Passes the GameObject, which is the key GameObjectEffect tracks targets by.
        _effects.Find(x => x.Key.Equals(key))?.Effect.StopEffect(gameObject);
    }
}
