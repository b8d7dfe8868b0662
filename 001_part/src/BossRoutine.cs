/*
 * Routine assets hold a list of boss action entries plus settings for async running and loop
 * count. Contains, CanBeExecuted and GetActions are virtual so subclasses can swap the list or
 * gate execution.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName ="NewBossRoutine", menuName ="BossAction/BossRoutine")]
public class BossRoutine : ScriptableObject {

	[SerializeField]
	protected List<BossActionEntry> Actions = new List<BossActionEntry>();

	public BossRoutineSynchronism Synchronism;

	public virtual bool Contains(BossAction action) {
		return Actions.FirstOrDefault(x => x.Action == action) != null;
	}

	public virtual bool CanBeExecuted() {
		return true;
	}

	public virtual List<BossActionEntry> GetActions() {
		return Actions;
	}
}

[Serializable]
public class BossRoutineSynchronism {
	public bool Async;
	public int LoopCount;
}
