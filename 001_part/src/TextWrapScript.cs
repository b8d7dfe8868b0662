/*
 * Scrolls the object horizontally by speed units per second in FixedUpdate and snaps it back to
 * resetToPosition once it passes maxPositionX, looping forever.
 */
using UnityEngine;

public class TextWrapScript : MonoBehaviour
{
	public float maxPositionX;

	public Vector3 resetToPosition;

	public float speed;

	public bool goingLeft;

	private void FixedUpdate()
	{
		base.transform.localPosition += new Vector3(speed * Time.fixedDeltaTime, 0f);
		// goingLeft only picks the comparison; the sign of speed sets the direction. For a
		// leftward loop, use a negative speed with goingLeft true.
		if (goingLeft)
		{
			if (base.transform.localPosition.x < maxPositionX)
			{
				base.transform.localPosition = resetToPosition;
			}
		}
		else if (base.transform.localPosition.x > maxPositionX)
		{
			base.transform.localPosition = resetToPosition;
		}
	}
}
