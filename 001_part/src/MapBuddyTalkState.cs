/*
 * Empty asset type whose instances label talk lines and state sprites.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MapBuddyTalkState", menuName = "CustomScriptables/Map/Buddy/TalkState")]
public class MapBuddyTalkState : CustomScriptableObject
{

}
