using UnityEngine;

public class ChargeCancelEffect : MonoBehaviour {

    public GameObjectSpawner effectSpawner;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void SpawnEffect()
	{
		// Spawns nothing while this object is inactive.
		if(gameObject.activeSelf)
			effectSpawner.Spawn(gameObject);
	}
}
