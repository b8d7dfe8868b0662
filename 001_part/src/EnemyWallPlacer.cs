/*
 * Builds a wall of segments outward from an enemy, placing one pair at a time in two opposite
 * directions along wallAngle. Update runs a small state machine: it waits while segment coroutines
 * slide pieces into place, then after delayToSpawnNextWall tries the next pair, and it stops once
 * neither direction can spawn a piece. A timer started in Start, or the end of the wave path,
 * sends every piece away. The placer's death detaches all pieces and destroys them in sequence.
 * Optional timed contact-damage toggling and rotation reach every piece through the shared piece
 * list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyWallPlacer : EnemyBase {
	private enum WallPlacerState {
		Moving,
		SpawningWall,
		OnSpawnDelay,
		Waiting,
		Leaving
	}

	[SerializeField]
	private SpawnSource _wallSegmentObject;

	public float wallTime;

	public bool damageOnContact;

	public float secondsToPositionWall;

	public float delayToSpawnNextWall;

	public bool spawnFromCenter;

	private float _delayTimer;

	public float wallAngle;

	public float destroyWallInterval;

	public float leaveWallInterval;

	public float secondsForWallLeave;

	public float secondsForDamageBehaviourChange;

	public bool useFixedSegmentSpawnCount;

	public int fixedSpawnSegmentAmount;

	private List<EnemyWallPlacerPiece> _wallPieces = new List<EnemyWallPlacerPiece>();

	private float _wallSpawnDistance;

	private Vector3 _upWallPivot;

	private Vector3 _downWallPivot;

	[SerializeField]
	private RotateBehaviour _rotate;

	public bool _rotateOnFinishingSpawn;

	[SerializeField]
	private float _rotateStartTime;

	private int _coroutinesRunning;

	private bool _stopDamageChange;

	private WallPlacerState _currentState;

	[SerializeField]
	private VoidGameEvent _onStartPlaceWall;

	[SerializeField]
	private FloatGameEvent _onTryPlaceWall;

	[SerializeField]
	private VoidGameEvent _onLeaveEvent;

	[SerializeField]
	private GameObject _wallPiecesHolder;

	protected override void Awake() {
		OnDestroy.Register(DeathEvent);
		base.Awake();
		if (_waveObjectBehaviour != null) {
			_waveObjectBehaviour.OnEntryPathFinish.Register(OnReachDestination);
			_waveObjectBehaviour.OnEndPathStart.Register(LeaveEvent);
		}
		if (_wallSegmentObject.TryGetComponent<Transform>(out var segmentTransform)) {
			// Consecutive pivots are spaced by the height of the segment's collider.
			_wallSpawnDistance = segmentTransform.GetComponent<BoxCollider2D>().size.y;
		}
		_upWallPivot = Vector3.zero;
		_downWallPivot = Vector3.zero;
		_damageableBehaviour.SetCustomTakeDamage(CustomTakeDamage);
	}

	private bool CustomTakeDamage(DamageInfo damageInfo, System.Func<DamageInfo, bool> defaultTakeDamage) {
		// Each hit is multiplied by five with a minimum of 1, so 3 becomes 15 and 0 becomes 1, and
		// every hit is followed by 0.3 s of immortality.
		bool result = defaultTakeDamage(DamageInfo.CreateDamageInfo(Mathf.Max(1, damageInfo.Damage * 5), damageInfo.Attacker, base.gameObject, damageInfo.AttackType));
		_damageableBehaviour.EnableTemporarilyImmortality(0.3f);
		if (result) {
			BlinkAllChildren();
		}
		return result;
	}

	protected override void Start() {
		base.Start();
		StartCoroutine(WaitForLeaveTime());
		if (_rotateStartTime > 0f && !_rotateOnFinishingSpawn) {
			StartCoroutine(WaitAndStartRotation(_rotateStartTime));
		}
	}

	private void Update() {
		// All slide coroutines have finished, so the spawn delay starts counting from zero.
		if (_currentState == WallPlacerState.SpawningWall && _coroutinesRunning == 0) {
			_currentState = WallPlacerState.OnSpawnDelay;
			_delayTimer = 0f;
		}
		// The next pair is attempted once the delay has elapsed. The timer keeps growing in other
		// states but is reset before it is read again.
		if (_currentState == WallPlacerState.OnSpawnDelay && !(_delayTimer < delayToSpawnNextWall)) {
			TryPlaceWallSegment();
		}
		_delayTimer += Time.deltaTime;
	}

	private void OnReachDestination() {
		_onStartPlaceWall.Trigger();
		TryPlaceWallSegment();
	}

	[InspectorButton]
	private void TryPlaceWallSegment() {
		_onTryPlaceWall.Setup(wallAngle);
		_onTryPlaceWall.Trigger();
		_currentState = WallPlacerState.SpawningWall;
		bool spawnedPiece = false;
		// Both directions share the flag, so the wall stops growing only when neither side can add
		// a piece.
		TrySpawnWallPieceByDirection(1, ref _upWallPivot, ref spawnedPiece);
		TrySpawnWallPieceByDirection(-1, ref _downWallPivot, ref spawnedPiece);
		if (!spawnedPiece) {
			_currentState = WallPlacerState.Waiting;
			if (secondsForDamageBehaviourChange > 0f) {
				StartCoroutine(DamageChangeCorroutine(secondsForDamageBehaviourChange));
			}
			if (_rotateOnFinishingSpawn) {
				StartCoroutine(WaitAndStartRotation(0f));
			}
		}
	}

	private void TrySpawnWallPieceByDirection(int direction, ref Vector3 pivot, ref bool spawnedPiece) {
		Vector3 tempPivot = pivot;
		// The pivot steps one spacing along (sin, cos) of wallAngle. At 0 degrees the up pivot
		// moves by (0, d) and the down pivot by (0, −d); at 90 degrees they move by (d, 0) and
		// (−d, 0). The pivot advances even when no piece spawns.
		pivot += new Vector3(direction * Mathf.Sin(Mathf.Deg2Rad * wallAngle) * _wallSpawnDistance, direction * Mathf.Cos(Mathf.Deg2Rad * wallAngle) * _wallSpawnDistance);
		Vector3 vector = Camera.main.WorldToViewportPoint(pivot);
		// Without a fixed count, a piece spawns while its pivot lies strictly inside the main
		// camera's viewport. With a fixed count, pieces spawn while fewer than twice that number
		// exist, because both directions draw on it. The coroutine adds its piece before its first
		// yield, so the down-side check already counts the up-side piece.
		if ((!useFixedSegmentSpawnCount && vector.x > 0f && vector.x < 1f && vector.y > 0f && vector.y < 1f) || (useFixedSegmentSpawnCount && _wallPieces.Count < fixedSpawnSegmentAmount * 2)) {
			// Pieces slide out either from the placer's centre or from the previous pivot, so each
			// new segment emerges from the last one.
			StartCoroutine(SpawnWallSegment(pivot, spawnFromCenter ? base.transform.position : (base.transform.position + tempPivot)));
			_coroutinesRunning++;
			spawnedPiece = true;
		}
	}

	private IEnumerator SpawnWallSegment(Vector3 positionDelta, Vector3 spawnPivot) {
		float timeToReach = Time.time + secondsToPositionWall;
		GameObject segment = _wallSegmentObject.Spawn();
		segment.transform.SetParent(_wallPiecesHolder.transform);
		segment.transform.GetChild(0).SetRotationZ(0f - wallAngle);
		EnemyWallPlacerPiece component = segment.GetComponent<EnemyWallPlacerPiece>();
		component.SetDamagingState(damageOnContact);
		component.SetParentScript(this);
		_wallPieces.Add(component);
		while (Time.time < timeToReach) {
			Vector3 position = base.transform.position + positionDelta;
			// The target is recomputed from the placer's current position every frame, so sliding
			// pieces follow a moving placer. The lerp factor is the elapsed time divided by
			// secondsToPositionWall.
			segment.transform.position = Vector3.Lerp(spawnPivot, position, (Time.time + secondsToPositionWall - timeToReach) / secondsToPositionWall);
			yield return null;
		}
		segment.transform.position = base.transform.position + positionDelta;
		_coroutinesRunning--;
	}

	private void BlinkAllChildren() {
		foreach (EnemyWallPlacerPiece wallPiece in _wallPieces) {
			wallPiece.Blink();
		}
	}

	private void DeathEvent(WorldObject obj) {
		// Iterating backwards allows removal inside the loop. Detached pieces outlive the placer
		// and die in index order: an interval of 0.1 with three pieces gives deaths at 0.1, 0.2
		// and 0.3 s.
		for (int num = _wallPieces.Count - 1; num >= 0; num--) {
			_wallPieces[num].transform.SetParent(null);
			_wallPieces[num].StartDeathTimer(destroyWallInterval * (float)(num + 1));
			_wallPieces.Remove(_wallPieces[num]);
		}
	}

	[InspectorButton]
	private void LeaveEvent() {
		// The state guard makes the leave run once, whether the wall timer or the end of the path
		// triggers it first.
		if (_currentState != WallPlacerState.Leaving) {
			_currentState = WallPlacerState.Leaving;
			for (int num = _wallPieces.Count - 1; num >= 0; num--) {
				// The delay is interval × (count − index + 1). With four pieces and an interval of
				// 0.5, the last piece placed starts after 1 s and the first after 2.5 s. Pieces
				// stay in the list.
				_wallPieces[num].StartCoroutine(_wallPieces[num].LeaveCorroutine(_wallSpawnDistance, leaveWallInterval * (float)(_wallPieces.Count - num + 1), secondsForWallLeave));
			}
			_onLeaveEvent.Trigger();
		}
	}

	private IEnumerator WaitForLeaveTime() {
		yield return new WaitForSeconds(wallTime);
		LeaveEvent();
	}

	private void SetContactDamage(bool value) {
		foreach (EnemyWallPlacerPiece wallPiece in _wallPieces) {
			wallPiece.SetDamagingState(value);
		}
		// The flag is updated as well, so pieces spawned later inherit the new state.
		damageOnContact = value;
	}

	public void DisableChangingDamageTemporarily(float time) {
		_stopDamageChange = true;
		StartCoroutine(EnableChangingDamageAfterTime(time));
	}

	private IEnumerator EnableChangingDamageAfterTime(float time) {
		yield return new WaitForSeconds(time);
		_stopDamageChange = false;
	}

	[InspectorButton]
	private void ToggleContactDamage() {
		SetContactDamage(!damageOnContact);
	}

	private IEnumerator DamageChangeCorroutine(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		if (!_stopDamageChange) {
			ToggleContactDamage();
		}
		// The coroutine reschedules itself, so toggling repeats every waitTime for as long as the
		// placer lives; while changes are disabled, toggles are skipped rather than delayed.
		StartCoroutine(DamageChangeCorroutine(waitTime));
	}

	private IEnumerator WaitAndStartRotation(float time) {
		yield return new WaitForSeconds(time);
		_rotate.StartRotate();
		foreach (EnemyWallPlacerPiece wallPiece in _wallPieces) {
			wallPiece.ActivateFixedRotation(value: true);
		}
	}
}
