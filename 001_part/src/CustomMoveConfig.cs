/*
 * Named, serializable list of move infos that CustomMoveBehaviour plays in order.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CustomMoveConfig
{
    public string Key;
    public List<CustomMoveInfo> MoveInfos;
}
