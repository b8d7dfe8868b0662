/*
 * Turns the racket's hits on objects it cannot strike into feedback. Start subscribes to the
 * RacketBehaviour's OnStrikeNonStrike, and each non-null hit object is matched first against
 * _specificObjList by root name, then against _genericList by layer; only the first match is used.
 * ProcessEffect spawns that entry's particle prefab at the object's position plus EffectOffSet and
 * runs each custom effect flag set in CustomEffect.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(RacketBehaviour))]
public class NonStrikeableWatcher : MonoBehaviour
{
    private RacketBehaviour _racket;
    [SerializeField] private NonStrikeableGenericEffect[] _genericList;
    [SerializeField] private NonStrikeableGameObjectEffect[] _specificObjList;

    private void Start()
    {
        _racket = GetComponent<RacketBehaviour>();
        _racket.OnStrikeNonStrike.Register(OnStrikeNonStrike);
    }

    private void OnStrikeNonStrike(RacketBehaviour racketBehaviour, List<GameObject> gameObjects)
    {
        foreach (GameObject o in gameObjects)
        {
            if (o != null) SelectRightEffectProcess(o);
        }
    }

    private void SelectRightEffectProcess(GameObject o)
    {
        // checks if some custom or generic is targeting this gameobject
        foreach (NonStrikeableGameObjectEffect target in _specificObjList)
        {
            // Using the root name lets a hit on any child of a hierarchy match its target;
            // specific targets are checked before any generic layer.
            if (target.ObjectTarget.CheckCurrentAndChildrenName(o.transform.root.name))
            {
                ProcessEffect(o, target);
                return;
            }
        }

        // we will get a nonstrikeable generic effect - used for most non strikeable..
        foreach (NonStrikeableGenericEffect target in _genericList)
        {
            // The first generic entry whose LayerMask includes the object's layer wins; with no
            // match nothing happens.
            if (o.layer.CompareToLayer(target.Layer))
            {
                ProcessEffect(o, target);
                return;
            }
        }

        return;
    }

    private void ProcessEffect(GameObject fromObj, NonStrikeableBaseEffect effect)
    {
        //Generates a generic effect
        if (effect.Effect != null)
        {
            Vector3 effectPos = fromObj.transform.position + effect.EffectOffSet;
            Instantiate(effect.Effect, effectPos, Quaternion.identity);
        }

        // ProcessCustomEffect runs once per flag that ForeachFlag visits, so OnDoEffect fires once
        // per flag and not at all when no flag is set.
        effect.CustomEffect.ForeachFlag(flag => { ProcessCustomEffect(fromObj, flag, effect); });
    }

    private void ProcessCustomEffect(GameObject fromObj, CustomNonStrikeableEffect effect, NonStrikeableBaseEffect baseEffect)
    {
        switch (effect)
        {
            case CustomNonStrikeableEffect.BlinkVisualBase:
                VisualBase visualObj = fromObj.GetComponent<VisualBase>();
                if (visualObj)
                {
                    visualObj.Blink(Color.red, 0.3f, 5, 0.25f);
                }
                break;
            case CustomNonStrikeableEffect.Shake:
                // The coroutine runs on the hit object's own MonoBehaviour, so it stops if that
                // object is disabled or destroyed.
                fromObj.GetComponent<MonoBehaviour>().StartCoroutine(CustomGenericEffects.ShakeRoutine(fromObj,new Vector2(0.01f, 0), 0.25f));
                break;
            case CustomNonStrikeableEffect.GameObjectEffect:
                MonoBehaviour targetBehaviour;
                
                // An EffectGrabber on the hit object can redirect the effect to another behaviour;
                // otherwise the object's first MonoBehaviour is used.
                EffectGrabber ef = fromObj.GetComponent<EffectGrabber>();
                if (ef != null)
                {
                    targetBehaviour = ef.GetTarget();
                }
                else
                {
                    targetBehaviour = fromObj.GetComponent<MonoBehaviour>();
                }
                
                baseEffect.GameObjectEffect.ExecuteEffect(targetBehaviour, null);
                break;
            case CustomNonStrikeableEffect.PushRacketOwner:
                TakePushBehaviour takePush = _racket.GetOwner().GetComponent<TakePushBehaviour>();
                if (takePush != null)
                {
                    // Object at (2,0) and racket at (0,0) give (2,0) normalized times -1, i.e.
                    // (-1,0), so the owner is pushed away from the object.
                    Vector3 diffPosFromRacket = (fromObj.transform.position - transform.position).normalized * -1;
                    takePush.Push(PushInfo.CreatePushInfo(fromObj, baseEffect.PushForce, diffPosFromRacket));
                }
                
                break;
        }
        
        baseEffect.OnDoEffect.Trigger();
    }
}
