/*
 * Base for ScriptableObject effects that run a coroutine on a target. One asset serves many
 * targets, so per-target state lives in _objectsExecutingEffect, keyed by GameObject. For a new
 * target, ExecuteEffect spawns a CoroutineHolder, builds its info and starts the subclass routine
 * on that holder. The routine or ForceStopEffectRoutine then invokes OnFinishEffectRoutine, which
 * drops the entry, fires OnFinishEffect and destroys the holder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class GameObjectEffect : ScriptableObject
{
    [SerializeField] protected SpawnSource _coroutineHolderSpawn;


    protected Dictionary<GameObject, GameObjectEffectInfo> _objectsExecutingEffect =
        new Dictionary<GameObject, GameObjectEffectInfo>();

    protected struct GameObjectEffectInfo
    {
        public MonoBehaviour targetObject;
        public GameObjectEffectControl.EffectInfo EffectInfo;
        public Action<GameObjectEffectInfo> OnFinishEffectRoutine;
        public IEnumerator ExecuteEffectRoutine;
        public CoroutineHolder CoroutineHolder;
    }

    protected abstract IEnumerator ExecuteEffectRoutine(GameObjectEffectInfo gameObjectEffectInfo);

    protected abstract void ForceStopEffectRoutine(GameObjectEffectInfo gameObjectEffectInfo);

    protected abstract void BeforeOnDestroyFunction(GameObjectEffectInfo gameObjectEffectInfo);

    private void OnEnable()
    {
        _objectsExecutingEffect.Clear();
    }


    public void ExecuteEffect(MonoBehaviour targetObject, GameObjectEffectControl.EffectInfo effectInfo)
    {
        if (targetObject == null) return;

        GameObjectEffectInfo gameObjectEffectInfo;
        if (_objectsExecutingEffect.ContainsKey(targetObject.gameObject))
        {
            // A target that is already tracked reuses its holder and routine; the subclass gate
            // decides whether it may start again.
            gameObjectEffectInfo = _objectsExecutingEffect[targetObject.gameObject];
        }
        else
        {
            var coroutineHolder = _coroutineHolderSpawn.Spawn().GetComponent<CoroutineHolder>();
            coroutineHolder.gameObject.name =
                targetObject.name + this.name + _coroutineHolderSpawn.name; //It has to be called after spawn
            coroutineHolder.UpdateTarget(targetObject);
            gameObjectEffectInfo = new GameObjectEffectInfo
            {
                CoroutineHolder = coroutineHolder,
                targetObject = targetObject,
                EffectInfo = effectInfo,
                OnFinishEffectRoutine = OnFinishEffectRoutineCallback
            };
            // The lambda captures the local variable itself, so it sees the ExecuteEffectRoutine
            // assigned on the next line.
            coroutineHolder.InjectFunctionBeforeOnDestroy(() => { BeforeOnDestroyFunction(gameObjectEffectInfo); });
            // The routine receives a copy of the struct taken at this point, so its
            // ExecuteEffectRoutine field is still null.
            gameObjectEffectInfo.ExecuteEffectRoutine = ExecuteEffectRoutine(gameObjectEffectInfo);
        }

        if (!CanExecuteEffectLogic(gameObjectEffectInfo)) return;

        // Registered only after the gate passes, and only once per GameObject.
        if (_objectsExecutingEffect.ContainsKey(targetObject.gameObject) == false)
            _objectsExecutingEffect.Add(targetObject.gameObject, gameObjectEffectInfo);

        gameObjectEffectInfo.EffectInfo?.OnStartEffect.Trigger();
        // Runs on the holder rather than on the target, so it can be stopped or torn down through
        // the holder.
        gameObjectEffectInfo.CoroutineHolder.StartCoroutine(gameObjectEffectInfo.ExecuteEffectRoutine);
    }


    public void StopEffect(GameObject targetObject)
    {
        if (_objectsExecutingEffect.ContainsKey(targetObject))
        {
            ForceStopEffectRoutine(_objectsExecutingEffect[targetObject]);
        }
    }

    private void OnFinishEffectRoutineCallback(GameObjectEffectInfo gameObjectEffectInfo)
    {
        // Unity's overloaded null check also catches a destroyed target; in that case the entry is
        // left in place.
        if (gameObjectEffectInfo.targetObject == null || gameObjectEffectInfo.targetObject.gameObject == null) return;

        _objectsExecutingEffect.Remove(gameObjectEffectInfo.targetObject.gameObject);

        // OnFinishEffect fires and the holder is destroyed only while the holder is still alive
        // and active.
        if (gameObjectEffectInfo.CoroutineHolder != null &&
            gameObjectEffectInfo.CoroutineHolder.isActiveAndEnabled == true)
        {
            gameObjectEffectInfo.EffectInfo?.OnFinishEffect.Trigger();
            gameObjectEffectInfo.CoroutineHolder.Destroy();
        }
    }

    protected virtual bool CanExecuteEffectLogic(GameObjectEffectInfo gameObjectEffectInfo)
    {
        return true;
    }
}
