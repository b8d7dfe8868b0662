/*
 * Passes the main camera's viewport rect to the material of each listed renderer through the
 * "_INJECT_VIEWPORT_RECT" vector property. As in the canvas scaler helper, the values are sent at
 * start and again only on frames where the rect has changed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class InjectViewPortRectOnShadder : MonoBehaviour
{
    [SerializeField]
    private List<Renderer> _renderers;

    private Rect _lastViewPortRect;

    private void Start()
    {
        UpdateViewPortInfosInShadders();
    }

    private void Update()
    {
        if(Camera.main.rect != _lastViewPortRect)
        {
            UpdateViewPortInfosInShadders();
        }
    }

    private void UpdateViewPortInfosInShadders()
    {
        _lastViewPortRect = Camera.main.rect;

        foreach (var renderer in _renderers)
        {
            // The vector is packed as x, y, height, width, in that order; shaders must read z as
            // height and w as width.
            renderer.material.SetVector("_INJECT_VIEWPORT_RECT", new Vector4(_lastViewPortRect.x, _lastViewPortRect.y, _lastViewPortRect.height, _lastViewPortRect.width));
        }
    }
}
