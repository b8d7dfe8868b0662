/*
 * Moves a CharacterController each frame from joystick axes, relative to the main camera, and
 * turns the character to face its direction of travel.
 */
using UnityEngine;
using CnControls;

[RequireComponent(typeof(CharacterController))]
public class ThidPersonExampleController : MonoBehaviour
{
    private Transform _mainCameraTransform;
    private Transform _transform;
    private CharacterController _characterController;

    public float MovementSpeed = 10;

    void OnEnable ()
    {
        _mainCameraTransform = Camera.main.GetComponent<Transform>();
        _characterController = GetComponent<CharacterController>();
        _transform = GetComponent<Transform>();
    }

    public void Update()
    {
        Vector3 input = new Vector3(
            CnInputManager.GetAxis("Horizontal"),
            CnInputManager.GetAxis("Vertical")
        );

        Vector3 motion = Vector3.zero;
        // Below an axis length of about 0.03 the facing is kept. Otherwise the motion is flattened
        // and normalized, so partial stick deflection still gives full speed.
        if (input.sqrMagnitude > .001f) {
            motion = _mainCameraTransform.TransformDirection(input);
            motion.y = 0;
            motion.Normalize();
            _transform.forward = motion;
        }
        // Gravity is added as a fixed velocity each frame, not accumulated: with speed 10 and
        // gravity -9.81, each second moves at most 10 sideways and 9.81 down.
        motion = motion * MovementSpeed + Physics.gravity;
        // we have to multiplay it by delta time because move accepts variation
        _characterController.Move (motion * Time.deltaTime);
    }
}
