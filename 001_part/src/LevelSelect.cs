/*
 * Starts the level whose information asset is assigned, through LevelMediator.
 */
using UnityEngine;


public class LevelSelect : MonoBehaviour
{
	[SerializeField]
	private GameLevelInformation _stage;


	public void StartLevel()
	{
		// A missing stage only logs an error here.
		if(_stage == null)
			Debug.LogError("Need Define Level Path to start Level.");
		
		LevelMediator.CreateLevel(_stage);
	}
	
}
