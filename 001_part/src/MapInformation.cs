/// <summary>
/// Serializable flags for first map views of levels and platinum.
/// </summary>
[System.Serializable]
public class MapInformation
{
    public bool FirstShowLevelOnMap;
    public bool FirstSeePlatinumOnMap;
    public bool PlayerHasInteracted;
}
