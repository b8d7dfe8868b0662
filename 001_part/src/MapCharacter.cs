/*
 * Holds references to a map character's animator, path walker, effects and pivots, plus a
 * companion assigned at runtime.
 */
using UnityEngine;

public class MapCharacter : MonoBehaviour
{
    public AnimatorManager AnimatorManager;
    public MapPathWalker MapPathWalker;
    public Transform OtherPlayerPivor;
    public GameObjectEffectControl EffectControl;
    public Transform BuddyPivor;

    [System.NonSerialized]
    public MapBuddy MapBuddy;
}
