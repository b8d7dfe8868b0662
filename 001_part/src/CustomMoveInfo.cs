/*
 * Asset for one timed move: a start and final speed for each axis, plus curves that set how far
 * between them each axis is over Duration seconds.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CustomMoveInfo", menuName = "CustomScriptables/CustomMove/CustomMoveInfo")]
public class CustomMoveInfo : ScriptableObject
{
    public CustomMoveSpeedConfig ConfigSpeedX;
    public AnimationCurve ChangeXSpeedCurve;
    public CustomMoveSpeedConfig ConfigSpeedY;
    public AnimationCurve ChangeYSpeedCurve;
    public float Duration;
}

[System.Serializable]
public class CustomMoveSpeedConfig
{
    public float StartCurveValue;
    public float FinalCurveValue;
}
