/*
 * Spawns bursts of projectiles at a set height of the camera view, driven by a serialized list of
 * definitions. StartRainingShots first checks the bullet manager's spawn flag. For each definition
 * it then picks a shot count and spawns that many objects from the definition's source. Each one
 * is placed at a random horizontal spot that can lie beyond either screen edge, then fired along
 * the definition's direction at a random speed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BulletRainBehaviour : MonoBehaviour {

    [SerializeField]
    private List<BulletRainDefinition> _definitions;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    [InspectorButton]
    public void StartRainingShots()
    {
        // No bullets spawn if the flag can't be found or is false; the short-circuit means Value
        // is read only on a flag that was found.
        if(!BulletManager.TryGetCanSpawnBulletRS(out BoolReactiveScriptable canSpawnBulletRS) || !canSpawnBulletRS.Value)
        {
            return;
        }
        foreach(BulletRainDefinition bulletRainDefinition in _definitions)
        {
            // Both bounds are ints, so the integer overload runs and the max is excluded. For
            // example, min 2 and max 5 gives 2, 3 or 4 shots, and min equal to max gives exactly
            // min.
            int shotsAmount = (int)(UnityEngine.Random.Range(bulletRainDefinition.shotMinAmount, bulletRainDefinition.shotMaxAmount));
            for (int i = 0; i < shotsAmount; i++)
            {
                GameObject shotObjInstance = bulletRainDefinition.spawnSource.Spawn(gameObject).gameObject;
                // An x range of -0.2 to 1.2 lets shots start up to a fifth of the view width
                // outside each edge.
                shotObjInstance.transform.position = Camera.main.ViewportToWorldPoint(new Vector3(UnityEngine.Random.Range(-0.2f, 1.2f), bulletRainDefinition.viewportYSpawnPosition));
                BulletBasic bulletBasic = shotObjInstance.GetComponent<BulletBasic>();
                bulletBasic.SetSpeedNormalization(false);
                float shotVelocity = UnityEngine.Random.Range(bulletRainDefinition.minShotVelocity, bulletRainDefinition.maxShotVelocity);
                bulletBasic.Shot(bulletRainDefinition.direction, shotVelocity);
                // The viewport point was taken at zero distance from the camera, so it carries the
                // camera's depth; Z is reset to 0 to put the shot back on the gameplay plane.
                shotObjInstance.transform.position = shotObjInstance.transform.position.WithZ(0);
            }
        }
    }
}

[Serializable]
public class BulletRainDefinition
{
    public SpawnSource spawnSource;
    public int shotMinAmount;
    public int shotMaxAmount;
    public float viewportYSpawnPosition;
    public Vector3 direction;

    public float minShotVelocity = 0.1f;
    public float maxShotVelocity = 1f;
}
