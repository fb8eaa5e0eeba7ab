/*
 * Sweeps a profile curve along a path curve to build a mesh. Each row places every profile point
 * at one path point, rotated by that point's rotation. Samples come from the splines' line arrays
 * in kLinePoints mode, or are resampled to mRows by mColums in kUserDefined mode. Build writes
 * vertices, triangles, averaged face normals, path-distance UVs and black colors into the filter's
 * shared mesh. OnDrawGizmos calls it on every gizmo pass outside play mode.
 */
using UnityEngine;

public class NoMeshRail : MonoBehaviour
{
    /// <summary>
    /// Chooses the diagonal for each quad; Build fixes it to kRightLeft.
    /// </summary>
    private enum TriangleDir
    {
        kLeftRight,
        kRightLeft
    }

    /// <summary>
    /// kLinePoints uses the splines' line points one-to-one; kUserDefined resamples them to mRows
    /// and mColums.
    /// </summary>
    public enum Type
    {
        kLinePoints,
        kUserDefined
    }
    public Type mType = Type.kLinePoints;
    public NoSpline mPathSpline;
    public NoSpline mProfileSpline;

    public int mRows = 3;
    public int mColums = 3;
    public string mSavePath = "Assets/";

    /// <summary>
    /// Clamps rows and columns to at least 3, then rebuilds on every gizmo draw while editing, with
    /// no change check, so the mesh follows spline edits immediately.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (mRows < 3)
        {
            mRows = 3;
        }

        if (mColums < 3)
        {
            mColums = 3;
        }

        if (Application.isEditor && !Application.isPlaying)
        {
            Build();
        }
    }

    /// <summary>
    /// Also available from the context menu. Returns without changes when either spline is missing.
    /// </summary>
    [ContextMenu("Build")]
    private void Build()
    {
        if (mPathSpline == null || mProfileSpline == null)
        {
            return;
        }

        // With isClockwise false and triangleDir kRightLeft fixed here, only the last winding case
        // below runs.
        bool isClockwise = false;
        int rowCount = 0;
        int columCount = 0;
        Quaternion[] pathRotations = null;
        Quaternion[] profileRotations = null;
        Vector3[] profilePoints = null;
        Vector3[] pathPoints = null;
        Vector2[] uvs = null;
        Color[] colors;
        float[] distances;
        TriangleDir triangleDir = TriangleDir.kRightLeft;

        switch (mType)
        {
            case Type.kLinePoints:
                // Rows follow the path samples and columns follow the profile samples.
                rowCount = mPathSpline.line.points.Length;
                columCount = mProfileSpline.line.points.Length;
                profilePoints = mProfileSpline.line.points;
                profileRotations = mProfileSpline.line.rotations;
                pathPoints = mPathSpline.line.points;
                pathRotations = mPathSpline.line.rotations;
                break;
            case Type.kUserDefined:
                rowCount = mRows;
                columCount = mColums;
                NoSplineUtil.GetPointsAndRotations(mProfileSpline, columCount, out profilePoints, out profileRotations);
                NoSplineUtil.GetPointsAndRotations(mPathSpline, rowCount, out pathPoints, out pathRotations);
                break;
        }

        if (gameObject.GetComponent<MeshRenderer>() == null)
        {
            gameObject.AddComponent<MeshRenderer>();
        }

        // Reuses the shared mesh when present and rewrites it in place, creating one only when the
        // filter has none.
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if (meshFilter == null)
        {
            meshFilter = gameObject.AddComponent<MeshFilter>();
        }

        if (meshFilter.sharedMesh == null)
        {
            meshFilter.sharedMesh = new Mesh();
        }

        Mesh mesh = meshFilter.sharedMesh;

        Vector3[] verts;
        // Row-major grid: vertex (i, j) is at i * columCount + j, so 10 path samples by 4 profile
        // samples give 40 vertices.
        verts = new Vector3[rowCount * columCount];

        for (int i = 0; i < rowCount; i++)
        {
            for (int j = 0; j < columCount; j++)
            {
                verts[i * columCount + j] = GetPos(pathPoints[i], pathRotations[i], profilePoints[j]);
            }
        }

        int[] triangles;
        // Six indices per quad, so 3 rows by 3 columns give 4 quads and 24 indices.
        triangles = new int[(columCount - 1) * (rowCount - 1) * 6];

        int triIndex = 0;
        for (int i = 0; i < rowCount - 1; i++)
        {
            for (int j = 0; j < columCount - 1; j++, triIndex += 6)
            {
                int vertIndex1 = i * columCount + j;
                int vertIndex2 = vertIndex1 + 1;
                int vertIndex3 = (i + 1) * columCount + j;
                int vertIndex4 = vertIndex3 + 1;
                if (isClockwise)
                {
                    switch (triangleDir)
                    {
                        case TriangleDir.kLeftRight:
                            {
                                triangles[triIndex] = vertIndex1;
                                triangles[triIndex + 1] = vertIndex2;
                                triangles[triIndex + 2] = vertIndex3;
                                triangles[triIndex + 3] = vertIndex3;
                                triangles[triIndex + 4] = vertIndex2;
                                triangles[triIndex + 5] = vertIndex4;
                            }
                            break;

                        case TriangleDir.kRightLeft:
                            {
                                triangles[triIndex] = vertIndex1;
                                triangles[triIndex + 1] = vertIndex2;
                                triangles[triIndex + 2] = vertIndex4;
                                triangles[triIndex + 3] = vertIndex4;
                                triangles[triIndex + 4] = vertIndex3;
                                triangles[triIndex + 5] = vertIndex1;
                            }
                            break;
                    }
                }
                else
                {
                    switch (triangleDir)
                    {
                        case TriangleDir.kLeftRight:
                            {

                                triangles[triIndex] = vertIndex3;
                                triangles[triIndex + 1] = vertIndex2;
                                triangles[triIndex + 2] = vertIndex1;
                                triangles[triIndex + 3] = vertIndex4;
                                triangles[triIndex + 4] = vertIndex2;
                                triangles[triIndex + 5] = vertIndex3;
                            }
                            break;

                        case TriangleDir.kRightLeft:
                            {

                                // Triangles 1-4-2 and 1-3-4 split the quad along the diagonal from
                                // row i, column j to row i + 1, column j + 1.
                                triangles[triIndex] = vertIndex1;
                                triangles[triIndex + 1] = vertIndex4;
                                triangles[triIndex + 2] = vertIndex2;
                                triangles[triIndex + 3] = vertIndex1;
                                triangles[triIndex + 4] = vertIndex3;
                                triangles[triIndex + 5] = vertIndex4;
                            }
                            break;
                    }
                }
            }
        }

        Vector3[] normals;
        Vector3 normal;
        Plane plane = new Plane();
        normals = new Vector3[columCount * rowCount];

        // Each vertex normal is the normalized sum of the face normals of all triangles that use
        // it, found by scanning every triangle for each vertex. Plane.Set3Points orients each face
        // normal by winding order.
        for (int i = 0; i < normals.Length; i++)
        {
            normal = Vector3.zero;
            for (int j = 0; j < triangles.Length; j += 3)
            {
                if (triangles[j] == i || triangles[j + 1] == i || triangles[j + 2] == i)
                {
                    plane.Set3Points(verts[triangles[j]], verts[triangles[j + 1]], verts[triangles[j + 2]]);
                    normal += plane.normal;
                }
            }
            normals[i] = normal.normalized;
        }

        uvs = new Vector2[rowCount * columCount];

        // Cumulative path length per row, with v = distances[i] / total, so rows at 0, 3 and 4
        // units get v values of 0, 0.75 and 1; u is j / (columCount - 1).
        distances = new float[pathPoints.Length];
        for (int i = 1; i < pathPoints.Length; i++)
        {
            distances[i] = distances[i - 1] + Vector3.Distance(pathPoints[i], pathPoints[i - 1]);
        }

        for (int i = 0; i < rowCount; i++)
        {
            for (int j = 0; j < columCount; j++)
            {
                uvs[i * columCount + j] = new Vector2(j / (float)(columCount - 1), distances[i] / distances[distances.Length - 1]);
            }
        }

        colors = new Color[verts.Length];
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = Color.black;
        }

        // Clear comes before assigning so old triangles cannot index past a smaller new vertex
        // array, and vertices go in before triangles.
        mesh.Clear();
        mesh.vertices = verts;
        mesh.triangles = triangles;
        mesh.normals = normals;
        mesh.uv = uvs;
        mesh.colors = colors;
        mesh.Optimize();
    }

    /// <summary>
    /// Rotates the profile point by the path rotation and moves it to the path point. With no
    /// rotation, profile point (1, 0, 0) on path point (0, 0, 5) lands at (1, 0, 5).
    /// </summary>
    private Vector3 GetPos(Vector3 inPathPoint, Quaternion inPathRotation, Vector3 inProfilePoint)
    {
        return inPathPoint + inPathRotation * inProfilePoint;
    }
}
