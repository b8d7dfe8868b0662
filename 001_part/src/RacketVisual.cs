/*
 * Plays a racket animation and spawns hit effects for the racket whose strike collider sits on
 * this GameObject, driven by the racket behaviour's events. Awake subscribes OnRacket and
 * OnStrike, and both ignore events from any other racket. OnStrike passes each struck object to
 * SpawnStrikeEffect. GetEffect chooses a prefab for it from the relation list by body name,
 * optionally narrowed by strike count, and falls back to the default effect. The prefab is placed
 * at the body's x, the racket pivot's y and this visual's z.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RacketVisual : VisualBase
{
    [SerializeField] protected RacketBehaviour _racketBehaviour = default;
    [SerializeField] protected string _racketTrigger = "Racket";

    /// <summary>
    /// GetEffect matches entries by body name. When no strike-count entry applies, the first
    /// matching entry in list order wins.
    /// </summary>
    [SerializeField] protected List<RacketVisualEffectRelation> _effects = new List<RacketVisualEffectRelation>();

    [SerializeField] protected GameObject _defaultEffect = default;

    protected override void Awake()
    {
        base.Awake();

        // base.Awake runs first, so _animator is already resolved when OnRacket sets its trigger.
        _racketBehaviour.OnRacket.Register(OnRacket);
        _racketBehaviour.OnStrike.Register(OnStrike);
    }

    public virtual void OnRacket(RacketBehaviour racket)
    {
        // Events from a racket whose strike collider is on another GameObject are ignored.
        if (racket.RacketStrikeCollider.ObjCollider.gameObject != this.gameObject)
            return;

        _animator.SetTrigger(_racketTrigger);
    }

    public virtual void OnStrike(RacketBehaviour racket, IStrikeObject[] objs)
    {
        if (racket.RacketStrikeCollider.ObjCollider.gameObject != this.gameObject)
            return;

        foreach (var obj in objs)
        {
            SpawnStrikeEffect(racket, obj);
        }
    }

    void SpawnStrikeEffect(RacketBehaviour racket, IStrikeObject strikeObject)
    {
        GameObject effectToCreate = GetEffect(strikeObject);

        if(effectToCreate == null)
        {
            return;
        }

        // body.y minus yDif equals the pivot y, so the effect sits at the pivot's height. For
        // example, body y 3 and pivot y 1 give yDif 2, so the effect's y is 1.
        float yDif = strikeObject.Body.position.y - racket.PivotPosition.y;

        Vector3 pos =  new Vector3(strikeObject.Body.position.x, strikeObject.Body.position.y - yDif, this.transform.position.z);
        // The effect is created with no parent and takes this visual's rotation.
        Instantiate(effectToCreate.gameObject, pos, this.transform.rotation);
    }

    public GameObject GetEffect(IStrikeObject obj)
    {
        // A null object gets the default effect. A missing or inactive body gets null, which
        // SpawnStrikeEffect treats as nothing to spawn.
        if(obj == null)
        {
            return _defaultEffect;
        }

        if(obj.Body == null || !obj.Body.gameObject.activeInHierarchy)
        {
            return null;
        }

        var validEffects = _effects.Where(x => x.StrikeObject.Body.name == obj.Body.name).ToList();

        if (!validEffects.Any())
        {
            return _defaultEffect;
        }

        // Suppose a ball has one entry with UseStrikeTimes set and StrikeTimes 2, plus a plain
        // entry. A ball struck twice gets the first entry's effect. A ball struck three times gets
        // the first matching entry in list order.
        RacketVisualEffectRelation effectFromStrikeTimes = validEffects.FirstOrDefault(x => x.UseStrikeTimes && x.StrikeTimes == obj.StrikeTimes);

        if(effectFromStrikeTimes == null)
        {
            return validEffects.FirstOrDefault().Effect;
        }

        return effectFromStrikeTimes.Effect;
    }
}

[System.Serializable]
public class RacketVisualEffectRelation
{
    public StrikeBehaviour StrikeObject;
    public GameObject Effect;
    public bool UseStrikeTimes;
    public int StrikeTimes;
}
