/*
 * Publishes the enabled panel group through the static Instance, which the observe-input tutorial
 * reads to parent its banners. Disabling any group clears Instance, even while another group is
 * still enabled.
 */
using UnityEngine;

public class GameTutorialObserverInputPanelGroup : MonoBehaviour
{
    public static GameTutorialObserverInputPanelGroup Instance;
    
    public RectTransform ObserverInputPanelsParent;

    private void OnEnable()
    {
        Instance = this;
    }
    
    private void OnDisable()
    {
        Instance = null;
    }
}
