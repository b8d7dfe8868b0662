/*
 * A timeline color asset, created from the Create menu, whose values can be copied onto a target
 * config with ConfigColor so several targets share one palette.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GameTimeProgressTimelineColorPreferences",
    menuName = "GameTimeProgress/TimelineColorPreferences")]
public class GameTimeProgressTimelineColorPreferences : ScriptableObject
{
    public Color BoxColor = Color.green;
    public Color SelectionColor = new Color(0.5f, 1f, 0.5f, 1f);
    public Color SelectionBorderColor = Color.yellow;
    public Color ReadOnlyColor = new Color(0, 0.6f, 0, 1); // Dark Green
    public Color EventColor = Color.cyan;

    public Color BlockBoxColor = Color.white;
    public Color AntecipateBoxColor = Color.gray;
    public Color LoopBoxColor = Color.magenta;

    /// <summary>
    /// Writes straight into the passed config's fields; ReadOnlyColor is not copied and stays as
    /// the destination had it.
    /// </summary>
    public void ConfigColor(ref GameTimeProgressTargetExecutionConfig destination)
    {
        destination.BoxColor = BoxColor;
        destination.SelectionColor = SelectionColor;
        destination.SelectionBorderColor = SelectionBorderColor;
        destination.EventColor = EventColor;
        destination.BlockBoxColor = BlockBoxColor;
        destination.AntecipateBoxColor = AntecipateBoxColor;
        destination.LoopBoxColor = LoopBoxColor;
    }
}
