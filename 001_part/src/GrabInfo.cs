using UnityEngine;

/// <summary>
/// One grab: the grabber, the grabbed body and the pivot it holds, plus how the grab slows and
/// pulls the grabbed body and the attack type of the last hit that tried to break it.
/// </summary>
public class GrabInfo
{
    public GrabberBehaviour Grabber { get; }
    public GraspableBehaviour Graspable { get; }
    public GraspableBehaviour.GrabPivor PivorInfo { get; private set; }

    /// <summary>
    /// Multiplies the grabbed body's speed; 1 leaves it as it is.
    /// </summary>
    public float DecreaseSpeedPercent { get; private set; } = 1f;
    public float ConstantForce { get; private set; }
    public Vector2 ConstantForceDirection { get; private set; }
    public AttackType AttackType { get; private set; }

    public GrabInfo(GrabberBehaviour grabber, GraspableBehaviour graspable)
    {
        Grabber = grabber;
        Graspable = graspable;
    }

    public void SetPivorInfo(GraspableBehaviour.GrabPivor pivorInfo)
    {
        PivorInfo = pivorInfo;
    }

    public void SetGraspableDecreaseSpeedPercentInfo(float decreaseSpeedPercent)
    {
        DecreaseSpeedPercent = decreaseSpeedPercent;
    }

    public void SetGraspableConstantForceInfo(float constantForce, Vector2 constantForceDirection)
    {
        ConstantForce = constantForce;
        ConstantForceDirection = constantForceDirection;
    }

    public void SetAttackTypeInfo(AttackType attackType)
    {
        AttackType = attackType;
    }
}
