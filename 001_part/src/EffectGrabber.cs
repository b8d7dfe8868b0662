using UnityEngine;

/// <summary>
/// Contenedor de effectos para las balas.
/// </summary>
public class EffectGrabber : MonoBehaviour
{
	[SerializeField] private MonoBehaviour _target;

	public virtual MonoBehaviour GetTarget()
	{
		// Falls back to this component when no target is assigned, so the result is never null.
		if (_target == null)
		{
			return this;
		}

		return _target;
	}
}
