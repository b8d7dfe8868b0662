/*
 * Runs a statue boss that toggles between two stances, rains mixed real and decoy shots from the
 * top and bottom of the screen, and plays a timed death. Stance changes go out as an event
 * carrying 0 or 1. The attack loop runs until OnDie stops every coroutine and starts the dying
 * sequence. That sequence disables colliders, unfreezes the motor, runs particles and a camera
 * shake while moving the mask, and then destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyMonkeyStatue : EnemyBase
{
    public GameObjectSpawner shotSpawner;

    public int shotAmount = 50;
    public int minPercentageOfRealShots = 20;
    public int maxPercentageOfRealShots = 40;

    public VoidGameEvent OnStartAttacking;
	public IntGameEvent OnChangeMonkeyStance;
    public float minShotVelocity = 0.1f, maxShotVelocity = 1f;
    public float attackDelay = 2f;
    public float deathGravity = 1f;
	private int _currentStancesID;

	public GameObject maskObject;

    public float disappearDelay;
	public Vector3 deathMaskVelocity;

	public float dyingTime;
	public float timeToStopParticles;
	public ParticleSystem deathParticles;

	/// <summary>
	/// The stance is toggled before base.Awake, so the first value sent out is 1.
	/// </summary>
	protected override void Awake () {
        ChangeMonkeysStance();
        base.Awake();
	}

	void Update () {
        
	}

    public void ChangeMonkeysStance()
	{
		// Alternates 0 and 1: 0 becomes 1, and 1 becomes 0.
		_currentStancesID = (_currentStancesID + 1) % 2;
		OnChangeMonkeyStance.Setup(_currentStancesID);
		OnChangeMonkeyStance.Trigger();
	}

    [InspectorButton]
    public void StartAttackRoutine()
    {
        StartCoroutine(AttackRoutine(attackDelay));
    }

    /// <summary>
    /// This loop never exits on its own; each pass raises the attack event, toggles the stance and
    /// waits delay seconds in scaled time.
    /// </summary>
    public IEnumerator AttackRoutine(float delay)
    {
        while(true)
        {
            OnStartAttacking.Trigger();
            ChangeMonkeysStance();
            yield return new WaitForSeconds(delay);
        }
    }

    [InspectorButton]
    public void OnDie()
    {
        // Stops the attack loop so that no stance or attack event fires during death.
        StopAllCoroutines();
        StartCoroutine(DyingRoutine(dyingTime));
    }

    IEnumerator DyingRoutine(float deathTime)
    {
        DisableColliders();
        float currentTimer = 0f;
        _motor.UnFreeze();
        yield return new WaitForSeconds(disappearDelay);
        deathParticles.gameObject.SetActive(true);
        // The shake lasts as long as the particles run before they are stopped.
        CameraShake.Shake(.05f, timeToStopParticles);
        while (currentTimer < deathTime)
        {
            // After the threshold, Stop is called again on each later step, and it is skipped if
            // the particle system has been destroyed.
            if (currentTimer >= timeToStopParticles && deathParticles != null)
            {
                deathParticles.Stop();
            }
            maskObject.transform.position += deathMaskVelocity * Time.deltaTime;
            currentTimer += Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }
        CameraShake.ForceStopShake();
        DestroyThis();
    }

    public void DisableColliders()
    {
        Collider2D[] colliders = gameObject.GetComponentsInChildren<Collider2D>();
        foreach (Collider2D c in colliders)
        {
            c.enabled = false;
        }
    }

    public void StartRainingShots()
    {
        // The integer Range excludes the max, so the defaults give 20 to 39 percent. For example,
        // 30 percent of 50 shots gives 15 real shots, and the remaining 35 are decoys.
        int shotsPercentage = UnityEngine.Random.Range(minPercentageOfRealShots, maxPercentageOfRealShots);
        int realShots = shotAmount * shotsPercentage / 100;
        for (int i = 0; i < shotAmount; i++)
        {
            GameObject shotObjInstance = shotSpawner.Spawn(gameObject).gameObject;
            // Odd indices start at the top of the view and fly down, while even indices start at
            // the bottom and fly up. With 50 shots that makes 25 each way.
            shotObjInstance.transform.position = Camera.main.ViewportToWorldPoint(new Vector3(UnityEngine.Random.Range(-0.2f, 1.2f), i % 2 == 1 ? 1 : 0));
            BulletMonkey bulletMonkey = shotObjInstance.GetComponent<BulletMonkey>();
            float shotVelocity = UnityEngine.Random.Range(minShotVelocity, maxShotVelocity);
            bulletMonkey.Shot( i % 2 == 1 ? Vector2.down : Vector2.up, shotVelocity);

            // The real shots are the lowest indices, so they are spread across both directions.
            if(i < realShots)
            {
                bulletMonkey.ChangeToReal();
            }

            bulletMonkey.ResetTimer();
            shotObjInstance.transform.position = shotObjInstance.transform.position.WithZ(0);
        }
    }
}
