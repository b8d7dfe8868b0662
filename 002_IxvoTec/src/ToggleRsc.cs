/*
 * Base for components that show a reactive value on the Toggle children of this object. Setup
 * collects one entry per direct child, in sibling order. Each change then sets every toggle from
 * the subclass's CurrentIndex. Without ProgressBarLike only the matching 1-based position is on;
 * with it, every position up to that index is on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class ToggleRsc<W, T, J> : RSComponentReader<W, T, J> where W : TypeReactiveScriptable where T : UniRx.ReactiveProperty<J>
{
    public bool invert;
    /// <summary>
    /// When set, toggles change through isOn and fire their events; otherwise the change is silent.
    /// </summary>
    public bool NotifyToogleChange;
    public bool ProgressBarLike;

    protected abstract int CurrentIndex();


    protected int childCount => toggles.Count;

    private List<Toggle> toggles = new List<Toggle>();

    protected override void SetupAfterStart(TypeReactiveScriptable<T, J> rScriptable)
    {
        if (_reactiveScriptable == null)
        {
            Debug.LogWarning(gameObject.name + " has no Reactive Script");
        }

        // Clearing first keeps repeated setups, such as after assigning a new asset, from stacking
        // duplicate entries.
        toggles.Clear();

        foreach (Transform child in transform)
        {
            toggles.Add(child.GetComponent<Toggle>());
        }

        Subscribe((j) => { UpdateValue(); });
    }

    private void UpdateValue()
    {
        foreach (var toggle in toggles)
        {
            bool value = MethodOfSelection(toggle.transform);
            if (NotifyToogleChange)
            {
                toggle.isOn = value;
            }
            else
            {
                toggle.SetIsOnWithoutNotify(value);
            }
        }
    }

    private bool MethodOfSelection(Transform child)
    {
        var indexOfItem = child.GetSiblingIndex() + 1;
        if (invert)
        {
            // Inverted positions count from the end. With 4 children, sibling 0 becomes 4 and the
            // last sibling becomes 1.
            indexOfItem = childCount - indexOfItem + 1;
        }

        if (!ProgressBarLike)
        {
            return indexOfItem == CurrentIndex();
        }

        // With invert, the result is flipped. With 4 children and index 2, sibling 0 is position
        // 4, and 4 <= 2 is false, so that toggle is on.
        var belong = indexOfItem <= CurrentIndex();
        if (invert) return !belong;
        return belong;
    }
}
