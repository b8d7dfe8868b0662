/*
 * Tracks active level states twice: as bits in a flags value and as a list of matching info assets
 * looked up by exact value. Add and remove update both, but a state with no info asset only
 * changes the bits. The Day and Night buttons each clear the other, while Alert is toggled on its
 * own.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelStateManager : MonoBehaviour
{
    [EnumFlags()]
    [SerializeField]
    LevelState _levelState = default(LevelState);

    [SerializeField]
    List<LevelStateInfo> _levelStateInfos = default(List<LevelStateInfo>);

    [SerializeField]
    List<LevelStateInfo> _activeLevelStates = new List<LevelStateInfo>();

    //Properties
    public LevelState LevelState { get { return _levelState; } }

    //Methods

    public void Setup(LevelState initialLevelState)
    {
        // Adds on top of whatever states are already set; nothing is cleared first.
        AddLevelState(initialLevelState);
    }

    LevelStateInfo GetLevelStateInfo(LevelState state)
    {
        // Returns the first asset whose LevelState equals state exactly, or null if none.
        return _levelStateInfos.Find(x => x.LevelState == state);
    }

    void AddLevelState(LevelState addState)
    {
        // Only ORs when none of addState's bits are set yet; with Day set, adding Day changes
        // nothing.
        if ((_levelState & addState) == 0)
        {
            _levelState |= addState;
        }

        // Prevents duplicates; a missing info asset adds nothing to the list.
        if (!_activeLevelStates.Exists(x=> x.LevelState == addState))
        {
            LevelStateInfo info = GetLevelStateInfo(addState);
            if (info != null)
            {
                _activeLevelStates.Add(info);
            }
        }
    }

    void RemoveLevelState(LevelState removeState)
    {
        // Remove state if HAS
        if ((_levelState & removeState) != 0)
        {
            // Clears just the given bits: Day|Alert minus Alert leaves Day.
            _levelState = _levelState & ~removeState;
        }

        if (_activeLevelStates.Exists(x => x.LevelState == removeState))
        {
            // Removes the first asset with that exact value.
            _activeLevelStates.Remove(_activeLevelStates.Find(x => x.LevelState == removeState));
        }
    }

    [InspectorButton]
    public void AddDay()
    {
        // Adding before removing leaves Night cleared even if both were set.
        AddLevelState(LevelState.Day);
        RemoveLevelState(LevelState.Night);
    }

    [InspectorButton]
    public void AddNight()
    {
        AddLevelState(LevelState.Night);
        RemoveLevelState(LevelState.Day);
    }

    [InspectorButton]
    public void AddAlert()
    {
        AddLevelState(LevelState.Alert);
    }

    [InspectorButton]
    public void RemoveAlert()
    {
        RemoveLevelState(LevelState.Alert);
    }

    [InspectorButton]
    public void TestStateInEnum()
    {
        Debug.Log("Day: " + ((_levelState & LevelState.Day) != 0).ToString());
        Debug.Log("Night: " + ((_levelState & LevelState.Night) != 0).ToString());
        Debug.Log("Alert: " + ((_levelState & LevelState.Alert) != 0).ToString());
        // These require both bits, so Day alone reports false.
        Debug.Log("Alert & Day: " + ((_levelState & (LevelState.Day | LevelState.Alert)) == (LevelState.Day | LevelState.Alert)).ToString());
        Debug.Log("Alert & Night: " + ((_levelState & (LevelState.Night | LevelState.Alert)) == (LevelState.Night | LevelState.Alert)).ToString());
    }

    [InspectorButton]
    public void TestStateInList()
    {
        // Checks the asset list, which can differ from the bits when an info asset is missing.
        Debug.Log("Day: " + _activeLevelStates.Exists(x=> x.LevelState == LevelState.Day).ToString());
        Debug.Log("Night: " + _activeLevelStates.Exists(x => x.LevelState == LevelState.Night).ToString());
        Debug.Log("Alert: " + _activeLevelStates.Exists(x => x.LevelState == LevelState.Alert).ToString());
        Debug.Log("Alert & Day: " + (_activeLevelStates.Exists(x => x.LevelState == LevelState.Alert) && _activeLevelStates.Exists(x => x.LevelState == LevelState.Day)).ToString());
        Debug.Log("Alert & Night: " + (_activeLevelStates.Exists(x => x.LevelState == LevelState.Alert) && _activeLevelStates.Exists(x => x.LevelState == LevelState.Night)).ToString());
    }
}
