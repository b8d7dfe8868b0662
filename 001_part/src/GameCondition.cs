using UniRx;
using UnityEngine;

/// <summary>
/// A game flag (mission goal, tutorial seen, player has a buddy...). Persistent conditions are
/// stored in the story save by GameConditionDataBase; the others start over with each run.
/// </summary>
[CreateAssetMenu(fileName = "GameCondition", menuName = "Condition/GameCondition")]
public class GameCondition : CustomScriptableObjectWithUID
{
    [SerializeField] private bool _persist;

    public bool Persist => _persist;

    public BoolReactiveProperty Completed { get; } = new BoolReactiveProperty();

    public virtual void Setup()
    {
    }

    public virtual void ResetCondition()
    {
        Completed.Value = false;
    }

    public virtual float GetProgress()
    {
        return Completed.Value ? 1f : 0f;
    }

    public void SetValue(bool value)
    {
        Completed.Value = value;
    }
}
