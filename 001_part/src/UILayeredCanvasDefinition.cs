/*
 * Editor-creatable asset holding a reference to a UILayeredCanvas prefab.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UILayeredCanvasDefinition", menuName = "CustomScriptables/UI/LayeredCanvasDefinition")]
public class UILayeredCanvasDefinition : CustomScriptableObject
{
	public UILayeredCanvas LayeredCanvasPrefab;
}
