using UnityEngine;

/// <summary>
/// Starts a shockwave at this object's viewport position, and can keep it centred on the object.
/// </summary>
public class ShockwavableObject : MonoBehaviour
{
	[SerializeField] public Shockwave Shockwave;
	[SerializeField] public bool FollowObject = true;

	[InspectorButton]
	public void Trigger()
	{
		if (FollowObject)
		{
			// Each Trigger call with following on registers the handler again, and nothing here
			// unregisters it.
			Shockwave.OnUpdateParameters.Register(UpdateShockwaveCenter);
		}

		Shockwave.AddShader();
		// After AddShader, whose static parameters put the centre back in the middle of the screen.
		SetPosition();
	}

	private void UpdateShockwaveCenter()
	{
		SetPosition();
	}

	private void SetPosition()
	{
		// Uses viewport coordinates from 0 to 1 taken from the main camera.
		Shockwave.SetPosition(Camera.main.WorldToViewportPoint(transform.position));
	}
}
