/*
 * Asset created from the editor that stores a spotlight light's radius, segment count and angle.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "EnemySpotlightLightInfo", menuName = "Enemy/Spotlight/EnemySpotlightLightInfo")]
public class EnemySpotlightLightInfo : ScriptableObject
{
    public float lightRadius;
    public int lightSegments;
    public float lightAngle;
}
