/*
 * Receives pushes and applies them to a Motor2D as a temporary velocity. StopAndPush and Push both
 * run PushLogic. PushLogic stamps this object as the receiver, fills in the default deceleration,
 * raises OnTryTakePush and may send a recoil push back to the pusher. It then applies the push
 * through ProcessPush or a custom delegate, and raises OnTakePush only when the push was applied.
 */
using System;
using UnityEngine;

/// <summary>
/// Take the Behaviour push Event.
/// </summary>
[RequireComponent(typeof(Motor2D))]
public class TakePushBehaviour : MonoBehaviour
{
    [SerializeField] protected float _defaultDecelarationTime = Mathf.NegativeInfinity;
    [SerializeField] protected float _onDoPushDecelarationTime = Mathf.NegativeInfinity;
    [SerializeField] protected bool _onDoPushCallback;
    [SerializeField] protected float _onDoPushForceModifier;
    public PushInfoGameEvent OnTryTakePush;
    public PushInfoGameEvent OnTakePush;
    protected Motor2D _motor;
    protected Func<PushInfo, bool, Func<PushInfo, bool, bool>, bool> _customProcessPush;

    public bool OnDoPushCallback { get { return _onDoPushCallback; } }

    /// <summary>
    /// Init
    /// </summary>
    public void Start()
    {
        _motor = gameObject.GetComponent<Motor2D>();
    }

    public void StopAndPush(PushInfo pushInfo)
    {
        if (isActiveAndEnabled == false) { return; }

        PushLogic(pushInfo, stop:true);
    }

    /// <summary>
    /// Given a push it will be applied
    /// </summary>
    public void Push(PushInfo pushInfo)
    {
        if (isActiveAndEnabled == false) { return; }

        PushLogic(pushInfo);
    }

    private void PushLogic(PushInfo pushInfo, bool stop = false)
    {
        pushInfo.SetToInfo(gameObject);

        // Only the not-set value is replaced, so a deceleration chosen by the sender wins over
        // this object's default.
        if (pushInfo.DecelerationTime.Equals(Mathf.NegativeInfinity))
        {
            pushInfo.SetDecelerationTimeInfo(_defaultDecelarationTime);
        }

        OnTryTakePush.Setup(pushInfo);
        OnTryTakePush.Trigger();

        // A pusher whose TakePushBehaviour has OnDoPushCallback on gets pushed back. The recoil
        // keeps the same From, so when it reaches the pusher this From-equals-gameObject test
        // stops it bouncing again.
        if ((pushInfo.From != null) && (!pushInfo.From.Equals(gameObject)))
        {
            TakePushBehaviour pushBehaviourTarget = pushInfo.From.GetComponent<TakePushBehaviour>();
            if ((pushBehaviourTarget != null) && (pushBehaviourTarget.OnDoPushCallback)) 
            {
                pushBehaviourTarget.ProcessOnDoPushCallbackLogic(pushInfo, pushBehaviourTarget);
            }
        }

        bool pushLogicApplied = false;
        if (_customProcessPush != null)
        {
            // The delegate gets the push, the stop flag and ProcessPush as the default it may
            // call. Returning false suppresses OnTakePush.
            pushLogicApplied = _customProcessPush(pushInfo, stop, ProcessPush);
        }
        else
        {
            pushLogicApplied = ProcessPush(pushInfo, stop);
        }
        if (pushLogicApplied == false) { return; }
        OnTakePush.Setup(pushInfo);
        OnTakePush.Trigger();
    }

    private void ProcessOnDoPushCallbackLogic(PushInfo originalPushInfo, TakePushBehaviour fromObjTakePushBehaviour)
    {
        // Runs on the pusher's component with its own modifier: force 10 and modifier 0.5 along
        // (1, 0) give a recoil of 5 along (-1, 0). A not-set deceleration is later replaced by the
        // pusher's default.
        PushInfo pushInfo = PushInfo.CreatePushInfo(originalPushInfo.From, originalPushInfo.PushForce * _onDoPushForceModifier, originalPushInfo.Direction * -1f);
        pushInfo.SetDecelerationTimeInfo(_onDoPushDecelarationTime);

        fromObjTakePushBehaviour.StopAndPush(pushInfo);
    }

    private bool ProcessPush(PushInfo pushInfo, bool stop = false)
    {
        if (stop) { _motor.Stop(); }
        _motor.UnFreeze();
        _motor.SetTempVelocity(pushInfo.Direction * pushInfo.PushForce, pushInfo.DecelerationTime);

        return true;
    }

    public void SetCustomProcessPush(Func<PushInfo, bool, Func<PushInfo, bool, bool>, bool> customProcessPush)
    {
        _customProcessPush = customProcessPush;
    }
}
