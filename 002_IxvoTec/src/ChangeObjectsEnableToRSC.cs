/*
 * Component that mirrors a bool reactive asset onto GameObject activity. Objects in the enable
 * list take the value, and objects in the disable list take its opposite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChangeObjectsEnableToRSC : RSComponentReader<BoolReactiveScriptable, UniRx.BoolReactiveProperty, bool>
{
    [SerializeField] protected List<GameObject> _gameObjectToEnable;
    [SerializeField] protected List<GameObject> _gameObjectToDisable;

    protected override void SetupAfterStart(TypeReactiveScriptable<UniRx.BoolReactiveProperty, bool> rScriptable)
    {
        // && binds tighter than ||, so the method returns when both lists are empty or when no
        // matching asset was found.
        if (_gameObjectToEnable.Count == 0 && _gameObjectToDisable.Count == 0 || rScriptable == null)
        {
            return;
        }
        SetupObjectsEnableChange(rScriptable);
    }

    protected virtual void SetupObjectsEnableChange(TypeReactiveScriptable<UniRx.BoolReactiveProperty, bool> reactiveScriptable)
    {
        // This subscribes on the asset directly, so the base trigger flags don't apply, but the
        // subscription is still disposed with the others on destroy.
        _subscribes.Add(reactiveScriptable.Subscribe(
            (j) =>
            {
                _gameObjectToEnable.ForEach(x => x.SetActive(j));
                _gameObjectToDisable.ForEach(x => x.SetActive(!j));
            }));
    }
}
