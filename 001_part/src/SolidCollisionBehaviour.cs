/*
 * Switches this object and all its children between two configurable named layers, using the first
 * layer when enable is true.
 */
using UnityEngine;

public class SolidCollisionBehaviour : MonoBehaviour
{
	[SerializeField]
	private string _layerWithSolidCollision = "EnemySolid";

	[SerializeField]
	private string _layerWithoutSolidCollision = "Enemy";

	public void ChangeSolidCollisionState(bool enable)
	{
		int layer = LayerMask.NameToLayer(enable ? _layerWithSolidCollision : _layerWithoutSolidCollision);
		base.gameObject.ChangeCurrentAndChildrenLayers(layer);
	}
}
