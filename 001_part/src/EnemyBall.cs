/*
 * A ball with downward gravity and per-strike settings. Each physics step scales velocity by
 * _speed.Value and caps it at _speed.Max; otherwise it subtracts _gravityPull from the y velocity.
 * On a strike it sets speed from _speedConfig when that table has entries, and picks gravity and a
 * minimum x push from _gravityConfig by strike count. It then raises x velocity to that minimum
 * before the base strike handling runs. Awake and CleanUp can make it pass through the four
 * level-limit colliders, and Awake also calls SetFromHero(true, gameObject) on its strike
 * behaviour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemyBall : BulletBall
{
    /// <summary>
    /// The NegativeInfinity sentinel means "unset", and Awake replaces it with the config defaults
    /// before base.Awake runs.
    /// </summary>
    private float _gravityPull = Mathf.NegativeInfinity;
    private float _minimunXStrikeForce = Mathf.NegativeInfinity;

    public bool useGravityConfigRelations = true;

    [SerializeField]
    protected int _chainReactionStrikeForce = 1;

    [SerializeField]
    EnemyBallGravityConfig _gravityConfig;

    [Serializable]
    public class EnemyBallGravityConfig
    {
        public List<EnemyBallGravityRelation> Relations = new List<EnemyBallGravityRelation>();
        public float DefaultGravityValue;
        public float DefaultMinimumXStrikeForce;

        public EnemyBallGravityRelation GetRightRelation(int strikeCounts)
        {
            // Example: relations at counts 1 and 4 with a strike count of 3 return the count-1
            // relation; a count of 0 returns null.
            var relation = Relations.Where(x => x.StrikeCount <= strikeCounts).OrderBy(y => y.StrikeCount).LastOrDefault();

            return relation;
        }
    }

    [Serializable]
    public class EnemyBallGravityRelation
    {
        public int StrikeCount = 1;
        public float GravityPull = 1f;
        public float MinimunXStrikeForce = 1f;
    }

    public int ChainReactionStrikeForce { get { return _chainReactionStrikeForce; } }

    [SerializeField]
    private bool _ignoreLevelLimits = true;

    protected override void Awake()
    {
        if (_gravityPull.Equals(Mathf.NegativeInfinity))
        {
            _gravityPull = _gravityConfig.DefaultGravityValue;
        }
        if (_minimunXStrikeForce.Equals(Mathf.NegativeInfinity))
        {
            _minimunXStrikeForce = _gravityConfig.DefaultMinimumXStrikeForce;
        }

        base.Awake();

        ConfigureIgnoreLevelLimits();
        StrikeBehaviour.SetFromHero(true, gameObject);
    }

    public override void CleanUp(GameObject reference)
    {
        base.CleanUp(reference);
          EnemyBall reb = reference.GetComponent<EnemyBall>();
        // Only the gravity pull returns to the reference's default. The minimum x push keeps its
        // last value.
        _gravityPull = reb._gravityConfig.DefaultGravityValue;

        ConfigureIgnoreLevelLimits();
    }

    private void ConfigureIgnoreLevelLimits()
    {
        if (_ignoreLevelLimits)
        {
            Collider2D col = GetComponent<Collider2D>();
            // This depends on AutoCorrectLevelLimits.Instance, because it reads all four limit
            // colliders from there.
            Physics2D.IgnoreCollision(col, AutoCorrectLevelLimits.Instance.TopCollier2D, true);
            Physics2D.IgnoreCollision(col, AutoCorrectLevelLimits.Instance.RightCollier2D, true);
            Physics2D.IgnoreCollision(col, AutoCorrectLevelLimits.Instance.LeftCollier2D, true);
            Physics2D.IgnoreCollision(col, AutoCorrectLevelLimits.Instance.BotCollier2D, true);
        }
    }

    protected override void NormalizeSpeed()
    {
        // This multiplies the current velocity rather than setting its length, so any Value other
        // than 1 compounds every step until the cap applies.
        _body.velocity *= _speed.Value;

        if (Body.velocity.magnitude > _speed.Max)
        {
            Body.velocity = Body.velocity.normalized * _speed.Max;
        }
        else
        {
            // Example: a pull of 5 at a 0.02 second step removes 0.1 from y each step.
            _body.velocity = new Vector2(_body.velocity.x, _body.velocity.y - (_gravityPull * Time.fixedDeltaTime));
        }
    }

    protected override void OnStrike(IStrikeObject strikeObject, StrikeInfo strikeInfo)
    {
        // An empty table would make GetRightSpeed return 1, so this check keeps the current speed
        // instead. Example: with relations {1: 5, 4: 8}, a third strike sets the speed's magnitude
        // to 5.
        if(_speedConfig.Relations.Any())
        {
            Body.velocity = Body.velocity.normalized * _speedConfig.GetRightSpeed(StrikeBehaviour.StrikeTimes);
        }


        if (useGravityConfigRelations)
        {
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
        // This only ever raises x, which can turn leftward travel into rightward travel at the
        // minimum.
        if (_body.velocity.x < _minimunXStrikeForce)
        {
            _body.velocity = new Vector2(_minimunXStrikeForce, _body.velocity.y);
        }
    }
}
