/*
 * Runs the boss's hiding phase during a transition. StartHidingRoutine places the boss and
 * illusion copies on separate screen edges. OnDuringHidingAction shows the head target and starts
 * a coroutine that counts head strikes, which the strike handlers report through the _headHit
 * flag. When the phase times out or reaches its strike limit, the coroutine forces damage based on
 * the strike count and then calls the caller's delegate. OnEndHiding hides the head, destroys the
 * illusions and restores the collider and the first-strike flag.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class BossLuchanukiTransitionController : MonoBehaviour
{
  /// <summary>
  /// Each value times -90 is the Z rotation for an object on that edge, so Down 0 gives 0 degrees,
  /// Up 2 gives -180 and Right 3 gives -270.
  /// </summary>
  public enum SpawnSide
  {
    Down,
    Up = 2,
    Right,
  }

  public delegate void FinishActionDelegate();

  [SerializeField]
  private float _hidingOffset;
  SpawnSide hidingSide;

  [SerializeField]
  private List<int> damageFromStrikesInTransition;
  private int _currentStrikes;
  private bool _doingDamageAnimation;
  [SerializeField]
  private BooleanGlobalEvent _headStrikeEvent;
  public VoidGameEvent OnTakeFinalHitOnTransition;

  [SerializeField]
  private SpawnSource _illusionSpawnSource;

  private StrikeBehaviour _strikeBehaviour;
  private AnimatorManager _animManager;
  private List<AnimatorManager> _illusionManagers;
  private Collider2D _collider;

  [SerializeField]
  private GameObject _luchanukiHead;
  public GameObject luchanukiChargeObj;
  public GameObject luchanukiFlyingKickObj;

  private float _timeToStopHiding;
  private bool _headHit;

  public int numberOfHeadStrikes = 5;

  void Awake() {
    _strikeBehaviour = GetComponent<StrikeBehaviour>();
    _animManager = GetComponent<AnimatorManager>();
    _collider = GetComponentInChildren<Collider2D>();
  }

  public void StartHidingRoutine(SpawnLocationDefinition realLocation, List<SpawnLocationDefinition> illusionLocations) {
    // Each placement removes its side from this list, so once the real boss has taken one, the
    // remaining count sets how many illusions spawn, and illusionLocations must hold at least that
    // many entries.
    List<SpawnSide> unusedSides = new List<SpawnSide>() { SpawnSide.Down, SpawnSide.Up, SpawnSide.Right };

    _illusionManagers = new List<AnimatorManager>();

    SetStartingHidingPosition(_animManager, realLocation, unusedSides);

    int illusionCount = unusedSides.Count;
    for (int i = 0; i < illusionCount; i++) {
      AnimatorManager illusionManager = _illusionSpawnSource.Spawn(gameObject).GetComponent<AnimatorManager>();
      _illusionManagers.Add(illusionManager);
      SetStartingHidingPosition(illusionManager, illusionLocations[i], unusedSides);
    }
  }

  private void SetStartingHidingPosition(AnimatorManager hidingObjManager, SpawnLocationDefinition definition, List<SpawnSide> unusedSides) {
    // A random definition picks only from sides still free; a fixed one uses its own side even if
    // that side is already taken.
    SpawnSide chosenSide = definition.random ? unusedSides[UnityEngine.Random.Range(0, unusedSides.Count)] : definition.spawnSide;

    float sideOffset = UnityEngine.Random.Range(0.2f, 0.8f);
    hidingObjManager._TriggerAnimatorParam("StartHiding");

    Vector3 finalPosition = Vector3.zero;
    // The point sits on the chosen edge between 0.2 and 0.8 of its length, is flattened to z 0,
    // and is then moved toward the screen centre by a positive _hidingOffset.
    switch (chosenSide) {
      case SpawnSide.Down:
        finalPosition = Camera.main.ViewportToWorldPoint(new Vector3(sideOffset, 0)).WithZ(0)
            + new Vector3(0, _hidingOffset, 0);
        break;
      case SpawnSide.Up:
        finalPosition = Camera.main.ViewportToWorldPoint(new Vector3(sideOffset, 1)).WithZ(0)
            + new Vector3(0, -_hidingOffset, 0);
        break;
      case SpawnSide.Right:
        finalPosition = Camera.main.ViewportToWorldPoint(new Vector3(1, sideOffset)).WithZ(0)
            + new Vector3(-_hidingOffset, 0, 0);
        break;
    }

    Debug.Log("Position for Side: " + chosenSide + " is: " + finalPosition);

    hidingObjManager.transform.position = finalPosition;
    hidingObjManager.gameObject.transform.SetRotationZ((float)chosenSide * -90);

    unusedSides.Remove(chosenSide);
  }

  public void EndHidingToCharge() {
    _collider.enabled = true;
  }

  private void KillIllusions() {
    // Entries that were already destroyed compare equal to null and are skipped. Objects with a
    // WorldObject are removed through its DestroyThis.
    for (int i = 0; i < _illusionManagers.Count; i++) {
      if (_illusionManagers[i] != null) {
        WorldObject worldObject = _illusionManagers[i].gameObject.GetComponent<WorldObject>();
        if (worldObject != null) {
          worldObject.DestroyThis();
        }
        else {
          Destroy(_illusionManagers[i].gameObject);
        }
      }
    }
  }

  public void OnStartHiding() {
    _luchanukiHead.SetActive(true);
    _luchanukiHead.GetComponent<Collider2D>().enabled = true;

    ResetState();
    _collider.enabled = false;
  }

  public void OnHeadStrike(IStrikeObject obj, StrikeInfo info) {
    OnHeadStrike();
  }

  private bool _isFirstTimeStriking = true;
  /// <summary>
  /// Only the first strike of a phase raises the global event and plays the hiding damage
  /// animation. Every strike sets _headHit, so several strikes in one frame count as one.
  /// </summary>
  public void OnHeadStrike() {
    if (_isFirstTimeStriking) {
      _isFirstTimeStriking = false;
      _headStrikeEvent.TryActiveState();
      _animManager.Play("LuchanukiHidingDamageAnim");
    }

    _headHit = true;
  }

  public void OnEndHiding() {
    _headStrikeEvent.TryDesactiveState();

    _animManager._TriggerAnimatorParam("ResetHead");
    _luchanukiHead.SetActive(false);
    KillIllusions();

    _isFirstTimeStriking = true;
    _collider.enabled = true;
  }

  public void OnDuringHidingAction(float hidingEndTime, int strikeTimes, FinishActionDelegate finishDelegate) {
    OnStartHiding();
    StartCoroutine(DuringHidingRoutine(hidingEndTime, strikeTimes, finishDelegate));
  }

  private IEnumerator DuringHidingRoutine(float hidingEndTime, int strikeTimes, FinishActionDelegate finishDelegate) {
    float currentTime = 0f;
    int currentStrikes = 0;

    SharedDamageableBehaviour damageBehaviour = GetComponentInChildren<SharedDamageableBehaviour>();

    // Each strike resets the timer, so the phase ends hidingEndTime seconds after the last strike,
    // or at once when strikeTimes is reached. Example: with strikeTimes 5, two strikes and then a
    // timeout apply damageFromStrikesInTransition[2] forced hits.
    while (currentTime < hidingEndTime) {
      if (_headHit) {
        _headHit = false;
        currentStrikes++;
        currentTime = 0;

        if (currentStrikes >= strikeTimes) {
          // The finish callback clears _doingDamageAnimation, and the wait below holds until this
          // animation ends.
          _animManager.RegisterOnFinishAnimation("LuchanukiDamageAnim", OnFinishDamageAnimation, default);
          _animManager.Play("LuchanukiDamageAnim");
          _luchanukiHead.SetActive(false);
          transform.Translate(Vector3.down * _hidingOffset);
          _doingDamageAnimation = true;

          OnTakeFinalHitOnTransition.Trigger();

          break;
        }
        _animManager._TriggerAnimatorParam("HeadTakeDamage");
      }

      currentTime += Time.deltaTime;
      yield return null;
    }

    float timesToTakeDamage = damageFromStrikesInTransition[currentStrikes];

    for (int i = 0; i < timesToTakeDamage; i++) {
      damageBehaviour.ForceDamageTaken();
    }

    // This flag is set only on the final strike, so after a timeout the delegate runs at once.
    while (_doingDamageAnimation) {
      yield return null;
    }

    finishDelegate();
  }

  public void OnFinishDamageAnimation() {
    _doingDamageAnimation = false;
  }

  public void ResetState() {
    luchanukiChargeObj.SetActive(false);
    luchanukiFlyingKickObj.SetActive(false);

    foreach (var rend in GetComponentsInChildren<SpriteRenderer>(true)) {
      rend.flipX = false;
    }
  }
}

[Serializable]
public class SpawnLocationDefinition
{
  public BossLuchanukiTransitionController.SpawnSide spawnSide;
  public bool random = true;
}
