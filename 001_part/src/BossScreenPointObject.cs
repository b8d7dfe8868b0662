/*
 * Screen point objects aim themselves, then spawn an animation whose trigger starts
 * subclass-specific logic. StartLogic first runs PreLogic, which rotates the object so its local
 * up axis faces the chosen aim point. DoAnimation then creates the animation at _targetPosition,
 * or at the object's own position when that has no value. It copies the rotation if configured and
 * registers DoLogic on the animation's trigger.
 */
using UnityEngine;
using IxvoTec;

public abstract class BossScreenPointObject : WorldObject {

	protected AnimationTrigger _animation;
	[SerializeField]
	protected AnimationTrigger _animationPrefab;
	[SerializeField]
	protected bool _referenceTrasnformByRoot = true;

	protected Vector3? _targetPosition;

	protected abstract void DoLogic(BossSummonOnScreen.SpawnScreenPointEntry spawnPoint);

	public void StartLogic(BossSummonOnScreen.SpawnScreenPointEntry spawnPoint) {
		PreLogic(spawnPoint);
		DoAnimation(spawnPoint);
	}

	protected virtual void PreLogic(BossSummonOnScreen.SpawnScreenPointEntry spawnPoint) {
		GameObject target = GetTarget();

		Vector3 aimShiftPos = Vector3.right * spawnPoint.Direction.x + Vector3.up * spawnPoint.Direction.y;

		Vector3 aimPositionBase;
		if (target == null) {
			aimPositionBase = transform.position;
		}
		else {
			// With only one axis aimed, the object's own position snaps to the hero on that axis,
			// and the Direction offset is still added afterwards.
			if (spawnPoint.AimHeroX && !spawnPoint.AimHeroY) {
				transform.position = transform.position.WithX(target.transform.position.x);
			}
			if (!spawnPoint.AimHeroX && spawnPoint.AimHeroY) {
				transform.position = transform.position.WithY(target.transform.position.y);
			}

			aimPositionBase = transform.position;
			if (spawnPoint.AimHeroX && spawnPoint.AimHeroY) {
				aimPositionBase = target.transform.position;
				aimShiftPos = Vector3.zero;
			}

		}

		Vector3 aimPoint = aimPositionBase + aimShiftPos;
		Vector3 localPointPoisiton = transform.InverseTransformPoint(aimPoint);
		// Atan2(x, y) measures the angle from local up; a local point of (1, 1) gives 45, and
		// rotating by -45 turns local up onto it.
		float angle = Mathf.Atan2(localPointPoisiton.x, localPointPoisiton.y) * Mathf.Rad2Deg;
		transform.Rotate(0, 0, -angle);
	}

	protected virtual void DoAnimation(BossSummonOnScreen.SpawnScreenPointEntry spawnPoint) {
		_animation = Create.Object(_animationPrefab, _targetPosition ?? transform.position);
		if (_referenceTrasnformByRoot) {
			_animation.transform.localRotation = transform.localRotation;
		}
		_animation.OnTrigger.Register(() => DoLogic(spawnPoint));
	}

	public GameObject GetTarget() {
		var player = FindObjectOfType<HeroController>();
		return player != null ? player.gameObject : null;
	}
}
