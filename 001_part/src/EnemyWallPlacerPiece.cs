/*
 * Represents one wall segment owned by an EnemyWallPlacer. The placer sets its contact damage
 * through a bool event, starts its leave and death timers, and can switch on fixed rotation, after
 * which Update adjusts the piece's rotation from its parent's every frame.
 */
using System.Collections;
using UnityEngine;

public class EnemyWallPlacerPiece : EnemyBase
{
	private EnemyWallPlacer parentPlacer;

	private Collider2D collider;

	private GameObject _childrenObject;

	public BoolGameEvent SetContactDamageEvent;

	private bool _fixRotation;

	private float _initialRotationValue;

	protected override void Start()
	{
		base.Start();
		collider = GetComponentInChildren<Collider2D>();
		_childrenObject = base.transform.GetChild(0).gameObject;
	}

	private void Update()
	{
		// This runs only while the piece is parented, so pieces detached when the placer dies stop
		// adjusting.
		if (_fixRotation && base.transform.parent != null)
		{
			float z = base.transform.parent.rotation.z;
			base.transform.SetRotationZ(0f - z);
			_childrenObject.transform.SetRotationZ(_initialRotationValue + base.transform.parent.rotation.eulerAngles.z);
		}
	}

	public void SetParentScript(EnemyWallPlacer parentScript)
	{
		parentPlacer = parentScript;
	}

	public void Blink()
	{
	}

	public void StartDeathTimer(float timer)
	{
		DestroyThis(timer);
	}

	public IEnumerator LeaveCorroutine(float leaveDistance, float startLeavingTime, float leaveTime)
	{
		// The collider is disabled at once, so the piece stops colliding while it waits to start
		// moving.
		collider.enabled = false;
		float timeToStartLeaving = Time.time + startLeavingTime;
		while (Time.time < timeToStartLeaving)
		{
			yield return null;
		}
		Vector3 startingPosition = base.transform.position;
		// The piece moves along its negated local position scaled by leaveDistance: a local
		// position of (0, 2) with a distance of 1 moves it 2 units down.
		Vector3 endPosition = -base.transform.localPosition * leaveDistance + startingPosition;
		float startTime = Time.time;
		while (Time.time < startTime + leaveTime)
		{
			base.transform.position = Vector3.Lerp(startingPosition, endPosition, (Time.time - startTime) / leaveTime);
			yield return null;
		}
		base.transform.position = endPosition;
		ForceDestroy();
	}

	public void SetDamagingState(bool damaging)
	{
		SetContactDamageEvent.Setup(damaging);
		SetContactDamageEvent.Trigger();
	}

	public void ActivateFixedRotation(bool value)
	{
		// Records the child's current world Z as the baseline that Update adds the parent's angle
		// to.
		_initialRotationValue = _childrenObject.transform.rotation.eulerAngles.z;
		_fixRotation = value;
	}
}
