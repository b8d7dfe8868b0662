/*
 * Boss move settings that also name which pieces to move and hold the boss reference.
 */
using System.Collections.Generic;

[System.Serializable]
public class BossPieceMoveConfig : BossMoveConfig
{
    [UnityEngine.HideInInspector]
    public BossEnemy Boss;

    public enum Pieces2Move
    {
        Internal
    }

    public Pieces2Move PiecesToMove;

    public List<string> Names = new List<string>();
}
