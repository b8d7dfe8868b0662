/*
 * Conditional routines pick between two action lists using a boolean global event, optionally
 * inverted. A true read yields Actions and a false one yields OnFalseActions. The same read can
 * also gate CanBeExecuted, and Contains searches both lists whatever the current condition.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName ="NewConditionalBossRoutine", menuName ="BossAction/ConditionalRoutine")]
public class ConditionalBossRoutine : BossRoutine {

	[SerializeField]
	private BooleanGlobalEvent _condition;
	[SerializeField]
	private bool _useBoolGlobalEventToCheckCanBeExecute;

	public bool InverseBoolRead;

	public List<BossActionEntry> OnFalseActions = new List<BossActionEntry>();

	public override bool Contains(BossAction action) {
		return Actions.FirstOrDefault(x => x.Action == action) != null
			|| OnFalseActions.FirstOrDefault(x => x.Action == action) != null;
	}


	public override List<BossActionEntry> GetActions() {
		if (!InverseBoolRead) {
			if (!_condition.IsActivate()) return OnFalseActions;
		}
		else {
			if (_condition.IsActivate()) return OnFalseActions;
		}
		return Actions;
	}

	public override bool CanBeExecuted() {
		// Without the gate flag, execution falls back to the base rule.
		if (!_useBoolGlobalEventToCheckCanBeExecute)
			return base.CanBeExecuted();

		if (!InverseBoolRead) {
			return _condition.IsActivate();
		}
		else {
			return !_condition.IsActivate();
		}
	}
}
