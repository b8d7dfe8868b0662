/*
 * Draws grid lines with Gizmos, so they appear only when called from a gizmo callback such as
 * OnDrawGizmos. Draw3DGrid lays lines across the XZ plane at y 0 between -100 and 100. DrawGrid
 * draws about maxTiles lines per axis in the XY plane around pos, snapping each line to the cell
 * size.
 */
using UnityEngine;

public static class GizmoToolbox {
    public static void Draw3DGrid(Vector3 zero, float width, float height, Color color) {
        // A zero or negative cell size would keep the loops from ending, so nothing is drawn then.
        if (width > 0 && height > 0) {
            Vector3 pos = zero;
            Gizmos.color = color;
            for (float x = pos.x - 100; x < pos.z + 100; x += height) {
                Gizmos.DrawLine(new Vector3(-100, 0, Mathf.Floor(x / height) * height), new Vector3(100, 0, Mathf.Floor(x / height) * height));
            }
            for (float y = pos.x - 100; y < pos.x + 100; y += width) {
                Gizmos.DrawLine(new Vector3(Mathf.Floor(y / width) * width, 0, -100), new Vector3(Mathf.Floor(y / width) * width, 0, 100));
            }
        }
    }

    public static void DrawGrid(Vector3 pos, float width, float height, float maxTiles, Color color) {
        if (width > 0 && height > 0) {
            // Example: maxTiles 10 and width 1 give a half extent of 5, so with pos at the origin
            // the vertical lines fall at x -5 through 4.
            float maxTilesWidth = (maxTiles * width) / 2;
            float maxTilesHeigth = (maxTiles * height) / 2;
            Gizmos.color = color;

            for (float x = -(Mathf.FloorToInt(maxTilesWidth / width) * width) - pos.x; x < maxTilesWidth; x += width) {
                Gizmos.DrawLine(new Vector3(Mathf.FloorToInt(x / width) * width + pos.x, -maxTilesWidth), new Vector3(Mathf.FloorToInt(x / width) * width + pos.x, maxTilesWidth));
            }
            for (float y = -(Mathf.FloorToInt(maxTilesHeigth / height) * height) + pos.y; y < maxTilesHeigth; y += height) {
                Gizmos.DrawLine(new Vector3(-maxTilesHeigth, Mathf.FloorToInt(y / height) * height - pos.y), new Vector3(maxTilesHeigth, Mathf.FloorToInt(y / height) * height - pos.y));
            }
        }
    }
}
