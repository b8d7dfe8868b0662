/*
 * Boss states choose their next routine by priority. PickNextAndUpdateRoutines picks among the
 * executable routines tied at the highest priority and records the pick. It resets that routine's
 * priority and raises the priority of every other executable routine, so skipped routines climb
 * until they are chosen. _executedList keeps ties rotating: routines already picked are avoided
 * until every tied routine has run. HP-range checks decide which state or transition applies.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BossState {
		
	protected List<RoutineEntry> _executedList = new List<RoutineEntry>();

	[SerializeField]
	public string Name;

	public List<RoutineEntry> Routines = new List<RoutineEntry>();

	public RangeValue ConditionRange;

	public RoutineEntry CurrentRoutine { get; private set; }


	public RoutineEntry PickNextRoutine() {
		float highestPriority = float.MinValue;
		List<RoutineEntry> routinesWithHighestPriority = new List<RoutineEntry>();
		for (int i = 0; i < Routines.Count; i++) {
			RoutineEntry entry = Routines[i];

			if (!entry.CanBeExecuted()) continue;

			if (entry.Priority.Value > highestPriority) {
				highestPriority = entry.Priority.Value;
				routinesWithHighestPriority.Clear();
			}

			// Ties use exact float equality; with priorities 50, 50 and 20, both 50s are kept.
			if (entry.Priority.Value == highestPriority)
				routinesWithHighestPriority.Add(entry);
		}

		// A single winner clears the history, since there is nothing to rotate through.
		if (routinesWithHighestPriority.Count == 1) {
			_executedList.Clear();
			return routinesWithHighestPriority[0];
		}

		List<RoutineEntry> focusedList = routinesWithHighestPriority.Where(x => !_executedList.Contains(x)).ToList();

		if (!focusedList.Any()) {
			_executedList.Clear();
			return routinesWithHighestPriority.RandomItem();
		}

		return focusedList.RandomItem();
	}

	public bool Avaliable(int currentHp, int maxHp) {
		// The percentage is an integer truncated toward zero, so 37 of 120 HP gives 3700 / 120 =
		// 30. maxHp must be nonzero.
		int hpPorcentage = currentHp * 100 / maxHp;
		return ConditionRange.InsideMaxInclude(hpPorcentage);
	}

	public RoutineEntry PickNextAndUpdateRoutines() {
		RoutineEntry lastEntryExecuted = PickNextRoutine();

		// Recorded so that a later tie among the same routines avoids this one until all of them
		// have run.
		_executedList.Add(lastEntryExecuted);

		UpdateRoutines(lastEntryExecuted);

		CurrentRoutine = lastEntryExecuted;

		return lastEntryExecuted;
	}

	private void UpdateRoutines(RoutineEntry lastEntryExecuted) {

		lastEntryExecuted.UpdateAfterExecute();
		for (int i = 0; i < Routines.Count; i++) {
			RoutineEntry entry = Routines[i];
			if (!entry.CanBeExecuted()) continue;
			if (entry == lastEntryExecuted) continue;

			entry.UpdateAfterOtherExecute();
		}
	}

	public void OnFinishRoutine() {
		CurrentRoutine = null;
	}
}

[Serializable]
public class BossStateTransition {
	[SerializeField]
	public string Name;

	public RangeValue ConditionRange;

	public BossRoutine Routine;

	public bool DoAfterDamageRoutine;

	public bool Avaliable(int currentHp, int maxHp) {
		int hpPorcentage = currentHp * 100 / maxHp;
		return ConditionRange.InsideMaxInclude(hpPorcentage);
	}
}


[Serializable]
public class RoutineEntry {

	public BossRoutine Routine;

	public Priority Priority;

	public void UpdateAfterExecute() {
		Priority.Reset();
	}

	public void UpdateAfterOtherExecute() {
		Priority.Increase();
	}

	public bool CanBeExecuted() {
		return Routine.CanBeExecuted();
	}
}

[Serializable]
public class Priority {

	[SerializeField]
	private bool _dontReset;

	[SerializeField, Range(0, 100)]
	private float _value = 50;

	[SerializeField, Range(0, 100)]
	private float _increase = 50;

	[SerializeField, Range(-100, 0)]
	private float _decrease = -50;

	public float Value {
		get { return _value; }
	}

	public void Increase() {
		_value += _increase;
		Clamp();
	}

	public void Decrease() {
		_value += _decrease;
		Clamp();
	}

	/// <summary>
	/// Only a floor of 0 is enforced; the Range attributes limit inspector editing, so Increase can
	/// raise the value past 100.
	/// </summary>
	private void Clamp() {
		_value = Mathf.Max(_value, 0);
	}

	public void Reset() {
		// With _dontReset set, the value drops by _decrease instead. For example, 80 with -50
		// becomes 30, and 30 becomes 0 after clamping.
		if (!_dontReset) {
			_value = 0;
		} else {
			Decrease();
		}
	}
}
