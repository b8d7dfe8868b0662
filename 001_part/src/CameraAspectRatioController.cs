/*
 * Fits a list of cameras to a reference aspect ratio, 16:9 by default, in one of three modes.
 * LETTERBOX shrinks each camera's viewport and adds a black backing camera. RESIZE keeps the
 * viewport but takes the projection of a shrunk one. ZOOM changes the orthographic size. Awake
 * records each camera's initial rect and size, which every reset restores, and adjusts once;
 * Update repeats this when _resizeOnUpdate is set. Changing the mode at runtime first undoes the
 * previous mode through DoChangeAdjusteTypeLogic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraAspectRatioController : MonoBehaviour
{
    public enum AdjusteAspectType
    {
        LETTERBOX = 0,
        RESIZE = 1,
        ZOOM = 2
    }

    [SerializeField]
    private AdjusteAspectType _cameraAdjusteType = AdjusteAspectType.LETTERBOX;

    /// <summary>
    /// The mode applied last. When it differs from _cameraAdjusteType, the undo step runs.
    /// </summary>
    private AdjusteAspectType _lastCameraAdjusteType;

    [SerializeField]
    private List<Camera> _camerasToAdjuste;

    [SerializeField]
    private bool _resizeOnUpdate;

    [SerializeField]
    private float _resolutionPixelHeightReference = 1080;

    [SerializeField]
    private float _widthAspectReference = 16;

    [SerializeField]
    private float _heightAspectReference = 9;

    [SerializeField]
    private bool _preserveWidthAspect = true;

    [SerializeField]
    private int _pixelsPerUnityReference = 100;

    [SerializeField]
    private Camera _mainCameraToLetterBox;

    private CameraInfo _letterBoxCameraInfo;

    /// <summary>
    /// Each texture is recreated at screen size whenever letterboxing is recomputed.
    /// </summary>
    public List<RenderTexture> _RenderTextures;

    /// <summary>
    /// Screen aspect at the last letterbox pass. Negative infinity forces the next pass to
    /// recompute.
    /// </summary>
    private float _lastLetterBoxCamAspect = float.NegativeInfinity;

    private List<CameraInfo> _camerasInfo = new List<CameraInfo>();

    private class CameraInfo
    {
        public Camera Camera;
        public Rect InitialCameraRect;
        public float InitialOrthoSize;
    }

    void Awake()
    {
        // A disabled component records no cameras, so any later adjustment only logs and returns.
        if (!enabled)
        {
            return;
        }

        _lastCameraAdjusteType = _cameraAdjusteType;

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

        if (_lastCameraAdjusteType != _cameraAdjusteType)
        {
            DoChangeAdjusteTypeLogic();
        }

        switch (_cameraAdjusteType)
        {
            case AdjusteAspectType.LETTERBOX:

                if (_mainCameraToLetterBox == null)
                {
                    Debug.Log("Try adjuste camera aspect with cameraAdjusteType LETTERBOX. But don't has definition of  _mainCameraToLetterBox!");
                    return;
                }

                AdjusteAspectLetterBoxLogic();

                break;

            case AdjusteAspectType.RESIZE:

                AdjusteAspectResizeLogic();

                break;

            case AdjusteAspectType.ZOOM:

                AdjusteAspectZoomLogic();

                break;

            default:
                Debug.Log("Try adjuste camera aspect with unknow cameraAdjusteType definition!");
                break;
        }
    }

    private void DoChangeAdjusteTypeLogic()
    {
        switch (_lastCameraAdjusteType)
        {
            case AdjusteAspectType.LETTERBOX:

                _letterBoxCameraInfo.Camera.gameObject.SetActive(false);
                // Resetting the stored aspect makes the next LETTERBOX pass recompute rather than
                // skip.
                _lastLetterBoxCamAspect = float.NegativeInfinity;
                ResetCameras();

                break;

            case AdjusteAspectType.RESIZE:

                ResetCameras();

                break;

            case AdjusteAspectType.ZOOM:
                ResetCameras();
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        // Returning to LETTERBOX re-activates the backing camera that was hidden when leaving it.
        // That camera is only created on the first LETTERBOX pass.
        if (_cameraAdjusteType == AdjusteAspectType.LETTERBOX && _letterBoxCameraInfo != null && !_letterBoxCameraInfo.Camera.gameObject.activeSelf)
        {
            _letterBoxCameraInfo.Camera.gameObject.SetActive(true);
        }

        _lastCameraAdjusteType = _cameraAdjusteType;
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

    /// <summary>
    /// The first call builds the backing camera. Later calls return early unless the backing
    /// camera's aspect has moved by 0.01 or more. In that case all cameras are restored to their
    /// initial rects before recomputing.
    /// </summary>
    private void AdjusteAspectLetterBoxLogic()
    {
        float currentRatio;

        if (_letterBoxCameraInfo == null)
        {
            CameraInfo cInfo = _camerasInfo.Find(x=>x.Camera.Equals(_mainCameraToLetterBox));
            _letterBoxCameraInfo = new CameraInfo();
            // The backing camera draws no layers, has a black background and sits one depth below
            // the main camera, filling the space left around the shrunk viewports.
            _letterBoxCameraInfo.Camera = new GameObject().AddComponent<Camera>();
            _letterBoxCameraInfo.Camera.name = "LetterBoxCam";
            if (cInfo != null)
            {
                CopyCamera(cInfo, _letterBoxCameraInfo);
                _letterBoxCameraInfo.Camera.depth = cInfo.Camera.depth;
            }
            else
            {
                _letterBoxCameraInfo.Camera.CopyFrom(_mainCameraToLetterBox);
            }
            _letterBoxCameraInfo.Camera.cullingMask = 0;
            _letterBoxCameraInfo.Camera.backgroundColor = Color.black;
            _letterBoxCameraInfo.Camera.depth -= 1;
            _letterBoxCameraInfo.InitialCameraRect = new Rect(_letterBoxCameraInfo.Camera.rect.position,
                _letterBoxCameraInfo.Camera.rect.size);
            _letterBoxCameraInfo.InitialOrthoSize = _letterBoxCameraInfo.Camera.orthographicSize;
        }
        else
        {
            // The backing camera's rect is only ever reset, never shrunk, so its pixel size tracks
            // the screen.
            currentRatio = (float)_letterBoxCameraInfo.Camera.pixelWidth /
                           (float)_letterBoxCameraInfo.Camera.pixelHeight;

            if (Mathf.Abs(_lastLetterBoxCamAspect - currentRatio) < (1f / 100f))
            {
                return;
            }

            ResetCamera(_letterBoxCameraInfo);
            // Restoring the initial rects first makes pixelWidth and pixelHeight below measure the
            // full viewport instead of the last pass's shrunk one.
            ResetCameras();

            _letterBoxCameraInfo.Camera.depth = _letterBoxCameraInfo.Camera.depth + 1f;
            _letterBoxCameraInfo.Camera.depth = _letterBoxCameraInfo.Camera.depth - 1f;
        }

        _lastLetterBoxCamAspect = (float)_letterBoxCameraInfo.Camera.pixelWidth /
                                  (float)_letterBoxCameraInfo.Camera.pixelHeight;

        float targetAspect = _widthAspectReference / _heightAspectReference;

        foreach (var camInfo in _camerasInfo)
        {
            // The ratio of camera aspect to target aspect. With 16:9, a 1920x1200 camera gives 1.6
            // / 1.778 = 0.9: a full-width rect 0.9 high at y = 0.05. A 2560x1080 camera gives
            // about 1.333: width 0.75 at x = 0.125.
            float currentAspect = (float)camInfo.Camera.pixelWidth /
                                  (float)camInfo.Camera.pixelHeight / targetAspect;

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

        foreach (var r in _RenderTextures)
        {
            // A render texture is released before its size changes, then created again.
            r.Release();
            r.width = Screen.width;
            r.height = Screen.height;
            r.Create();
        }
    }

    private void AdjusteAspectResizeLogic()
    {
        float targetAspect = _widthAspectReference / _heightAspectReference;

        foreach (var camInfo in _camerasInfo)
        {
            float currentAspect = (float)camInfo.Camera.pixelWidth /
                                   (float)camInfo.Camera.pixelHeight;

            // A temporary camera copying the real one gets the shrunk rect, so its projection
            // matrix reflects the cropped aspect. The real camera takes that matrix but keeps its
            // own rect, and the temporary object is then destroyed.
            Camera c = new GameObject().AddComponent<Camera>();
            c.CopyFrom(camInfo.Camera);

            // The same ratio of camera aspect to target aspect, and the same rect rule, as in
            // LETTERBOX.
            float curAspectInverse = currentAspect / targetAspect;

            float curAspectInverseInverse = 1f / curAspectInverse;

            Rect rect = camInfo.Camera.rect;

            if (curAspectInverse < 1.0f)
            {
                rect.width = 1f;
                rect.height = curAspectInverse;
                rect.x = 0;
                rect.y = (1f - curAspectInverse) / 2f;
            }
            else
            {
                rect.width = curAspectInverseInverse;
                rect.height = 1f;
                rect.x = (1f - curAspectInverseInverse) / 2f;
                rect.y = 0;
            }
            c.rect = rect;
            camInfo.Camera.projectionMatrix = c.projectionMatrix;
            Destroy(c.gameObject);
        }
    }

    private void AdjusteAspectZoomLogic()
    {
        foreach (var camInfo in _camerasInfo)
        {
            if (_preserveWidthAspect)
            {
                float screenHeight = camInfo.Camera.pixelHeight;
                // Example with 1920x1080, 16:9, reference height 1080 and 100 pixels per unit: the
                // equivalent is 1080 * 16 / 1920 = 9, so size = 1080 * (9 / 9) / 200 = 5.4. At
                // 1440x1080 the equivalent is 12 and the size 7.2, so both keep a visible width of
                // about 19.2 units.
                float screenWidthEquivalent = screenHeight * (_widthAspectReference / camInfo.Camera.pixelWidth);

                float orthoSize = (_resolutionPixelHeightReference * (screenWidthEquivalent /
                                                                      _heightAspectReference)) / (_pixelsPerUnityReference * 2f);

                camInfo.Camera.orthographicSize = orthoSize;
            }
            else
            {
                float screenWidth = camInfo.Camera.pixelWidth;
                // Preserves height instead, the same formula with width and height swapped.
                float screenHeightEquivalent = screenWidth * (_heightAspectReference / camInfo.Camera.pixelHeight);

                float orthoSize = (_resolutionPixelHeightReference * (screenHeightEquivalent /
                                                                      _widthAspectReference)) / (_pixelsPerUnityReference * 2f);

                camInfo.Camera.orthographicSize = orthoSize;
            }
        }
    }
}
