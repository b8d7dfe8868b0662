/*
 * Sends a score contribution from this object. It picks one of the configured contribution assets,
 * stamps it with a position and the attacker's name, triggers the asset's event with it, and then
 * clears those values. The asset is shared, so it must not keep data between calls. `SetFromId`
 * must be called before each `DoContribution`, because the origin is cleared after every
 * contribution.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScorePointsCounter : MonoBehaviour
{
    [SerializeField]
    private List<ScoreContribution> _pointContribution;

    public bool UseGameObjectPosition = true;
    public bool UseCustomPosition;
    public Vector3 CustomPosition;
    private string _fromId;

    public void SetFromId(DamageInfo sourceInfo)
    {
        if (sourceInfo.Attacker != null)
        {
            // The origin is the attacker's `FantasyName`, or null when it has no `BaseProfile`.
            _fromId = sourceInfo.Attacker.gameObject.GetComponent<BaseProfile>()?.FantasyName;
        }
        else
        {
            _fromId = null;
        }
    }

    public void DoContribution(int index)
    {
        var pointContribution = _pointContribution[index];

        if (UseGameObjectPosition)
        {
            pointContribution.Position = transform.position;
        }

        if (UseCustomPosition)
        {
            // When both position flags are set, the custom position replaces the object's
            // position.
            pointContribution.Position = CustomPosition;
        }

        pointContribution.FromId = _fromId;

        pointContribution.Event.Trigger(pointContribution);
        _fromId = null;
        // Clears the position and origin written onto the shared asset, so the next use starts
        // clean.
        pointContribution.ResetCustomValues();
    }
}
