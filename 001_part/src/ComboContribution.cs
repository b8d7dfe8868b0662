using UnityEngine;

/// <summary>
/// Points a hit adds to the combo bar, raised through its own event; CountHit adds it to the hit
/// streak too.
/// </summary>
[CreateAssetMenu(fileName = "ComboContribution", menuName = "Combo/Contribution")]
public class ComboContribution : CustomScriptableObject
{
    public int ContributionValue;
    public bool CountHit;
    public GlobalEvent Event;
}
