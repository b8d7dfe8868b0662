using System.Collections.Generic;
using UnityEngine;

public class ComboPointsCounter : MonoBehaviour
{
    [SerializeField]
    private List<ComboContribution> _comboContribution;

    /// <summary>
    /// Raises the event of the contribution at the given index, passing that contribution as the
    /// payload; the index must be within the list.
    /// </summary>
    public void DoContribution(int index)
    {
        var comboContribution = _comboContribution[index];

        comboContribution.Event.Trigger(comboContribution);
    }
}
