/*
 * Asset describing one combo tier: its multiplier, the points needed to upgrade, and display
 * sprites.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ComboMultiplier", menuName = "Combo/Multiplier")]
public class ComboMultiplier : CustomScriptableObject
{
    public int Multiplier;
    public int PointsToUpgrade;

    public Sprite MultiplierAmountSprite;

    public Sprite MultiplierAmountSpriteBig;
}
