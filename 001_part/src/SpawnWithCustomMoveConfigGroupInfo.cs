/*
 * Holds one group of custom moves and the spawn-count range it applies to, and hands out its moves
 * at random.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SpawnWithCustomMoveConfigGroupInfo 
{
    public List<CustomMoveInfo> CustomMoves;
    public RangeIntValue GroupRange;
    public bool CanSortRepeatMove;

    /// <summary>
    /// Runtime record of the moves already handed out.
    /// </summary>
    private List<CustomMoveInfo> _sortedMoves = new List<CustomMoveInfo>();

    public CustomMoveInfo GetCustomMoveInfo()
    {
        if (CustomMoves.Count == 0)
        {
            Debug.LogError("Try Get CustomMoveInfo on SpawnWithCustomMoveConfigGroupInfo without CustomMoves definition!");
            return null;
        }
        
        if (!CanSortRepeatMove)
        {
            // Without repeats, each move is handed out once until ClearSortedMoves is called. Once
            // all moves are used, an error is logged and the pick falls back to any move, repeats
            // included.
            var availableMoves = CustomMoves.FindAll(x => !_sortedMoves.Contains(x));
            if (availableMoves != null && availableMoves.Count > 0)
            {
                var selectedMove = availableMoves.RandomItem();
                _sortedMoves.Add(selectedMove);
                return selectedMove;
            }
            
            Debug.LogError("All moves on SpawnWithCustomMoveConfigGroupInfo are useds!");
        }

        return CustomMoves.RandomItem();
    }

    public void ClearSortedMoves()
    {
        _sortedMoves.Clear();
    }
}
