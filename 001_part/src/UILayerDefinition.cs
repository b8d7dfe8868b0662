/*
 * Asset that references one prefab for a UI layer.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UILayerDefinition", menuName = "CustomScriptables/UI/LayerDefinition")]
public class UILayerDefinition : CustomScriptableObject
{
    public GameObject LayerPrefab;
}
