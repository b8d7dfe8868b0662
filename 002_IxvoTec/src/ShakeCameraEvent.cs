/*
 * Global event asset carrying shake settings; TestShake raises it with the asset itself as caller.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewCameraEvent", menuName = "GameEvent/Camera/CreateGameEvent")]
public class ShakeCameraEvent : GlobalEvent
{
    public float ShakeAmplitude;
    public float Duration;
    public float DecreaseFactor = 1f;

    [InspectorButton]
    public void TestShake()
    {
        Trigger(this);
    }
}
