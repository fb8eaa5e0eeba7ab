/*
 * Builds a mesh strip lofted between two rails by a profile curve. Each row takes a point and
 * rotation on the inside rail and one on the outside rail, places the profile at both, and blends
 * the two placements across the columns. The rails and profile are sampled from their line point
 * arrays, or in kUserDefined mode at mRows evenly spaced distances and mColums profile samples.
 * Build writes vertices, triangles, averaged face normals, distance-based UVs and black colors
 * into the filter's shared mesh. OnValidate and spline changes raise mIsRebuild, which
 * OnDrawGizmos consumes by calling Build.
 */
using UnityEngine;

public class NoMeshBirail : MonoBehaviour
{
    /// <summary>
    /// Chooses which diagonal splits each grid quad; Build fixes it to kRightLeft.
    /// </summary>
    private enum TriangleDir
    {
        kLeftRight,
        kRightLeft
    }

    /// <summary>
    /// kLinePoints uses the splines' precomputed line points one-to-one as rows and columns;
    /// kUserDefined resamples them to mRows by mColums.
    /// </summary>
    public enum Type
    {
        kLinePoints,
        kUserDefined
    }
    public Type mType = Type.kLinePoints;
    public NoSpline mInsideSpline;
    public NoSpline mOutsideSpline;
    public NoSpline mProfileSpline;

    /// <summary>
    /// Read only in kUserDefined mode. OnValidate keeps both at 3 or more, so the rail step of
    /// length / (mRows - 1) never divides by zero.
    /// </summary>
    public int mRows = 3;
    public int mColums = 3;
    public string mSavePath = "Assets/";

    /// <summary>
    /// Set by OnValidate and by spline changes. OnDrawGizmos clears it and rebuilds, so several
    /// changes between two gizmo passes cause only one Build.
    /// </summary>
    private bool mIsRebuild = false;

    /// <summary>
    /// Also runs from the component's context menu. Returns without touching the mesh when a spline
    /// is missing, when the rails' control point counts differ, or in kLinePoints mode when their
    /// line arrays differ in length, since row i pairs index i on both rails.
    /// </summary>
    [ContextMenu("Build")]
    private void Build()
    {
        if(mInsideSpline == null || mOutsideSpline == null || mProfileSpline == null)
        {
            return;
        }


        if (mInsideSpline.points.Count != mOutsideSpline.points.Count || mInsideSpline.points.Count < 2 && mOutsideSpline.points.Count < 2)
        {
            return;
        }

        if (mType == Type.kLinePoints && mInsideSpline.line.points.Length != mOutsideSpline.line.points.Length)
        {
            return;
        }

        // isClockwise and triangleDir are fixed here, so of the four winding cases below only the
        // counterclockwise kRightLeft one runs.
        bool isClockwise = false;
        int rowCount = 0;
        int columCount = 0;
        Quaternion[] pathRotations = null;
        Quaternion[] pathOutsideRotations = null;
        Quaternion[] profileRotations = null;
        Vector3[] profilePoints = null;
        Vector3 offsetInside = new Vector3();
        Vector3 offsetOutside = new Vector3();
        Vector3[] pathPoints = null;
        Vector3[] pathOutsidePoints = null;
        Vector2[] uvs = null;
        Color[] colors;
        float[] distances;

        TriangleDir triangleDir = TriangleDir.kRightLeft;

        switch (mType)
        {
            case Type.kLinePoints:
                rowCount = mInsideSpline.line.points.Length;
                columCount = mProfileSpline.line.points.Length;
                profilePoints = mProfileSpline.line.points;
                profileRotations = mProfileSpline.line.rotations;
                offsetInside = mProfileSpline.transform.position - mProfileSpline.line.points[mProfileSpline.line.points.Length - 1];
                pathPoints = mInsideSpline.line.points;
                pathRotations = mInsideSpline.line.rotations;
                offsetOutside = mProfileSpline.transform.position - mProfileSpline.line.points[0];
                pathOutsidePoints = mOutsideSpline.line.points;
                pathOutsideRotations = mOutsideSpline.line.rotations;
                break;
            case Type.kUserDefined:
                rowCount = mRows;
                columCount = mColums;
                // Samples columCount points along the profile; the rails are then resampled so
                // that row i on both rails comes from the same segment and ratio.
                NoSplineUtil.GetPointsAndRotations(mProfileSpline, columCount, out profilePoints, out profileRotations);
                GetUserDefinedRailPointsAndRotations(out pathOutsidePoints, out pathPoints, out pathOutsideRotations, out pathRotations);
                break;
        }

        // Applies in both modes: profilePoints[last] + offsetInside equals the profile transform's
        // position, and so does profilePoints[0] + offsetOutside, so each rail anchors the profile
        // at a different end.
        offsetInside = mProfileSpline.transform.position - profilePoints[profilePoints.Length - 1];
        offsetOutside = mProfileSpline.transform.position - profilePoints[0];

        // Ensures the object can render the mesh. An existing shared mesh is reused and rewritten
        // in place rather than replaced.
        if (gameObject.GetComponent<MeshRenderer>() == null)
        {
            gameObject.AddComponent<MeshRenderer>();
        }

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
        // Row-major grid: vertex (i, j) lives at i * columCount + j, with rows along the rails and
        // columns across the profile. For example, 4 rows by 3 columns give 12 vertices, and row
        // 2, column 1 is at index 7.
        verts = new Vector3[rowCount * columCount];

        for (int i = 0; i < rowCount; i++)
        {
            for (int j = 0; j < columCount; j++)
            {
                // Column j is the profile point placed on both rails and blended by j /
                // (columCount - 1), so column 0 is the outside placement and the last column is
                // the inside one.
                verts[i * columCount + j] = GetPos(pathPoints[i], pathOutsidePoints[i], pathRotations[i], pathOutsideRotations[i], profilePoints[j] + offsetInside, profilePoints[j] + offsetOutside, j, columCount);
            }
        }

        int[] triangles;
        // Two triangles, or six indices, per quad between adjacent rows and columns; 3 by 3 gives
        // 4 quads and 24 indices. Corners 1 and 2 sit on row i, corners 3 and 4 on row i + 1, with
        // 2 and 4 one column to the right.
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

                                // Splits the quad along the 1-4 diagonal into triangles 1-4-2 and
                                // 1-3-4.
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

        // Each vertex normal is the normalized sum of the unit normals of every triangle that uses
        // it. These are found by scanning the whole index array per vertex, so the cost grows with
        // vertices times triangles. Plane.Set3Points orients each normal by winding order, so the
        // triangle order above decides which side the normals face.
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

        // Cumulative length along the outside rail, one entry per row. For rows at 0, 2 and 5
        // units the entries are 0, 2 and 5, giving v values of 0, 0.4 and 1 below.
        distances = new float[pathOutsidePoints.Length];
        for (int i = 1; i < pathOutsidePoints.Length; i++)
        {
            distances[i] = distances[i - 1] + Vector3.Distance(pathOutsidePoints[i], pathOutsidePoints[i - 1]);
        }

        for (int i = 0; i < rowCount; i++)
        {
            for (int j = 0; j < columCount; j++)
            {
                // u runs from 0 to 1 across the profile columns. v runs from 0 to 1 along the
                // outside rail by distance rather than by row index, so unevenly spaced rows get
                // proportionally spaced v.
                uvs[i * columCount + j] = new Vector2(j / (float)(columCount - 1), distances[i] / distances[distances.Length - 1]);
            }
        }

        colors = new Color[verts.Length];
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = Color.black;
        }

        // Clear comes first so the old triangle indices cannot refer past a smaller new vertex
        // array, and vertices are set before triangles for the same reason. Optimize may then
        // reorder both vertex and index buffers.
        mesh.Clear();
        mesh.vertices = verts;
        mesh.triangles = triangles;
        mesh.normals = normals;
        mesh.uv = uvs;
        mesh.colors = colors;
        mesh.Optimize();
    }

    /// <summary>
    /// Places the profile point on each rail by rotating it with that rail's rotation and adding
    /// the rail point. It then interpolates from the outside placement to the inside one by t =
    /// index / (count - 1); with 5 columns, column 2 gets t = 0.5, halfway between the two.
    /// </summary>
    private Vector3 GetPos(Vector3 inInsidePoint, Vector3 inOutsidePoint, Quaternion inInsideRotation, Quaternion inOutsideRotation, Vector3 inInsideProfilePoint, Vector3 inOutsideProfilePoint, int inProfileIndex, int inProfileCount)
    {
        Vector3 insidePoint = inInsidePoint + inInsideRotation * inInsideProfilePoint;
        Vector3 outsidePoint = inOutsidePoint + inOutsideRotation * inOutsideProfilePoint;

        float t = inProfileIndex / (float)(inProfileCount - 1);
        return Vector3.Lerp(outsidePoint, insidePoint, t);
    }

    /// <summary>
    /// Resamples both rails at mRows rows, evenly spaced by distance. One shared distance table is
    /// used, so row i on each rail comes from the same segment and the same ratio.
    /// </summary>
    private void GetUserDefinedRailPointsAndRotations(out Vector3[] outOutsidePoints, out Vector3[] outInsidePoints, out Quaternion[] outOutsideRotations, out Quaternion[] outInsideRotations)
    {
        float currentDistance = 0;
        float stepDistance = 0;
        float linearRatio = 0;
        int beginIndex = 0;
        int endIndex = 0;
        outOutsideRotations = new Quaternion[mRows];
        outInsideRotations = new Quaternion[mRows];
        outOutsidePoints = new Vector3[mRows];
        outInsidePoints = new Vector3[mRows];
        float[] startPointDistances;
        float[] endPointDistances;

        // Per-control-point distances on each rail; the last entry is treated as the rail's
        // length.
        NoSplineUtil.GetSplinePointDistances(mOutsideSpline, out startPointDistances);
        NoSplineUtil.GetSplinePointDistances(mInsideSpline, out endPointDistances);
        // 将所有控制点之间的距离算出来，相加再除以2得到平均值
        float[] distances = new float[mOutsideSpline.points.Count];
        for (int i = 0; i < distances.Length; i++)
        {
            distances[i] = (startPointDistances[i] + endPointDistances[i]) * 0.5f;
        }
        // 这一段堤顶线的长度
        stepDistance = distances[distances.Length - 1] / (mRows - 1);
        // 沿着堤顶线均匀的距离去采点
        for (int i = 0; i < mRows; i ++)
        {
            // Capped at the rail length, which rounding can push the last row past.
            currentDistance = Mathf.Min(i * stepDistance, distances[distances.Length - 1]);
            // Finds the first control point whose averaged distance reaches currentDistance, and
            // the linear position within that segment. For example, distances 0, 4, 10 with mRows
            // 3 give a step of 5. Row 1 at 5 lands in segment 1 to 2 with ratio (5 - 4) / 6 ≈
            // 0.17, and row 2 at 10 ends that segment with ratio 1.
            for (int j = 1; j < distances.Length; j ++)
            {
                // Row 0 matches the first segment with a ratio of 0.
                if (currentDistance <= distances[j])
                {
                    beginIndex = j - 1;
                    endIndex = j;
                    linearRatio = (currentDistance - distances[j - 1]) / (distances[j] - distances[j - 1]);
                    break;
                }
            }
            
            NoSplinePoint beginPoint = mInsideSpline.points[beginIndex];
            NoSplinePoint endPoint = mInsideSpline.points[endIndex];
            // Segment runs from this control point's root and outgoing handle to the next point's
            // incoming handle and root. The distance ratio is passed directly as the segment
            // parameter.
            Vector3[] controlPoints = new Vector3[] { beginPoint.mRoot.position, beginPoint.mHandle1.position, endPoint.mHandle0.position, endPoint.mRoot.position };
            //点
            outInsidePoints[i] = NoSplineUtil.GetPoint(controlPoints, linearRatio);
            //旋转值
            outInsideRotations[i] = NoSplineUtil.GetRotation(controlPoints, linearRatio, NoSplineUtil.GetCatmullUp(mInsideSpline, beginIndex, linearRatio));

            // The outside rail reuses beginIndex, endIndex and linearRatio from the shared search,
            // which is why both rails need the same control point count.
            beginPoint = mOutsideSpline.points[beginIndex];
            endPoint = mOutsideSpline.points[endIndex];
            controlPoints = new Vector3[] { beginPoint.mRoot.position, beginPoint.mHandle1.position, endPoint.mHandle0.position, endPoint.mRoot.position };
            //点
            outOutsidePoints[i] = NoSplineUtil.GetPoint(controlPoints, linearRatio);
            //旋转值
            outOutsideRotations[i] = NoSplineUtil.GetRotation(controlPoints, linearRatio, NoSplineUtil.GetCatmullUp(mOutsideSpline, beginIndex, linearRatio));
        }
    }

    /// <summary>
    /// While not playing, a changed spline flags a rebuild. The flag itself is checked in every
    /// mode, and it is cleared before Build, so a Build that returns early still leaves it cleared.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (!Application.isPlaying)
        {
            if (mInsideSpline != null && mOutsideSpline != null && mProfileSpline != null)
            {
                if (mInsideSpline.isChanged || mOutsideSpline.isChanged || mProfileSpline.isChanged)
                {
                    mIsRebuild = true;
                }
            }
        }

        if (mIsRebuild)
        {
            mIsRebuild = false;
            Build();
        }
    }

    /// <summary>
    /// Any inspector edit queues a rebuild for the next gizmo pass; rows and columns are clamped to
    /// 3 or more.
    /// </summary>
    private void OnValidate()
    {
        mIsRebuild = true;
        if (mRows < 3)
        {
            mRows = 3;
        }

        if (mColums < 3)
        {
            mColums = 3;
        }
    }
}
