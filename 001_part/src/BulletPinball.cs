/*
 * A ball with sideways gravity. Each physics step scales velocity by _speed.Value and caps it at
 * _speed.Max; otherwise it subtracts _gravityPull from the x velocity. On a strike it picks
 * gravity and a minimum x push from _gravityConfig by strike count, restoring its starting speed
 * on the first strike. It then raises x velocity to that minimum before the base strike handling
 * runs. Negative infinity marks unset values, both in these fields and in the config relations.
 * CleanUp restores the defaults from the reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class BulletPinball : CrescentBulletBall
{
    /// <summary>
    /// The NegativeInfinity sentinel means "unset", and Awake replaces it with the config defaults.
    /// </summary>
    private float _gravityPull = Mathf.NegativeInfinity;
    private float _minimunXStrikeForce = Mathf.NegativeInfinity;
    private float _initialSpeed;

    private bool _firstStrike = true;


    public bool useGravityConfigRelations = true; 

    [SerializeField]
    private PinBallGravityConfig _gravityConfig;

    [Serializable]
    public class PinBallGravityConfig
    {
        public List<PinBallGravityRelation> Relations = new List<PinBallGravityRelation>();
        public float DefaultGravityValue;
        public float DefaultMinimumXStrikeForce;

        public PinBallGravityRelation GetRightRelation(int strikeCounts)
        {
            // Returns null when no relation's StrikeCount is at or below the count.
            var relation = Relations.Where(x => x.StrikeCount <= strikeCounts).OrderBy(y => y.StrikeCount).LastOrDefault();

            return relation;
        }

        /// <summary>
        /// Despite its name, this returns a gravity pull, defaulting to DefaultGravityValue.
        /// </summary>
        public float GetRightSpeed(int strikeCounts)
        {
            var relation = Relations.Where(x => x.StrikeCount <= strikeCounts).OrderBy(y => y.StrikeCount).LastOrDefault();

            if (relation != null)
            {
                return relation.GravityPull;
            }

            return DefaultGravityValue;
        }

        public PinBallGravityConfig Clone()
        {
            PinBallGravityConfig clon = new PinBallGravityConfig();
            clon.DefaultGravityValue = DefaultGravityValue;
            clon.DefaultMinimumXStrikeForce = DefaultMinimumXStrikeForce;
            clon.Relations = new List<PinBallGravityRelation>();

            foreach (PinBallGravityRelation item in Relations)
            {
                clon.Relations.Add(new PinBallGravityRelation() { StrikeCount = item.StrikeCount, GravityPull = item.GravityPull, MinimunXStrikeForce = item.MinimunXStrikeForce });
            }
            return clon;
        }
    }

    [Serializable]
    public class PinBallGravityRelation
    {
        public int StrikeCount = 1;
        public float GravityPull = 1f;
        public float MinimunXStrikeForce = 1f;
    }

    protected override void Awake()
    {
        _firstStrike = true;
        // Captured before base.Awake runs. It is restored on the first strike handled with config
        // relations.
        _initialSpeed = _speed.Value;

        if (_gravityPull.Equals(Mathf.NegativeInfinity))
        {
            _gravityPull = _gravityConfig.DefaultGravityValue;
        }

        if (_minimunXStrikeForce.Equals(Mathf.NegativeInfinity))
        {
            _minimunXStrikeForce = _gravityConfig.DefaultMinimumXStrikeForce;
        }

        base.Awake();
    }


    protected override void NormalizeSpeed()
    {
        // This multiplies the current velocity rather than setting its length. With a Value of
        // 1.1, speed grows by 10% each step until the cap stops it.
        _body.velocity *= _speed.Value;


        if (Body.velocity.magnitude > _speed.Max)
        {
            Body.velocity = Body.velocity.normalized * _speed.Max;
        }
        else
        {
            // Gravity pulls along x. A pull of 9.8 at a 0.02 second step removes 0.196 from x each
            // step.
            _body.velocity = new Vector2(_body.velocity.x - (_gravityPull * Time.fixedDeltaTime), _body.velocity.y);
        }

    }

    protected override void OnStrike(IStrikeObject strikeObject, StrikeInfo strikeInfo)
    {
        if (useGravityConfigRelations)
        {
            // The flag clears only inside this branch, so with relations off the first-strike
            // reset never runs.
            if(_firstStrike)
            {
                _firstStrike = false;
                _speed.Value = _initialSpeed;
                _body.velocity = _body.velocity.WithX(0);
            }
            
            var gravityRelation = _gravityConfig.GetRightRelation(StrikeBehaviour.StrikeTimes);

            if (gravityRelation != null)
            {
                // A relation value of negative infinity falls back to the config default instead
                // of being applied.
                if (!gravityRelation.GravityPull.Equals(Mathf.NegativeInfinity))
                {
                    _gravityPull = gravityRelation.GravityPull;
                }
                else
                {
                    _gravityPull = _gravityConfig.DefaultGravityValue;
                }

                if (!gravityRelation.MinimunXStrikeForce.Equals(Mathf.NegativeInfinity))
                {
                    _minimunXStrikeForce = gravityRelation.MinimunXStrikeForce;
                }
                else
                {
                    _minimunXStrikeForce = _gravityConfig.DefaultMinimumXStrikeForce;
                }
            }
            else
            {
                _gravityPull = _gravityConfig.DefaultGravityValue;
                _minimunXStrikeForce = _gravityConfig.DefaultMinimumXStrikeForce;
            }
        }

        AdjustXVelocity();

        base.OnStrike(strikeObject, strikeInfo);
    }

    public void AdjustXVelocity()
    {
        // This only ever raises x. Example: with a minimum of 2, an x of -3 becomes 2, which
        // reverses leftward travel.
        if (_body.velocity.x < _minimunXStrikeForce)
        {
            _body.velocity = new Vector2(_minimunXStrikeForce, _body.velocity.y);
        }
    }

    public override void CleanUp(GameObject reference)
    {
        base.CleanUp(reference);
        BulletPinball reb = reference.GetComponent<BulletPinball>();
        // Gravity and minimum push come from the reference's config defaults, while the starting
        // speed comes from the reference's current speed value.
        _gravityPull = reb._gravityConfig.DefaultGravityValue;
        _initialSpeed = reb._speed.Value;
        _minimunXStrikeForce = reb._gravityConfig.DefaultMinimumXStrikeForce;
        _firstStrike = true;
    }
}
