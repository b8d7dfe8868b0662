/*
 * Base component for save slot entries, holding selection events and an animator whose "Unselect"
 * state IsPlayingUnselect checks.
 */
using UnityEngine;

public abstract class SaveSlotObject : MonoBehaviour
{
    public AnimatorManager AnimatorManager;
    public VoidGameEvent FirstSelectionEvent;
    public VoidGameEvent SecondSelectionEvent;
    public VoidGameEvent UnSelectEvent;

    public bool IsPlayingUnselect => AnimatorManager.IsPlaying("Unselect");
    public bool CanBeSelected = true;
}
