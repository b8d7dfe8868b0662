using UnityEngine;

/// <summary>
/// The companion shown beside a character on the world map; BuddyUID names the buddy it stands for.
/// </summary>
public class MapBuddy : MonoBehaviour
{
    public DestroyAt DestroyAt;

    public string BuddyUID { get; set; }
}
