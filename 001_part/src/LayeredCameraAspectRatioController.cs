/*
 * Letterboxes a list of cameras to a reference aspect ratio using the screen size, and resizes the
 * render textures marked as following the screen. Start records each camera's initial rect and
 * size, then adjusts once. Update repeats the adjustment when _resizeOnUpdate is set. Each pass
 * returns early unless the screen width, height or aspect has changed.
 */
using System.Collections.Generic;
using UnityEngine;

public class LayeredCameraAspectRatioController : MonoBehaviour
{

    [SerializeField]
    private List<Camera> _camerasToAdjuste;

    [SerializeField]
    private bool _resizeOnUpdate;

    [SerializeField]
    private float _widthAspectReference = 16;

    [SerializeField]
    private float _heightAspectReference = 9;

    public List<DynamicRenderTexture> _renderTextures;

    private class CameraInfo
    {
        public Camera Camera;
        public Rect InitialCameraRect;
        public float InitialOrthoSize;
    }

    private float _lastScreenAspect = float.NegativeInfinity;

    private float _lastWidth = float.NegativeInfinity;
    private float _lastHeight = float.NegativeInfinity;

    private List<CameraInfo> _camerasInfo = new List<CameraInfo>();

    void Start()
    {
        // A disabled component records no cameras, so any later adjustment only logs and returns.
        if (!enabled)
        {
            return;
        }

        foreach (Camera cameraToAdjuste in _camerasToAdjuste)
        {
            CameraInfo info = new CameraInfo();
            info.Camera = cameraToAdjuste;
            info.InitialCameraRect = new Rect(info.Camera.rect.position, info.Camera.rect.size);
            info.InitialOrthoSize = info.Camera.orthographicSize;

            _camerasInfo.Add(info);
        }

        AdjusteCameraAspect();
    }

    void Update()
    {
        if (_resizeOnUpdate)
        {
            AdjusteCameraAspect();
        }
    }

    void AdjusteCameraAspect()
    {
        if (_camerasInfo.Count == 0)
        {
            Debug.Log("Try adjuste camera aspect without camerasToAdjuste definition!");

            return;
        }

        AdjusteAspectLetterBoxLogic();
    }

    private void ResetCameras()
    {
        foreach (var camInfo in _camerasInfo)
        {
            ResetCamera(camInfo);
        }
    }

    private void ResetCamera(CameraInfo cameraInfo)
    {
        cameraInfo.Camera.ResetProjectionMatrix();
        cameraInfo.Camera.orthographicSize = cameraInfo.InitialOrthoSize;
        cameraInfo.Camera.rect = new Rect(cameraInfo.InitialCameraRect.position, cameraInfo.InitialCameraRect.size);
    }



    private void CopyCamera(CameraInfo source, CameraInfo dest)
    {
        CopyCamera(source, dest.Camera);
    }

    private void CopyCamera(CameraInfo source, Camera dest)
    {
        dest.orthographicSize = source.InitialOrthoSize;
        dest.rect = new Rect(source.InitialCameraRect.position, source.InitialCameraRect.size);
    }

    private void AdjusteAspectLetterBoxLogic()
    {
        float currentRatio = (float)Screen.width / (float)Screen.height;

        // Exact comparison with the last pass. The first pass always runs because the stored
        // values start at negative infinity.
        if (currentRatio == _lastScreenAspect && _lastHeight == Screen.height && _lastWidth == Screen.width)
        {
            return;
        }

        // Restores initial rects before each camera's rect is overwritten below.
        ResetCameras();

        _lastScreenAspect = currentRatio;
        _lastHeight = Screen.height;
        _lastWidth = Screen.width;

        float targetAspect = _widthAspectReference / _heightAspectReference;

        foreach (var camInfo in _camerasInfo)
        {
            // Every camera gets the same rect, since it is computed from the screen rather than
            // from the camera. Example with 16:9: a 1920x1200 screen gives 0.9, so each rect is
            // full width, 0.9 high, at y = 0.05.
            float currentAspect = (float)Screen.width /
                                  (float)Screen.height / targetAspect;

            float currentAspectInvert = 1 / currentAspect;

            Rect rect = camInfo.Camera.rect;

            if (currentAspect < 1.0f)
            {
                rect.width = 1f;
                rect.height = currentAspect;
                rect.x = 0;
                rect.y = (1f - currentAspect) / 2f;
            }
            else
            {
                rect.width = currentAspectInvert;
                rect.height = 1f;
                rect.x = (1f - currentAspectInvert) / 2f;
                rect.y = 0;
            }

            camInfo.Camera.rect = rect;
        }


        foreach (var r in _renderTextures)
        {
            // Only textures with DynamicScreenSize follow the screen size.
            if (r.DynamicScreenSize)
            {
                r.Resize(Screen.width, Screen.height);
            }
        }
    }
}
