/*
 * Spike points, once their animation triggers, rise InYVariation along their own rotated up axis
 * and hold for InToOutDelay. They then sink OutYVariation and destroy themselves, so with defaults
 * of 2 and 4 they end 2 units below where they started.
 */
using System.Collections;
using UnityEngine;

public class BossSpikePointObject : BossScreenPointObject {


	public float InYVariation = 2;
	public float OutYVariation = 4;
	public float InDuration = 0.5f;
	public float OutDuration = 0.5f;
	public float InToOutDelay = 1;

	protected override void DoLogic(BossSummonOnScreen.SpawnScreenPointEntry spawnPoint) {
		StartCoroutine(Routine());
	}


	private IEnumerator Routine() {

		iTween.MoveBy(gameObject, iTween.Hash("y", InYVariation, "space", Space.Self, "time", InDuration));
		yield return new WaitForSeconds(InDuration);

		yield return new WaitForSeconds(InToOutDelay);

		iTween.MoveBy(gameObject, iTween.Hash("y", -OutYVariation, "space", Space.Self, "time", OutDuration));
		yield return new WaitForSeconds(OutDuration);

		DestroyThis();
	}
}
