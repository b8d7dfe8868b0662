using System;
using UnityEngine;

/// <summary>
/// Makes a body strikeable. A strike counts its force in StrikeTimes, marks whether the hero sent
/// the body, moves it to the striker's layer and, unless the strike ignores physics, sends it
/// away from the racket. DisableBehaviour turns strikes off for a while.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class StrikeBehaviour : MonoBehaviour, IStrikeObject, ICleanUp
{
    /// <summary>
    /// A layer a racket puts the bodies it strikes on, in place of the hero layer.
    /// </summary>
    [Serializable]
    public class LayerOverride
    {
        public bool Override;
        public LayerMask Layer;
    }

    /// <summary>
    /// Layer a body struck by the hero moves to; nothing means it keeps its layer.
    /// </summary>
    [SerializeField] private LayerMask _fromHeroLayer;

    private Rigidbody2D _body;
    private int _startLayer;
    private int _strikeTimes;
    private bool _fromHero;
    private float _disabledUntil = Mathf.NegativeInfinity;

    public OnStrikeGameEvent OnStrike = new OnStrikeGameEvent();
    public OnStrikeGameEvent OnSetFromHeroStrike = new OnStrikeGameEvent();

    public Rigidbody2D Body
    {
        get
        {
            if (_body == null)
                _body = GetComponent<Rigidbody2D>();
            return _body;
        }
    }

    public int StrikeTimes => _strikeTimes;

    private void Awake()
    {
        _startLayer = gameObject.layer;
    }

    public bool IsFromHero()
    {
        return _fromHero;
    }

    /// <summary>
    /// Returns false, leaving the body alone, while strikes are disabled.
    /// </summary>
    public bool Strike(StrikeInfo strikeInfo)
    {
        if (Time.time < _disabledUntil) return false;

        _strikeTimes += Mathf.Max(1, strikeInfo.Force);
        _fromHero = strikeInfo.AtkType == AttackType.Player;

        if (strikeInfo.LayerOverride != null && strikeInfo.LayerOverride.Override)
            gameObject.layer = strikeInfo.LayerOverride.Layer.ToSingleLayer();
        else if (_fromHero && _fromHeroLayer.value != 0)
            gameObject.layer = _fromHeroLayer.ToSingleLayer();

        if (!strikeInfo.IgnoreStrikePhysics)
            ApplyStrikePhysics(strikeInfo);

        OnStrike.Setup(this, strikeInfo);
        OnStrike.Trigger();
        return true;
    }

    /// <summary>
    /// The body keeps its speed plus the strike's extra force, at least 1, in the new direction.
    /// </summary>
    private void ApplyStrikePhysics(StrikeInfo strikeInfo)
    {
        Vector2 direction = strikeInfo.RacketDirectionForce == RacketDirectionForce.Forward && strikeInfo.From != null
            ? (Vector2)strikeInfo.From.transform.right * Mathf.Sign(strikeInfo.From.transform.lossyScale.x)
            : (Body.position - (Vector2)strikeInfo.FromPosition).normalized;

        Vector2 velocity = direction * Mathf.Max(1f, Body.velocity.magnitude + strikeInfo.StrikeAdicionalForce);
        if (strikeInfo.ForceMinXVelocity && velocity.x < strikeInfo.MinXVelocity)
            velocity.x = strikeInfo.MinXVelocity;

        Body.velocity = velocity;
    }

    public void SetFromHero(bool fromHero, GameObject from)
    {
        SetFromHero(fromHero, from, false, default);
    }

    /// <summary>
    /// Marks who sent the body without striking it; changeLayer also moves it to the given layer.
    /// </summary>
    public void SetFromHero(bool fromHero, GameObject from, bool changeLayer, LayerMask layer)
    {
        _fromHero = fromHero;
        if (changeLayer)
            gameObject.layer = layer.ToSingleLayer();

        var strikeInfo = new StrikeInfo(from, from != null ? from.transform.position : transform.position,
            fromHero ? AttackType.Player : AttackType.None, 0, this, false, 0f, RacketDirectionForce.FromPivot,
            null, false, 0f, true);
        OnSetFromHeroStrike.Setup(this, strikeInfo);
        OnSetFromHeroStrike.Trigger();
    }

    /// <summary>
    /// Forgets the strikes and the sender; resetLayer also puts the body back on its first layer.
    /// </summary>
    public void Clear(bool resetLayer)
    {
        _strikeTimes = 0;
        _fromHero = false;
        if (resetLayer)
            gameObject.layer = _startLayer;
    }

    /// <summary>
    /// A pooled body comes back unstruck, marked as its prefab copy is.
    /// </summary>
    public void CleanUp(GameObject reference)
    {
        var referenceStrike = reference.GetComponent<StrikeBehaviour>();
        _strikeTimes = 0;
        _fromHero = referenceStrike != null && referenceStrike._fromHero;
    }

    public void DisableBehaviour(float time)
    {
        _disabledUntil = Time.time + time;
    }
}
