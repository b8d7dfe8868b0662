/*
 * Asset that lists spawn sources, each paired with an instance count as Amount.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PreloadPoolSource", menuName = "CustomScriptables/PoolSystem/PreloadSource")]
public class PreloadPoolSource : CustomScriptableObject
{
    public List<PreloadPoolObjectInfo> PreloadObjectInfos;
}

[System.Serializable]
public class PreloadPoolObjectInfo
{
    public SpawnSource PoolObjectSpawnSource;
    public int Amount;
}
