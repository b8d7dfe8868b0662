/*
 * Destroys a WorldObject after a delay, started at Start or on demand.
 */
using System.Collections;
using UnityEngine;

public class WaitAndDestroy : MonoBehaviour
{
	[SerializeField]
	private WorldObject _worldObject = null;

	[SerializeField]
	private float _timeToExplode = 3.0f;

	[SerializeField]
	private bool _initTimeOnStart = false;

	private void Start()
	{
		if (_initTimeOnStart)
			ResetAndStartTimeToDestroyLogic();
	}

	public void ResetAndStartTimeToDestroyLogic()
	{
		// Stopping by name first restarts the timer, so each call gives a full _timeToExplode
		// seconds of scaled time from now.
		StopCoroutine("TimeToExplodeRoutine");
		StartCoroutine("TimeToExplodeRoutine");
	}

	private IEnumerator TimeToExplodeRoutine()
	{
		yield return new WaitForSeconds(_timeToExplode);

		_worldObject.DestroyThis();
	}
}
