/*
 * Once its spawn animation fires its trigger, this screen point turns itself by a set angle and
 * runs a timed sequence: it raises the charge-finished event at once, waits the laser duration,
 * then raises the duration-finished event.
 */
using System;
using System.Collections;
using UnityEngine;

public class BossLaserPointObject : BossScreenPointObject
{
    [SerializeField] private float _laserDuration;

    [SerializeField] private float _startAngle;

    public VoidGameEvent OnFinishCharge;

    public VoidGameEvent OnFinishLaserDuration;

    protected override void DoLogic(BossSummonOnScreen.SpawnScreenPointEntry spawnPoint)
    {
        if (this == null)
        {
            return;
        }

        // The coroutine starts only on an active object, since Unity cannot run coroutines on an
        // inactive one.
        if (gameObject != null && gameObject.activeSelf)
        {
            gameObject.transform.Rotate(0f, 0f, _startAngle);

            StartCoroutine(Routine());
        }
    }

    protected override void DoAnimation(BossSummonOnScreen.SpawnScreenPointEntry spawnPoint)
    {
        _animation = Create.Object(_animationPrefab, _targetPosition ?? transform.position, null);

        if (_referenceTrasnformByRoot)
        {
            _animation.transform.localRotation = transform.localRotation;
        }

        // The spawned animation gets the same extra rotation that DoLogic later applies to this
        // object.
        _animation.transform.Rotate(0f, 0f, _startAngle);

        _animation.OnTrigger.Register(() => DoLogic(spawnPoint));
    }

    private IEnumerator Routine()
    {
        OnFinishCharge.Trigger();

        yield return new WaitForSeconds(_laserDuration);

        OnFinishLaserDuration.Trigger();
    }
}
