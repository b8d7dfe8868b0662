/*
 * Holds a timeline target, whether it is read-only, and how its boxes are drawn; the colors keep
 * these defaults until a preferences asset overwrites them through ConfigColor.
 */
using System;
using UnityEngine;

[Serializable]
public class GameTimeProgressTargetExecutionConfig
{
    public UnityEngine.Object TargetObject;
    public bool ReadOnly;

    public GameTimeProgressTimelineColorPreferences ColorPreferences;

    public Color BoxColor = Color.green;
    public Color SelectionColor = new Color(0.7f, 1f, 0.7f, 1);
    public Color SelectionBorderColor = Color.yellow;
    public Color ReadOnlyColor = new Color(0, 0.6f, 0, 1); // Dark Green
    public Color EventColor = Color.cyan;

    public Color BlockBoxColor = Color.white;
    public Color AntecipateBoxColor = Color.gray;
    public Color LoopBoxColor = Color.magenta;
}
