/*
 * Static camera helpers built around a lazily cached main camera. The frustum planes are computed
 * when that camera is first looked up. They are recomputed whenever the camera is no longer at the
 * position recorded then, and on-screen tests go through this check before testing bounds against
 * the planes. World-space screen corners are returned either for a given camera or from a cached
 * CameraLimits that wraps the main camera.
 */
using System.Collections.Generic;
using UnityEngine;

public static class CameraTool
{
    public static Camera Cam
    {
        get
        {
            if (_cam == null)
            {
                _cam = Camera.main;
                // Recorded only when the camera is first looked up, so this is the reference
                // position for CheckUpdateCamera.
                _camPos = _cam.transform.position;
                _camPlanes = GeometryUtility.CalculateFrustumPlanes(Cam);
            }

            return _cam;
        }
    }

    private static Camera _cam;
    private static Vector3 _camPos;
    private static Plane[] _camPlanes;
    private static CameraLimits _camLimits = new CameraLimits();

    public static GameObject PickNearest2D(Vector3 point, IEnumerable<GameObject> objs)
    {
        GameObject nearestObj = null;
        float minimalDistance = float.PositiveInfinity;
        foreach (var o in objs)
        {
            if (o == null) continue;
            // The Vector3 positions convert to Vector2 and drop z, so depth does not affect the
            // distance. Because the comparison is strict, the first of two equally near objects is
            // kept, and null is returned for an empty or all-null sequence.
            var currentDst = Vector2.Distance(o.transform.position, point);
            if (currentDst < minimalDistance)
            {
                nearestObj = o.gameObject;
                minimalDistance = currentDst;
            }
        }

        return nearestObj;
    }

    public static bool IsOnScreen(this SpriteRenderer render)
    {
        if (render == null) return false;
        var b = render.bounds;
        CheckUpdateCamera();
        return GeometryUtility.TestPlanesAABB(_camPlanes, b);
    }

    public static bool IsOnScreen(this Renderer render)
    {
        if (render == null) return false;
        var b = render.bounds;
        CheckUpdateCamera();
        return GeometryUtility.TestPlanesAABB(_camPlanes, b);
    }

    public static bool IsOnScreen(Bounds bounds)
    {
        CheckUpdateCamera();
        return GeometryUtility.TestPlanesAABB(_camPlanes, bounds);
    }

    public static bool IsFullyOnScreen(this SpriteRenderer render)
    {
        CheckUpdateCamera();
        // Only the four corners of the bounds face at minimum z are tested. The result is true
        // only when every corner lies on the positive side of every frustum plane.
        var corners = CalculateBoundsCorners(render.bounds);

        for (int i = 0; i < _camPlanes.Length; i++)
        {
            for (int j = 0; j < corners.Count; j++)
            {
                if (!_camPlanes[i].GetSide(corners[j]))
                {
                    return false;
                }
            }
        }

        return true;
    }

    private static List<Vector3> CalculateBoundsCorners(Bounds bounds)
    {
        List<Vector3> corners = new List<Vector3>(4);
        corners.Add(bounds.min);
        corners.Add(bounds.min + new Vector3(bounds.size.x, 0, 0));
        corners.Add(bounds.min + new Vector3(bounds.size.x, bounds.size.y, 0));
        corners.Add(bounds.min + new Vector3(0, bounds.size.y, 0));
        return corners;
    }

    private static void CheckUpdateCamera()
    {
        if (_camPos != Cam.transform.position || _camPlanes == null)
        {
            _camPlanes = GeometryUtility.CalculateFrustumPlanes(Cam);
        }
    }

    public static Vector2[] GetCameraLimitsInWorld(Camera cam = null, bool forceNewLimits = false)
    {
        if (forceNewLimits)
        {
            // Creating a new CameraLimits drops its cached camera, so the next call looks up
            // Camera.main again.
            _camLimits = new CameraLimits();
        }

        if (cam != null)
        {
            // Corners are in the order bottom-left, bottom-right, top-right, top-left, which is
            // the same order GetWorldPoints uses.
            return new Vector2[]
            {
                cam.ViewportToWorldPoint(new Vector2(0, 0)),
                cam.ViewportToWorldPoint(new Vector2(1, 0)),
                cam.ViewportToWorldPoint(new Vector2(1, 1)),
                cam.ViewportToWorldPoint(new Vector2(0, 1))
            };
        }

        return _camLimits.GetWorldPoints();
    }

    public static bool CheckPositionIsOnScreen(Vector3 position)
    {
        Vector3 v = Cam.WorldToViewportPoint(position);
        // Viewport bounds are inclusive, so a point exactly on the screen edge counts as on
        // screen; the viewport z is not checked.
        return v.x <= 1.0f && v.x >= 0.0f && v.y <= 1.0f && v.y >= 0.0f;
    }

    public static bool CheckPositionIsOnScreen(Vector3 position, out Vector3 positionInViewPort)
    {
        positionInViewPort = Cam.WorldToViewportPoint(position);
        return positionInViewPort.x <= 1.0f && positionInViewPort.x >= 0.0f && positionInViewPort.y <= 1.0f && positionInViewPort.y >= 0.0f;
    }

    public class CameraLimits
    {
        public Camera Cam
        {
            get
            {
                if (_cam == null)
                {
                    _cam = Camera.main;
                }

                return _cam;
            }
        }

        private Camera _cam;

        private Vector2 BottomLeft;
        private Vector2 BottomRight;
        private Vector2 UpperLeft;
        private Vector2 UpperRight;

        public CameraLimits()
        {
            // Viewport coordinates, converted to world space on each GetWorldPoints call.
            BottomLeft = Vector2.zero;
            BottomRight = new Vector2(1, 0);
            UpperLeft = new Vector2(0, 1);
            UpperRight = new Vector2(1, 1);
        }

        public Vector2[] GetWorldPoints()
        {
            return new Vector2[]
            {
                Cam.ViewportToWorldPoint(BottomLeft),
                Cam.ViewportToWorldPoint(BottomRight),
                Cam.ViewportToWorldPoint(UpperRight),
                Cam.ViewportToWorldPoint(UpperLeft)
            };
        }
    }
}
