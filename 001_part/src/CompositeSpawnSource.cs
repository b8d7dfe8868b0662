/*
 * Builds a group spawn out of other spawn sources. The head source spawns first. Each entry of
 * CompositeSpawner is then spawned by a coroutine after its own SpawnDelay, using the same
 * SpawnInfo. The coroutines run on a holder object that is created for each spawn and tied to the
 * head's WorldObject. When OnDestroyFirstSendDestroyAll is set, destroying or force-destroying the
 * head is passed on to every extra that has spawned by then. Type and component queries search the
 * head first, then the entries in array order, and report the first match.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "SpawnObject/Source/CompositeEnemySpawner", fileName = "CompositeEnemySpawner")]
public class CompositeSpawnSource : SpawnSource
{
    public SpawnSource HeadSpanwer;
    public SpawnObjectInfo[] CompositeSpawner;

    public bool OnDestroyFirstSendDestroyAll = true;


    public override GameObject Spawn(SpawnInfo info)
    {
        // Without a head nothing is spawned and the caller gets null.
        if (HeadSpanwer == null)
        {
            Debug.LogError("Please, select the HeadSpawner to " + this.name);
            return null;
        }

        GameObject instanced = HeadSpanwer.Spawn(info);

        // The extras are set up only after the head exists, because their lifetime is hooked onto
        // the head's events.
        SetupCompositeSpawn(info, instanced, CompositeSpawner.ToList());

        return instanced;
    }

    public override bool ContaisType<T>()
    {
        if (HeadSpanwer.ContaisType<T>())
        {
            return true;
        }

        foreach (var spawnInfo in CompositeSpawner)
        {
            if (spawnInfo.SpawnSource.ContaisType<T>())
            {
                return true;
            }
        }

        return false;
    }

    public override bool TryGetComponent<T>(out T value)
    {
        if (HeadSpanwer.TryGetComponent(out value))
        {
            return true;
        }

        foreach (var spawnInfo in CompositeSpawner)
        {
            if (spawnInfo.SpawnSource.TryGetComponent(out value))
            {
                return true;
            }
        }

        return false;
    }


    protected virtual void SetupCompositeSpawn(SpawnInfo info, GameObject gameObject,
        List<SpawnObjectInfo> otherSpawnList)
    {
        WorldObject worldObject = gameObject.GetComponent<WorldObject>();

        // A head without a WorldObject gets no extras at all: the entries are skipped rather than
        // spawned unlinked.
        if (worldObject == null)
        {
            return;
        }

        // Coroutines need a MonoBehaviour to run on, so a new holder object is created to run the
        // delayed spawns.
        var coroutineHolder = new GameObject().AddComponent<CoroutineHolder>();
        coroutineHolder.UpdateTarget(worldObject);
        // The holder goes with the head, so no holder is left behind by each spawn.
        worldObject.OnDestroy.Register(o => coroutineHolder.Destroy(), () => coroutineHolder == null);
        worldObject.OnForceDestroy.Register(o => coroutineHolder.Destroy(), () => coroutineHolder == null);
        foreach (var spawnObjectInfo in otherSpawnList)
        {
            coroutineHolder.StartCoroutine(
                CreateSpawnFromSpawnObjectInfoWithHolder(
                    info,
                    spawnObjectInfo,
                    worldObject
                )
            );
        }
    }


    private IEnumerator CreateSpawnFromSpawnObjectInfoWithHolder(SpawnInfo info, SpawnObjectInfo spawnObjectInfo,
        WorldObject head)
    {
        yield return new WaitForSeconds(spawnObjectInfo.SpawnDelay);

        var objInstanced = spawnObjectInfo.SpawnSource.Spawn(info);

        if (objInstanced == null)
        {
            yield break;
        }


        // With the flag off, a spawned extra lives on independently of the head.
        if (OnDestroyFirstSendDestroyAll)
        {
            WorldObject worldObject = objInstanced.GetComponent<WorldObject>();
            if (worldObject != null)
            {
                head.OnDestroy.Register(delegate(WorldObject o)
                {
                    worldObject.DestroyThis(spawnObjectInfo.SpawnDelay);
                });
                head.OnForceDestroy.Register(delegate(WorldObject o) { worldObject.ForceDestroy(); });
            }
            else
            {
                // Extras without a WorldObject are destroyed directly, for both normal and forced
                // destruction of the head.
                head.OnDestroy.Register(delegate(WorldObject o)
                {
                    GameObject.Destroy(objInstanced);
                });
                head.OnForceDestroy.Register(delegate(WorldObject o) { GameObject.Destroy(objInstanced); });
            }
        }
    }
}
