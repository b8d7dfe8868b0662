/*
 * Holds a Camera, taken from this GameObject in Awake when unassigned.
 */
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public Camera Camera;
    private void Awake()
    {
        if (Camera == null)
        {
            Camera = GetComponent<Camera>();
        }
    }
}
