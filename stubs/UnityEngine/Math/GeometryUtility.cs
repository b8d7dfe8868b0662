// Stand-in for UnityEngine.GeometryUtility (Unity is not available here): frustum planes and plane/box tests as Unity documents them.
using System;

namespace UnityEngine
{
    /// <summary>
    /// The Camera overloads are declared in another part of this partial class.
    /// </summary>
    public static partial class GeometryUtility
    {
        /// <summary>
        /// The six planes of the frustum of a world-to-clip matrix (projection * worldToCamera),
        /// in Unity's order: left, right, bottom, top, near, far. Normals point into the frustum,
        /// so GetSide is true for points inside.
        /// </summary>
        public static Plane[] CalculateFrustumPlanes(Matrix4x4 worldToProjectionMatrix)
        {
            Plane[] planes = new Plane[6];
            CalculateFrustumPlanes(worldToProjectionMatrix, planes);
            return planes;
        }

        /// <summary>
        /// Fills an existing array of exactly six planes (same order as the allocating overload).
        /// </summary>
        public static void CalculateFrustumPlanes(Matrix4x4 worldToProjectionMatrix, Plane[] planes)
        {
            if (planes == null)
            {
                throw new ArgumentNullException("planes");
            }
            if (planes.Length != 6)
            {
                throw new ArgumentException("Planes array must be of length 6.", "planes");
            }

            Vector4 row0 = worldToProjectionMatrix.GetRow(0);
            Vector4 row1 = worldToProjectionMatrix.GetRow(1);
            Vector4 row2 = worldToProjectionMatrix.GetRow(2);
            Vector4 row3 = worldToProjectionMatrix.GetRow(3);

            // A point p is inside when -w <= x, y, z <= w in clip space (OpenGL depth range).
            planes[0] = PlaneFromCoefficients(row3 + row0);
            planes[1] = PlaneFromCoefficients(row3 - row0);
            planes[2] = PlaneFromCoefficients(row3 + row1);
            planes[3] = PlaneFromCoefficients(row3 - row1);
            planes[4] = PlaneFromCoefficients(row3 + row2);
            planes[5] = PlaneFromCoefficients(row3 - row2);
        }

        /// <summary>
        /// True when the box is inside or crosses every plane (that is, it is not completely on
        /// the negative side of any plane). Conservative like Unity's: a box near a frustum
        /// corner may pass although it is outside.
        /// </summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            if (planes == null)
            {
                throw new ArgumentNullException("planes");
            }
            Vector3 center = bounds.center;
            Vector3 extents = bounds.extents;
            for (int i = 0; i < planes.Length; i++)
            {
                Vector3 n = planes[i].normal;
                float centerDistance = Vector3.Dot(n, center) + planes[i].distance;
                float radius = Math.Abs(n.x) * extents.x + Math.Abs(n.y) * extents.y + Math.Abs(n.z) * extents.z;
                if (centerDistance + radius < 0f)
                {
                    return false;
                }
            }
            return true;
        }

        // Plane a*x + b*y + c*z + d = 0 from the coefficient vector (a, b, c, d), normalized.
        private static Plane PlaneFromCoefficients(Vector4 coefficients)
        {
            Vector3 normal = new Vector3(coefficients.x, coefficients.y, coefficients.z);
            float length = normal.magnitude;
            Plane plane = new Plane();
            if (length > 0f)
            {
                plane.normal = normal / length;
                plane.distance = coefficients.w / length;
            }
            else
            {
                plane.normal = normal;
                plane.distance = coefficients.w;
            }
            return plane;
        }
    }
}
