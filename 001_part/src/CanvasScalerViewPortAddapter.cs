/*
 * Picks how the listed canvas scalers weigh width against height, based on the main camera's
 * viewport rect. The rect is read once at start and again on any frame where it differs from the
 * last one seen, so changing the camera viewport at runtime rescales the UI without extra calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class CanvasScalerViewPortAddapter : MonoBehaviour
{
    [SerializeField]
    private List<CanvasScaler> _canvasScalers;

    /// <summary>
    /// Last viewport rect applied; it is compared each frame to detect a change.
    /// </summary>
    private Rect _lastViewPortRect;

    private void Start()
    {
        UpdateViewPortInfosInScaler();
    }

    private void Update()
    {
        if(Camera.main.rect != _lastViewPortRect)
        {
            UpdateViewPortInfosInScaler();
        }
    }

    /// <summary>
    /// Exact float comparisons choose the mode: full width keeps width matching (0), a rect with
    /// only full height matches height (1), and a rect narrower and shorter than the screen blends
    /// both (0.5). Example: rect 0.5 by 1 gives 1.
    /// </summary>
    private void UpdateViewPortInfosInScaler()
    {
        _lastViewPortRect = Camera.main.rect;

        foreach (var canvasScaler in _canvasScalers)
        {
            if(_lastViewPortRect.width == 1f && _lastViewPortRect.height == 1f)
            {
                canvasScaler.matchWidthOrHeight = 0f;
            }
            else if(_lastViewPortRect.width == 1f)
            {
                canvasScaler.matchWidthOrHeight = 0f;
            }
            else if (_lastViewPortRect.height == 1f)
            {
                canvasScaler.matchWidthOrHeight = 1f;
            }
            else
            {
                canvasScaler.matchWidthOrHeight = 0.5f;
            }            
        }        
    }
}
