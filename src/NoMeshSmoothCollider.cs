/*
 * Maps any UV in 0..1 to a smoothed world-space point on a MeshCollider's mesh, for meshes whose
 * UVs lay out a grid of quads, each split into two triangles. Init copies the mesh's UVs and
 * vertices, then pairs triangles into Quad records by matching UV values. It then groups those
 * quads into QuadStrips, one per row sharing a top V, with rows ordered by V and each row sorted
 * by U, and finally measures the centre line. GetCatmullSurfacePos finds the quad under a UV
 * through the strips and blends Catmull-Rom curves run along V and along U, and GetSurfaceInfo
 * builds position and axes from three such samples. Every query reads the cached arrays, so Init
 * must run first; in the editor OnDrawGizmos re-runs Init and raises HandleMeshChanged whenever
 * the collider's vertices change.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Init reads its mesh from this MeshCollider's sharedMesh, so the attribute guarantees the
/// component is present.
/// </summary>
[RequireComponent(typeof(MeshCollider))]
public class NoMeshSmoothCollider : MonoBehaviour
{
    /// Used to debug stuff.
    public bool mIsDebug = false;
    /// This is the distance of the center line of the mesh.
    public float centerLineDis
    {
        // Filled in by Init and kept in the serialized field, so it stays 0 until Init has run
        // with a mesh.
        get
        {
            return mCenterLineDis;
        }
    }
    /// distance of the center line. 
    [SerializeField]
    private float mCenterLineDis = 0;
    /// Cached quad data.
    [SerializeField]
    private Quad[] mQuads = null;
    /// Cached quad strip data.
    [SerializeField]
    private QuadStrip[] mQuadStrips = null;
    /// Cached reference to the transform.
    [SerializeField]
    private Transform mTransform = null;
    /// Cashed uv data.
    [SerializeField]
    private Vector2[] mUVs = null;
    /// Cached vert data.
    [SerializeField]
    private Vector3[] mVerts = null;

    /// Used to debug stuff
    public int mDebugU = 10;
    /// Used to debug stuff
    public int mDebugV = 100;

    /// This event is fired when you are eddting the mesh.
    public event OnAction HandleMeshChanged;
    /// I like to have event delegates with out framework.
    public delegate void OnAction();
    /// Used to request the surface information from a given uv position.
    public class SurfaceInfoRequest
    {
        /// If false, the surface info wasn't found.
        public bool mIsInfoFound;
        /// <summary>
        /// Input UV; GetSurfaceInfo clamps it in place to 0..0.999 on each axis, so the caller sees
        /// the clamped value afterwards.
        /// </summary>
        public Vector2 mInUV;
        /// <summary>
        /// World-space surface point at the clamped UV.
        /// </summary>
        public Vector3 mOutPos;
        /// <summary>
        /// Unit vector from mOutPos toward the sample taken 0.0001 further along V.
        /// </summary>
        public Vector3 mOutForward;
        /// <summary>
        /// World-space point of that +V sample.
        /// </summary>
        public Vector3 mOutForwardPos;
        /// <summary>
        /// Unit vector from mOutPos toward the sample taken 0.0001 further along U.
        /// </summary>
        public Vector3 mOutRight;
        /// <summary>
        /// World-space point of that +U sample.
        /// </summary>
        public Vector3 mOutRightPos;
        /// <summary>
        /// Normalized cross product of mOutForward and mOutRight.
        /// </summary>
        public Vector3 mOutUp;
    }
    /// For request the quad strip info.
    public class QuadStripInfoRequest
    {
        /// <summary>
        /// Input U along the strip's front edge; GetQuadStripInfo clamps it in place to the strip's
        /// U range.
        /// </summary>
        public float mInFrontU;
        /// <summary>
        /// Triangle number, meaning a triangle's offset in the mesh's triangle list divided by 3,
        /// compared against each quad's two stored triangle numbers.
        /// </summary>
        public int mInTriangle;
        /// <summary>
        /// World-space point at mInFrontU on the front (larger V) edge of the strip.
        /// </summary>
        public Vector3 mOutFrountUPos;
        /// <summary>
        /// World-space point at the same fraction along the strip's back (smaller V) edge.
        /// </summary>
        public Vector3 mOutBackUPos;
    }
    /// Used to cached quad data.
    [System.Serializable]
    private class Quad
    {
        /// <summary>
        /// Triangle numbers (offset in the triangle list divided by 3) of the two triangles that
        /// form this quad.
        /// </summary>
        public int mTriangleIndex0;
        public int mTriangleIndex1;
        /// <summary>
        /// Vertex indices into the mesh arrays; front means the larger UV y, back the smaller, left
        /// the smaller UV x, right the larger.
        /// </summary>
        public int mFrontLeftVertIndex;
        public int mFrontRightVertIndex;
        public int mBackLeftVertIndex;
        public int mBackRightVertIndex;
    }
    /// Used to cached quad strip data.
    [System.Serializable]
    private class QuadStrip
    {
        /// <summary>
        /// Indices into mQuads for one row, ordered left to right by the front-left vertex's UV x.
        /// </summary>
        public int[] mQuadIndexes;
    }

    /// Used for float tolerance checking.
    private const float kTolerance = 0.00001f;
    /// Cached last verts data. 
    private Vector3[] mLastVerts;

    /// Passed in a uv and returns the world space position.
    /// It will return a smooth surface verison of the position.
    /// The output world position is on the surface of the planet.
    public Vector3 GetCatmullSurfacePos(Vector2 inUV)
    {
        // u and v3 end up as the point's 0..1 fraction across the chosen quad in U and V; u2/u3
        // and v/v2 hold that quad's UV edges.
        float u = 0;
        float v = 0;
        float v2 = 0;
        float v3 = 0;
        float u2 = 0;
        float u3 = 0;
        // Left at 0 if no strip or quad test below succeeds, so such a UV falls back to strip 0 or
        // quad 0.
        int lQuadStrip = 0;
        int lQuad = 0;

        /// This is used to prevent fractional error.
        inUV.y = Mathf.Clamp(inUV.y, kTolerance, 0.99999f);
        // The upper bound lies below 1, so a UV of 1 becomes 0.99999 and still passes the strict
        // "front > uv" test against a top edge at 1.
        inUV.x = Mathf.Clamp(inUV.x, kTolerance, 0.99999f);

        /// Find the quad strip.
        for (int i = 0; i < mQuadStrips.Length; i++)
        {
            // Only each strip's first quad is tested, since all quads in a strip share the same
            // back and front V; the range is half-open, back <= v < front.
            if (mUVs[mQuads[mQuadStrips[i].mQuadIndexes[0]].mBackLeftVertIndex].y <= inUV.y &&
                mUVs[mQuads[mQuadStrips[i].mQuadIndexes[0]].mFrontLeftVertIndex].y > inUV.y)
            {
                lQuadStrip = i;
                break;
            }
        }

        /// Find the quad.
        for (int i = 0; i < mQuadStrips[lQuadStrip].mQuadIndexes.Length; i++)
        {
            // Half-open range on U, left <= u < right, so a U exactly on a shared edge picks the
            // quad to its right.
            if (mUVs[mQuads[mQuadStrips[lQuadStrip].mQuadIndexes[i]].mFrontLeftVertIndex].x <= inUV.x &&
                mUVs[mQuads[mQuadStrips[lQuadStrip].mQuadIndexes[i]].mFrontRightVertIndex].x > inUV.x)
            {
                lQuad = i;
                break;
            }
        }

        /// Here we find the neighboring quads.
        Quad lMidCatmullQuad2 = mQuads[mQuadStrips[lQuadStrip].mQuadIndexes[lQuad]];
        Quad lFrontCatmullQuad2;
        Quad lBackCatmullQuad2;
        // A missing neighbour is stored as the mid quad itself; the reference comparisons further
        // down read that as "extrapolate a phantom control point".
        if (lQuadStrip == 0)
        {
            lBackCatmullQuad2 = lMidCatmullQuad2;
            if (mQuadStrips.Length > 1)
                lFrontCatmullQuad2 = mQuads[mQuadStrips[lQuadStrip + 1].mQuadIndexes[lQuad]];
            else
                lFrontCatmullQuad2 = lMidCatmullQuad2;

        }
        else if (lQuadStrip == mQuadStrips.Length - 1)
        {
            // Top strip: no front neighbour, so front is the mid quad and only the strip below
            // supplies a back neighbour.
            lFrontCatmullQuad2 = lMidCatmullQuad2;
            if (mQuadStrips.Length > 1)
                lBackCatmullQuad2 = mQuads[mQuadStrips[lQuadStrip - 1].mQuadIndexes[lQuad]];
            else
                lBackCatmullQuad2 = lMidCatmullQuad2;
        }
        else if (mQuadStrips.Length >= 3)
        {
            // Interior strip: both neighbours exist, one row up and one row down.
            lFrontCatmullQuad2 = mQuads[mQuadStrips[lQuadStrip + 1].mQuadIndexes[lQuad]];
            lBackCatmullQuad2 = mQuads[mQuadStrips[lQuadStrip - 1].mQuadIndexes[lQuad]];
        }
        else
        {
            if (lQuadStrip == 0)
            {
                lFrontCatmullQuad2 = mQuads[mQuadStrips[lQuadStrip + 1].mQuadIndexes[lQuad]];
                lBackCatmullQuad2 = lMidCatmullQuad2;
            }
            else
            {
                lFrontCatmullQuad2 = lMidCatmullQuad2;
                lBackCatmullQuad2 = mQuads[mQuadStrips[lQuadStrip - 1].mQuadIndexes[lQuad]];
            }
        }

        /// Here we find the neighboring quads.
        Quad lLeftCatmullQuad2;
        Quad lRightCatmullQuad2;
        // First quad in the row has no left neighbour; the right one exists only if the row has
        // more than one quad.
        if (lQuad == 0)
        {
            lLeftCatmullQuad2 = lMidCatmullQuad2;
            if (mQuadStrips[lQuadStrip].mQuadIndexes.Length > 1)
                lRightCatmullQuad2 = mQuads[mQuadStrips[lQuadStrip].mQuadIndexes[lQuad + 1]];
            else
                lRightCatmullQuad2 = lMidCatmullQuad2;
        }
        else if (lQuad == mQuadStrips[lQuadStrip].mQuadIndexes.Length - 1)
        {
            // Last quad in the row has no right neighbour, so only the left one is looked up.
            lRightCatmullQuad2 = lMidCatmullQuad2;
            if (lQuad > 0)
                lLeftCatmullQuad2 = mQuads[mQuadStrips[lQuadStrip].mQuadIndexes[lQuad - 1]];
            else
                lLeftCatmullQuad2 = lMidCatmullQuad2;
        }
        else if (mQuadStrips[lQuadStrip].mQuadIndexes.Length >= 3)
        {
            // Interior quad: neighbours at lQuad - 1 and lQuad + 1 in the same strip.
            lLeftCatmullQuad2 = mQuads[mQuadStrips[lQuadStrip].mQuadIndexes[lQuad - 1]];
            lRightCatmullQuad2 = mQuads[mQuadStrips[lQuadStrip].mQuadIndexes[lQuad + 1]];
        }
        else
        {
            if (mQuadStrips[lQuadStrip].mQuadIndexes.Length == 2)
            {
                if (lQuad == 0)
                {
                    lLeftCatmullQuad2 = lMidCatmullQuad2;
                    lRightCatmullQuad2 = mQuads[mQuadStrips[lQuadStrip].mQuadIndexes[lQuad + 1]];
                }
                else
                {
                    lLeftCatmullQuad2 = mQuads[mQuadStrips[lQuadStrip].mQuadIndexes[lQuad - 1]];
                    lRightCatmullQuad2 = lMidCatmullQuad2;
                }
            }
            else
            {
                lLeftCatmullQuad2 = lMidCatmullQuad2;
                lRightCatmullQuad2 = lMidCatmullQuad2;
            }
        }


        // Outer control points, filled first for the two curves along V and then reused for the
        // two curves along U.
        Vector3 v_0;
        Vector3 v_1;
        Vector3 v_2;
        Vector3 v_3;

        /// Cacluate the catmull-rom point.
        if (lBackCatmullQuad2 == lMidCatmullQuad2)
        {
            // Phantom point made by reflecting the front corner through the back corner (2*back -
            // front), e.g. back (0,0,0) and front (0,0,1) give (0,0,-1), continuing the edge
            // straight past the boundary.
            v_0 = mVerts[lMidCatmullQuad2.mBackLeftVertIndex] + mVerts[lMidCatmullQuad2.mBackLeftVertIndex] - mVerts[lMidCatmullQuad2.mFrontLeftVertIndex];
            v_1 = mVerts[lMidCatmullQuad2.mBackRightVertIndex] + mVerts[lMidCatmullQuad2.mBackRightVertIndex] - mVerts[lMidCatmullQuad2.mFrontRightVertIndex];
        }
        else
        {
            // The back neighbour's back corners lie one row further down the same left and right
            // edges.
            v_0 = mVerts[lBackCatmullQuad2.mBackLeftVertIndex];
            v_1 = mVerts[lBackCatmullQuad2.mBackRightVertIndex];
        }

        if (lFrontCatmullQuad2 == lMidCatmullQuad2)
        {
            // Same reflection at the top boundary: 2*front - back on each side.
            v_2 = mVerts[lMidCatmullQuad2.mFrontLeftVertIndex] + mVerts[lMidCatmullQuad2.mFrontLeftVertIndex] - mVerts[lMidCatmullQuad2.mBackLeftVertIndex];
            v_3 = mVerts[lMidCatmullQuad2.mFrontRightVertIndex] + mVerts[lMidCatmullQuad2.mFrontRightVertIndex] - mVerts[lMidCatmullQuad2.mBackRightVertIndex];
        }
        else
        {
            // The front neighbour's front corners lie one row further up each edge.
            v_2 = mVerts[lFrontCatmullQuad2.mFrontLeftVertIndex];
            v_3 = mVerts[lFrontCatmullQuad2.mFrontRightVertIndex];
        }

        // Inner control points: the left edge runs BL to FL and the right edge runs BR to FR.
        Vector3 lCatPoint_0 = mVerts[lMidCatmullQuad2.mBackLeftVertIndex];
        Vector3 lCatPoint_1 = mVerts[lMidCatmullQuad2.mFrontLeftVertIndex];
        Vector3 lCatPoint_2 = mVerts[lMidCatmullQuad2.mBackRightVertIndex];
        Vector3 lCatPoint_3 = mVerts[lMidCatmullQuad2.mFrontRightVertIndex];

        v2 = mUVs[lMidCatmullQuad2.mFrontLeftVertIndex].y;
        v = mUVs[lMidCatmullQuad2.mBackLeftVertIndex].y;
        // Fraction through the quad in V, e.g. back 0.2, front 0.3 and uv.y 0.25 give 0.5.
        v3 = (inUV.y - v) / (v2 - v);

        u3 = mUVs[lMidCatmullQuad2.mFrontRightVertIndex].x;
        u2 = mUVs[lMidCatmullQuad2.mFrontLeftVertIndex].x;
        // Fraction through the quad in U, e.g. left 0.4, right 0.5 and uv.x 0.43 give 0.3.
        u = (inUV.x - u2) / (u3 - u2);

        // Curve along the quad's left edge, driven by v3 and shaped by the points beyond its back
        // and front.
        Vector3 lCatResult_0 = NoUtil.GetCatmullRomPoint(v_0, lCatPoint_0, lCatPoint_1, v_2, v3);
        // Matching curve along the right edge.
        Vector3 lCatResult_1 = NoUtil.GetCatmullRomPoint(v_1, lCatPoint_2, lCatPoint_3, v_3, v3);
        // Straight blend between the two edge curves, so this surface is curved along V but flat
        // across U.
        Vector3 lLerpCatVert = Vector3.Lerp(lCatResult_0, lCatResult_1, u);


        /// Cacluate the catmull-rom point.
        if (lLeftCatmullQuad2 == lMidCatmullQuad2)
        {
            // Phantom left points by reflection, 2*left - right on the front edge and on the back
            // edge.
            v_0 = mVerts[lMidCatmullQuad2.mFrontLeftVertIndex] + mVerts[lMidCatmullQuad2.mFrontLeftVertIndex] - mVerts[lMidCatmullQuad2.mFrontRightVertIndex];
            v_1 = mVerts[lMidCatmullQuad2.mBackLeftVertIndex] + mVerts[lMidCatmullQuad2.mBackLeftVertIndex] - mVerts[lMidCatmullQuad2.mBackRightVertIndex];
        }
        else
        {
            // The left neighbour's left corners lie one column further out on the same front and
            // back edges.
            v_0 = mVerts[lLeftCatmullQuad2.mFrontLeftVertIndex];
            v_1 = mVerts[lLeftCatmullQuad2.mBackLeftVertIndex];
        }

        if (lRightCatmullQuad2 == lMidCatmullQuad2)
        {
            // Phantom right points by reflection, 2*right - left on the front and back edges.
            v_2 = mVerts[lMidCatmullQuad2.mFrontRightVertIndex] + mVerts[lMidCatmullQuad2.mFrontRightVertIndex] - mVerts[lMidCatmullQuad2.mFrontLeftVertIndex];
            v_3 = mVerts[lMidCatmullQuad2.mBackRightVertIndex] + mVerts[lMidCatmullQuad2.mBackRightVertIndex] - mVerts[lMidCatmullQuad2.mBackLeftVertIndex];
        }
        else
        {
            // The right neighbour's right corners lie one column further out on the front and back
            // edges.
            v_2 = mVerts[lRightCatmullQuad2.mFrontRightVertIndex];
            v_3 = mVerts[lRightCatmullQuad2.mBackRightVertIndex];
        }

        // Inner points are reassigned to the front edge (FL to FR) and back edge (BL to BR);
        // lCatPoint_2/3 now hold BL/BR, which the bilinear patch below depends on.
        lCatPoint_0 = mVerts[lMidCatmullQuad2.mFrontLeftVertIndex];
        lCatPoint_1 = mVerts[lMidCatmullQuad2.mFrontRightVertIndex];
        lCatPoint_2 = mVerts[lMidCatmullQuad2.mBackLeftVertIndex];
        lCatPoint_3 = mVerts[lMidCatmullQuad2.mBackRightVertIndex];

        // Curve along the front edge driven by u; the next line runs the same along the back edge.
        lCatResult_0 = NoUtil.GetCatmullRomPoint(v_0, lCatPoint_0, lCatPoint_1, v_2, u);
        lCatResult_1 = NoUtil.GetCatmullRomPoint(v_1, lCatPoint_2, lCatPoint_3, v_3, u);

        // Straight blend from the back curve to the front curve by v3, so this surface is curved
        // across U but flat along V.
        Vector3 lMidCatmullVert = Vector3.Lerp(lCatResult_1, lCatResult_0, v3);

        // Plain bilinear patch of the four corners, e.g. u = 0 and v3 = 0 gives exactly BL. Both
        // blends above contain this flat part.
        Vector3 lLerpVert = Vector3.Lerp(
                                    Vector3.Lerp(lCatPoint_2, lCatPoint_3, u),
                                    Vector3.Lerp(lCatPoint_0, lCatPoint_1, u),
                                    v3);

        // Boolean-sum combination: the V-curved surface plus the U-curved surface's offset from
        // the flat patch, so bending in both directions is kept and the flat part is counted once.
        Vector3 lResultVert = lLerpCatVert + (lMidCatmullVert - lLerpVert);
        
        // mVerts are in mesh-local space; the transform cached by Init converts the result to
        // world space.
        return mTransform.TransformPoint(lResultVert);
    }

    /// Used to determine if two vlaues are equal within a tolerance.
    private bool GetIsEqual(float inA, float inB, float inTolerance)
    {
        // Strict comparison, e.g. 0.5 and 0.500005 differ by 5e-6 < 1e-5 and count as equal, while
        // a difference of exactly the tolerance does not.
        if (Mathf.Abs(inA - inB) < inTolerance)
            return true;

        return false;
    }

    /// Gets the info for a QuadStrip.
    public void GetQuadStripInfo(ref QuadStripInfoRequest inInfo)
    {
        // Parallel lists across the strip from left to right: U values taken from the front edge,
        // and vertex positions for the back and front edges.
        List<Vector2> lUVs = new List<Vector2>();
        List<Vector3> lBackVerts = new List<Vector3>();
        List<Vector3> lFrontVerts = new List<Vector3>();

        // Stays 0 when the triangle belongs to no quad, so strip 0 is used in that case.
        int lQuadStrip = 0;
        bool lIsFound = false;

        /// Find the quadstrip.
        for (int i = 0; i < mQuadStrips.Length; i++)
        {
            for (int j = 0; j < mQuadStrips[i].mQuadIndexes.Length; j++)
            {
                // Each quad stores both of its triangles, so either one identifies the strip.
                Quad lQuad = mQuads[mQuadStrips[i].mQuadIndexes[j]];
                if (lQuad.mTriangleIndex0 == inInfo.mInTriangle ||
                    lQuad.mTriangleIndex1 == inInfo.mInTriangle)
                {
                    lQuadStrip = i;
                    lIsFound = true;
                    break;
                }
            }

            if (lIsFound)
                break;
        }

        /// Populate the lists.
        lBackVerts.Add(mVerts[mQuads[mQuadStrips[lQuadStrip].mQuadIndexes[0]].mBackLeftVertIndex]);
        // The first quad contributes both its left and right corners.
        lBackVerts.Add(mVerts[mQuads[mQuadStrips[lQuadStrip].mQuadIndexes[0]].mBackRightVertIndex]);

        lFrontVerts.Add(mVerts[mQuads[mQuadStrips[lQuadStrip].mQuadIndexes[0]].mFrontLeftVertIndex]);
        lFrontVerts.Add(mVerts[mQuads[mQuadStrips[lQuadStrip].mQuadIndexes[0]].mFrontRightVertIndex]);

        // U values come from the front edge only and serve both edges, so the back edge is
        // interpolated with the front edge's U spacing.
        lUVs.Add(mUVs[mQuads[mQuadStrips[lQuadStrip].mQuadIndexes[0]].mFrontLeftVertIndex]);
        lUVs.Add(mUVs[mQuads[mQuadStrips[lQuadStrip].mQuadIndexes[0]].mFrontRightVertIndex]);

        /// Populate the lists
        for (int i = 1; i < mQuadStrips[lQuadStrip].mQuadIndexes.Length; i++)
        {
            // Each later quad adds only its right corner, because its left corner is the previous
            // quad's right one; n quads give n+1 points.
            lBackVerts.Add(mVerts[mQuads[mQuadStrips[lQuadStrip].mQuadIndexes[i]].mBackRightVertIndex]);

            lFrontVerts.Add(mVerts[mQuads[mQuadStrips[lQuadStrip].mQuadIndexes[i]].mFrontRightVertIndex]);

            lUVs.Add(mUVs[mQuads[mQuadStrips[lQuadStrip].mQuadIndexes[i]].mFrontRightVertIndex]);
        }

        /// Trim the U, just in case.
        inInfo.mInFrontU = Mathf.Clamp(inInfo.mInFrontU, lUVs[0].x, lUVs[lUVs.Count - 1].x);

        /// Find the nearest vert. 
        /// Store it and the vert to the right.
        /// Lerp them to find our point.
        for (int i = 1; i < lUVs.Count; i++)
        {
            // Closed interval and the first match wins, so a U on a shared point uses the earlier
            // segment with lerp 1. For example, U values 0, 0.25, 0.5 and U 0.3 give i = 2 and
            // lerp 0.2.
            if (inInfo.mInFrontU >= lUVs[i - 1].x &&
                inInfo.mInFrontU <= lUVs[i].x)
            {
                float lLerp = (inInfo.mInFrontU - lUVs[i - 1].x) / (lUVs[i].x - lUVs[i - 1].x);
                // Linear interpolation between world-space endpoints, not the Catmull-Rom curve;
                // for the affine TransformPoint this equals lerping locally and transforming
                // afterwards.
                inInfo.mOutFrountUPos = Vector3.Lerp(
                            mTransform.TransformPoint(lFrontVerts[i - 1]),
                            mTransform.TransformPoint(lFrontVerts[i]),
                            lLerp);

                inInfo.mOutBackUPos = Vector3.Lerp(
                            mTransform.TransformPoint(lBackVerts[i - 1]),
                            mTransform.TransformPoint(lBackVerts[i]),
                            lLerp);
                // Outputs are written only for the first matching segment.
                return;
            }
        }
    }

    /// Gets the surface info at a give U and V.
    public void GetSurfaceInfo(ref SurfaceInfoRequest inInfo)
    {
        // The upper clamp of 0.999 leaves room for the 0.0001 steps below: 0.999 + 0.0001 = 0.9991
        // stays under GetCatmullSurfacePos's own 0.99999 clamp. At 0 the step also clears that
        // method's lower clamp of 0.00001.
        inInfo.mInUV.x = Mathf.Clamp(inInfo.mInUV.x, 0, 0.999f);
        inInfo.mInUV.y = Mathf.Clamp(inInfo.mInUV.y, 0, 0.999f);

        // The offset samples step from the clamped UV, so they never land on the same point.
        Vector2 lOffsetUV = inInfo.mInUV;

        // Already in world space, as are both offset samples.
        inInfo.mOutPos = GetCatmullSurfacePos(inInfo.mInUV);
 
        /// Determin the forward.
        lOffsetUV.y += 0.0001f;
        // Forward points toward increasing V.
        Vector3 lForward = GetCatmullSurfacePos(lOffsetUV);
        inInfo.mOutForward = Vector3.Normalize(lForward - inInfo.mOutPos);
        inInfo.mOutForwardPos = lForward;

        /// Determin the right.
        lOffsetUV.y = inInfo.mInUV.y;
        // V is restored first, so the right sample differs from the base point only in U.
        lOffsetUV.x += 0.0001f;
        Vector3 lRight = GetCatmullSurfacePos(lOffsetUV);
        inInfo.mOutRight = Vector3.Normalize(lRight - inInfo.mOutPos);
        inInfo.mOutRightPos = lRight;

        /// Use the cross product to determine the up.
        inInfo.mOutUp = Vector3.Normalize(Vector3.Cross(inInfo.mOutForward, inInfo.mOutRight));

        /// The info was found.
        inInfo.mIsInfoFound = true;
    }

    /// Initialize the mesh.
    private void InitQuads(Mesh inMesh)
    {
        // Reused across both loops; lSearchTriStart is the triangle's offset into lTriangles
        // (triangle number times 3).
        bool lIsFound;
        float lLargestX;
        float lSmallestX;
        float lLargestY;
        float lSmallestY;
        int lSearchTriStart;
        int lPassedInTri;
        int lNumTriangles;

        /// The mesh information.
        int[] lTriangles = inMesh.triangles;

        // Quads found so far; this list is also what marks a triangle as already paired.
        List<Quad> lQuads = new List<Quad>();

        /// Calculate # of triangles.
        lNumTriangles = lTriangles.Length / 3;

        /// Iterate through all the triangles.
        Vector2[] lUV = inMesh.uv;
        // Every unpaired triangle is treated in turn as the root of a new quad.
        for (lPassedInTri = 0; lPassedInTri < lNumTriangles; lPassedInTri++)
        {
            lSearchTriStart = lPassedInTri * 3;

            /// See if this tri has already been used.
            lIsFound = false;
            // A triangle already paired as the partner of an earlier root is skipped, so each quad
            // is built once.
            for (int j = 0; j < lQuads.Count; j++)
            {
                if (lQuads[j].mTriangleIndex0 == lPassedInTri ||
                    lQuads[j].mTriangleIndex1 == lPassedInTri)
                {
                    lIsFound = true;
                    break;
                }
            }
            if (lIsFound)
                continue;

            /// First find the root triangle.
            Vector2 lUVA = lUV[lTriangles[lSearchTriStart + 0]];
            // Root triangle's three UVs; their bounding box decides which corner each vertex
            // belongs to.
            Vector2 lUVB = lUV[lTriangles[lSearchTriStart + 1]];
            Vector2 lUVC = lUV[lTriangles[lSearchTriStart + 2]];
            lLargestX = 0;
            lSmallestX = 1;
            lLargestY = 0;
            lSmallestY = 1;
            // Box extremes: largest y is the front edge, smallest y the back, smallest x the left,
            // largest x the right.
            lLargestX = Mathf.Max(new float[] { lUVA.x, lUVB.x, lUVC.x });
            lSmallestX = Mathf.Min(new float[] { lUVA.x, lUVB.x, lUVC.x });
            lLargestY = Mathf.Max(new float[] { lUVA.y, lUVB.y, lUVC.y });
            lSmallestY = Mathf.Min(new float[] { lUVA.y, lUVB.y, lUVC.y });

            /// Iterate through and find any other tri that may be connected.
            /// Its uvs all match the uvs of the root triangle.
            for (int j = 0; j < lNumTriangles; j++)
            {
                // Every other triangle is a partner candidate.
                lSearchTriStart = j * 3;

                // Skips the root itself.
                if (lSearchTriStart == lPassedInTri * 3)
                    continue;

                // A candidate matches when each of its UVs has an x equal to one of the root's x
                // values and a y equal to one of the root's y values. The other half of a grid
                // cell reuses the same two x and two y values and passes; a neighbouring cell has
                // an x or y outside that set.
                Vector2 lUVA2 = lUV[lTriangles[lSearchTriStart + 0]];
                Vector2 lUVB2 = lUV[lTriangles[lSearchTriStart + 1]];
                Vector2 lUVC2 = lUV[lTriangles[lSearchTriStart + 2]];

                /// A really cheap collision detection.
                if (GetIsEqual(lUVA2.x, lUVA.x, kTolerance) ||
                    GetIsEqual(lUVA2.x, lUVB.x, kTolerance) ||
                    GetIsEqual(lUVA2.x, lUVC.x, kTolerance))

                    if (GetIsEqual(lUVA2.y, lUVA.y, kTolerance) ||
                        GetIsEqual(lUVA2.y, lUVB.y, kTolerance) ||
                        GetIsEqual(lUVA2.y, lUVC.y, kTolerance))

                        if (GetIsEqual(lUVB2.x, lUVA.x, kTolerance) ||
                            GetIsEqual(lUVB2.x, lUVB.x, kTolerance) ||
                            GetIsEqual(lUVB2.x, lUVC.x, kTolerance))

                            if (GetIsEqual(lUVB2.y, lUVA.y, kTolerance) ||
                                    GetIsEqual(lUVB2.y, lUVB.y, kTolerance) ||
                                    GetIsEqual(lUVB2.y, lUVC.y, kTolerance))

                                if (GetIsEqual(lUVC2.x, lUVA.x, kTolerance) ||
                                    GetIsEqual(lUVC2.x, lUVB.x, kTolerance) ||
                                    GetIsEqual(lUVC2.x, lUVC.x, kTolerance))

                                    if (GetIsEqual(lUVC2.y, lUVA.y, kTolerance) ||
                                        GetIsEqual(lUVC2.y, lUVB.y, kTolerance) ||
                                        GetIsEqual(lUVC2.y, lUVC.y, kTolerance))
                                    {
                                        // Both triangles' vertices are sorted into the four
                                        // corners in the blocks below.
                                        Quad lQuad = new Quad();

                                        /// We store the two tris.
                                        lQuad.mTriangleIndex0 = lPassedInTri;
                                        // Triangle numbers, not offsets into lTriangles.
                                        lQuad.mTriangleIndex1 = j;

                                        /// Find the vert that corrsponds with
                                        /// each corner of the UV coord set.

                                        /// Find the quad corner of this vert.
                                        if (GetIsEqual(lUVA.x, lSmallestX, kTolerance)
                                            && GetIsEqual(lUVA.y, lLargestY, kTolerance))
                                        {
                                            // Example: root UVs (0.1,0.2), (0.2,0.2), (0.2,0.3)
                                            // give x 0.1..0.2 and y 0.2..0.3, making these
                                            // back-left, back-right and front-right. Front-left
                                            // then comes from the partner triangle.
                                            lQuad.mFrontLeftVertIndex = lTriangles[lPassedInTri * 3];
                                        }
                                        else if (GetIsEqual(lUVA.x, lLargestX, kTolerance)
                                            && GetIsEqual(lUVA.y, lLargestY, kTolerance))
                                        {
                                            lQuad.mFrontRightVertIndex = lTriangles[lPassedInTri * 3];
                                        }
                                        else
                                            if (GetIsEqual(lUVA.x, lSmallestX, kTolerance)
                                            && GetIsEqual(lUVA.y, lSmallestY, kTolerance))
                                        {
                                            lQuad.mBackLeftVertIndex = lTriangles[lPassedInTri * 3];
                                        }
                                        else if (GetIsEqual(lUVA.x, lLargestX, kTolerance)
                                           && GetIsEqual(lUVA.y, lSmallestY, kTolerance))
                                        {
                                            lQuad.mBackRightVertIndex = lTriangles[lPassedInTri * 3];
                                        }

                                        /// Find the quad corner of this vert.
                                        if (GetIsEqual(lUVB.x, lSmallestX, kTolerance)
                                            && GetIsEqual(lUVB.y, lLargestY, kTolerance))
                                        {
                                            lQuad.mFrontLeftVertIndex = lTriangles[lPassedInTri * 3 + 1];
                                        }
                                        else if (GetIsEqual(lUVB.x, lLargestX, kTolerance)
                                            && GetIsEqual(lUVB.y, lLargestY, kTolerance))
                                        {
                                            lQuad.mFrontRightVertIndex = lTriangles[lPassedInTri * 3 + 1];
                                        }
                                        else
                                              if (GetIsEqual(lUVB.x, lSmallestX, kTolerance)
                                            && GetIsEqual(lUVB.y, lSmallestY, kTolerance))
                                        {
                                            lQuad.mBackLeftVertIndex = lTriangles[lPassedInTri * 3 + 1];
                                        }
                                        else if (GetIsEqual(lUVB.x, lLargestX, kTolerance)
                                           && GetIsEqual(lUVB.y, lSmallestY, kTolerance))
                                        {
                                            lQuad.mBackRightVertIndex = lTriangles[lPassedInTri * 3 + 1];
                                        }


                                        /// Find the quad corner of this vert.
                                        if (GetIsEqual(lUVC.x, lSmallestX, kTolerance)
                                            && GetIsEqual(lUVC.y, lLargestY, kTolerance))
                                        {
                                            lQuad.mFrontLeftVertIndex = lTriangles[lPassedInTri * 3 + 2];
                                        }
                                        else if (GetIsEqual(lUVC.x, lLargestX, kTolerance)
                                            && GetIsEqual(lUVC.y, lLargestY, kTolerance))
                                        {
                                            lQuad.mFrontRightVertIndex = lTriangles[lPassedInTri * 3 + 2];
                                        }
                                        else
                                            if (GetIsEqual(lUVC.x, lSmallestX, kTolerance)
                                            && GetIsEqual(lUVC.y, lSmallestY, kTolerance))
                                        {
                                            lQuad.mBackLeftVertIndex = lTriangles[lPassedInTri * 3 + 2];
                                        }
                                        else if (GetIsEqual(lUVC.x, lLargestX, kTolerance)
                                           && GetIsEqual(lUVC.y, lSmallestY, kTolerance))
                                        {
                                            lQuad.mBackRightVertIndex = lTriangles[lPassedInTri * 3 + 2];
                                        }


                                        /// Find the quad corner of this vert.
                                        if (GetIsEqual(lUVA2.x, lSmallestX, kTolerance)
                                            && GetIsEqual(lUVA2.y, lLargestY, kTolerance))
                                        {
                                            // Partner vertices are assigned after the root's, so
                                            // where both triangles reach the same corner, the
                                            // partner's vertex index is the one kept.
                                            lQuad.mFrontLeftVertIndex = lTriangles[j * 3];
                                        }
                                        else if (GetIsEqual(lUVA2.x, lLargestX, kTolerance)
                                            && GetIsEqual(lUVA2.y, lLargestY, kTolerance))
                                        {
                                            lQuad.mFrontRightVertIndex = lTriangles[j * 3];
                                        }
                                        else
                                            if (GetIsEqual(lUVA2.x, lSmallestX, kTolerance)
                                            && GetIsEqual(lUVA2.y, lSmallestY, kTolerance))
                                        {
                                            lQuad.mBackLeftVertIndex = lTriangles[j * 3];
                                        }
                                        else if (GetIsEqual(lUVA2.x, lLargestX, kTolerance)
                                           && GetIsEqual(lUVA2.y, lSmallestY, kTolerance))
                                        {
                                            lQuad.mBackRightVertIndex = lTriangles[j * 3];
                                        }

                                        /// Find the quad corner of this vert.
                                        if (GetIsEqual(lUVB2.x, lSmallestX, kTolerance)
                                            && GetIsEqual(lUVB2.y, lLargestY, kTolerance))
                                        {
                                            lQuad.mFrontLeftVertIndex = lTriangles[j * 3 + 1];
                                        }
                                        else if (GetIsEqual(lUVB2.x, lLargestX, kTolerance)
                                            && GetIsEqual(lUVB2.y, lLargestY, kTolerance))
                                        {
                                            lQuad.mFrontRightVertIndex = lTriangles[j * 3 + 1];
                                        }
                                        else
                                              if (GetIsEqual(lUVB2.x, lSmallestX, kTolerance)
                                            && GetIsEqual(lUVB2.y, lSmallestY, kTolerance))
                                        {
                                            lQuad.mBackLeftVertIndex = lTriangles[j * 3 + 1];
                                        }
                                        else if (GetIsEqual(lUVB2.x, lLargestX, kTolerance)
                                           && GetIsEqual(lUVB2.y, lSmallestY, kTolerance))
                                        {
                                            lQuad.mBackRightVertIndex = lTriangles[j * 3 + 1];
                                        }


                                        /// Find the quad corner of this vert.
                                        if (GetIsEqual(lUVC2.x, lSmallestX, kTolerance)
                                            && GetIsEqual(lUVC2.y, lLargestY, kTolerance))
                                        {
                                            lQuad.mFrontLeftVertIndex = lTriangles[j * 3 + 2];
                                        }
                                        else if (GetIsEqual(lUVC2.x, lLargestX, kTolerance)
                                            && GetIsEqual(lUVC2.y, lLargestY, kTolerance))
                                        {
                                            lQuad.mFrontRightVertIndex = lTriangles[j * 3 + 2];
                                        }
                                        else
                                            if (GetIsEqual(lUVC2.x, lSmallestX, kTolerance)
                                            && GetIsEqual(lUVC2.y, lSmallestY, kTolerance))
                                        {
                                            lQuad.mBackLeftVertIndex = lTriangles[j * 3 + 2];
                                        }
                                        else if (GetIsEqual(lUVC2.x, lLargestX, kTolerance)
                                           && GetIsEqual(lUVC2.y, lSmallestY, kTolerance))
                                        {
                                            lQuad.mBackRightVertIndex = lTriangles[j * 3 + 2];
                                        }
                                        // Recorded under the root's triangle number; the partner's
                                        // number lets the skip check above pass over it later.
                                        lQuads.Add(lQuad);

                                        // Only the first matching candidate is paired with the
                                        // root.
                                        break;
                                    }
            }

        }

        // Triangles that found no partner produce no quad.
        mQuads = lQuads.ToArray();
    }

    /// Initialize the QuadStrips.
    private void InitQuadStrips(Mesh inMesh)
    {
        // Marks a V value (or a quad's U position) as already placed.
        bool lAlreadyUsed;

        /// All the uv sets.
        List<float> lUVIndexes = new List<float>();

        /// All the quad ids.
        List<int> lQuadIndexes = new List<int>();

        /// All the quad ids sorted.
        List<int> lQuadIndexesSorted = new List<int>();

        /// All the quad strips.
        List<QuadStrip> lQuadStrips = new List<QuadStrip>();

        /// Populating sorted data.
        Vector2[] lUV = inMesh.uv;
        // Collects the distinct UV y values across all vertices, keeping the first value seen
        // within tolerance.
        for (int i = 0; i < lUV.Length; i++)
        {
            /// looking for vertical positions.
            lAlreadyUsed = false;
            for (int j = 0; j < lUVIndexes.Count; j++)
            {
                // Linear scan with the same tolerance as the quad matching, so nearly equal y
                // values collapse into one row line.
                if (GetIsEqual(lUVIndexes[j], lUV[i].y, kTolerance))
                {
                    lAlreadyUsed = true;
                    break;
                }
            }
            if (!lAlreadyUsed)
            {
                // Appended unsorted; the list is sorted by value afterwards.
                lUVIndexes.Add(lUV[i].y);
            }
        }

        /// Yeah, I could have just done a for with a - 1,
        /// This is just for understanding and safty. haha.
        lUVIndexes.Sort();

        /// Lets find the quads that follow each cirlce. We are ignoring the first circle.
        for (int j = 1; j < lUVIndexes.Count; j++)
        {
            /// Stores the circle ids.
            lQuadIndexes.Clear();
            // Both lists are reused for each row.
            lQuadIndexesSorted.Clear();

            /// Find all the circles with the same diamter. within a tolanece.
            for (int i = 0; i < mQuads.Length; i++)
            {
                // Quads whose front (top) edge lies at this V form strip j-1. The smallest V is
                // skipped because no top edge sits there, e.g. V values 0, 0.5, 1 give two strips
                // with tops 0.5 and 1.
                if (GetIsEqual(lUV[mQuads[i].mFrontLeftVertIndex].y, lUVIndexes[j], kTolerance))
                {
                    lQuadIndexes.Add(i);
                }
            }

            /// Sort the diameters using the x axis, so they exist from left to right.
            lQuadIndexesSorted.Add(lQuadIndexes[0]);
            // Insertion sort on the front-left vertex's U, so each strip reads left to right.
            for (int i = 1; i < lQuadIndexes.Count; i++)
            {
                lAlreadyUsed = false;
                for (int k = 0; k < lQuadIndexesSorted.Count; k++)
                {
                    // Strict < inserts before the first larger U, so equal U values keep their
                    // discovery order.
                    if (lUV[mQuads[lQuadIndexes[i]].mFrontLeftVertIndex].x < lUV[mQuads[lQuadIndexesSorted[k]].mFrontLeftVertIndex].x)
                    {
                        lQuadIndexesSorted.Insert(k, lQuadIndexes[i]);
                        lAlreadyUsed = true;
                        break;
                    }
                }

                if (!lAlreadyUsed)
                {
                    // A U larger than all placed so far goes to the end.
                    lQuadIndexesSorted.Add(lQuadIndexes[i]);
                }
            }

            /// Add the quad strip.
            QuadStrip lQuadStrip = new QuadStrip();
            // Strips are added in ascending V, so strip index order runs bottom to top, which
            // GetCatmullSurfacePos's neighbour lookup relies on.
            lQuadStrip.mQuadIndexes = lQuadIndexesSorted.ToArray();
            lQuadStrips.Add(lQuadStrip);
        }

        // Replaces the cached strips entirely on each Init.
        mQuadStrips = lQuadStrips.ToArray();
    }

    /// Used to initialize everything.
    /// Useful to cache data while unit testing the mesh.
    [ContextMenu("Init")]
    public void Init()
    {
        // Uses the shared mesh, so the data matches whatever mesh the collider currently holds.
        Mesh lMesh = GetComponent<MeshCollider>().sharedMesh;
        // Without a mesh every cached array keeps its previous contents.
        if (lMesh == null)
            return;

        // Cached for the TransformPoint calls in the query methods.
        mTransform = transform;
        // Mesh.uv and Mesh.vertices return copies, so these arrays hold a snapshot taken at Init
        // time.
        mUVs = lMesh.uv;
        mVerts = lMesh.vertices;

        // InitQuads must run before InitQuadStrips, which indexes mQuads; both must finish before
        // GetCatmullSurfacePos is called below.
        InitQuads(lMesh);
        InitQuadStrips(lMesh);

        /// Find center line. Do it the stupid way.
        Vector2 lUV = new Vector2(0.5f, 0);
        // Starts at V 0, which GetCatmullSurfacePos clamps to 0.00001.
        Vector3 lStart = GetCatmullSurfacePos(lUV);
        // Reset so that repeated Init calls do not accumulate.
        mCenterLineDis = 0;
        // 100 steps of 0.01 in V at U 0.5; the sum of chord lengths approximates the centre line's
        // world-space length.
        for (int i = 1; i < 101; i++)
        {
            // The last step asks for V 1.0, which is clamped to 0.99999.
            lUV.y = i * 0.01f;
            Vector3 lEnd = GetCatmullSurfacePos(lUV);
            // Straight segment between consecutive samples, so finer steps would follow the curve
            // more closely.
            mCenterLineDis += Vector3.Distance(lStart, lEnd);
            lStart = lEnd;
        }
    }

    /// Debugs Stuff.
    void OnDrawGizmos()
    {
        /// Just drawing a sphere at the 0, 0 uv corrdinate to make sure it all works.
        /// Its helpful to update this when inturpolating the space around the 
        /// surface of the mesh.
        /// Skipped until Init has built the quad strips.
        if (mQuadStrips != null && mQuadStrips.Length > 0)
            Gizmos.DrawWireSphere(GetCatmullSurfacePos(new Vector2(0, 0)), 0.1f);

        /// This is just for unit testing in the editor.
        bool lIsFalse = false;
        // Null when no MeshCollider is present, which the next check covers.
        MeshCollider lCollider = GetComponent<MeshCollider>();
        // Change detection runs only in edit mode, never while playing.
        if (!Application.isPlaying && lCollider != null && lCollider.sharedMesh != null)
        {
            /// Here we check to make sure we edit the mesh.
            if (mLastVerts == null ||  mLastVerts.Length != lCollider.sharedMesh.vertices.Length)
            {
                // mLastVerts is not serialized, so it is null after a reload and the first gizmo
                // pass re-runs Init; a change in vertex count also forces it.
                lIsFalse = true;
            }
            else
            {
                // Compares vertex by vertex against the last snapshot; the first moved vertex is
                // enough.
                for (int i = 0; i < lCollider.sharedMesh.vertexCount; i++)
                {
                    // Exact Vector3 equality as defined by Unity's operator.
                    if (lCollider.sharedMesh.vertices[i] != mLastVerts[i])
                    {
                        lIsFalse = true;
                        break;
                    }
                }
            }

            if (lIsFalse)
            {
                // The snapshot is stored before Init so the next pass compares against these
                // positions.
                mLastVerts = lCollider.sharedMesh.vertices;
                // Rebuilds quads, strips and the centre line from the edited mesh.
                Init();
                // Listeners hear of the change only after Init has refreshed the cached data.
                if(HandleMeshChanged != null)
                    HandleMeshChanged();
            }
        }

        /// Used to debug the mesh.
        if (!mIsDebug)
            return;

        // Everything from here draws only when mIsDebug is set.
        Gizmos.color = Color.red;
        // Number of segments per row; 0 leaves the inner loop empty, so nothing is drawn.
        int lPasses = mDebugU;
        int lPassesV = mDebugV;
        // Step in U, e.g. mDebugU 10 gives 0.1 and segments 0-0.1 through 0.9-1.0.
        float lStep = 1.0f / lPasses;
        float lStepV = 1.0f / lPassesV;
        Vector2 lUV = new Vector2();
        // Inclusive bound, so mDebugV + 1 rows from V 0 up to V 1.
        for (int j = 0; j <= lPassesV; j++)
        {
            lUV.y = j * lStepV;
            for (int i = 1; i <= lPasses; i++)
            {
                // Start of the segment; the end sample follows at the next step.
                lUV.x = (i - 1) * lStep;
                Vector3 lPos = GetCatmullSurfacePos(lUV);

                lUV.x = (i) * lStep;
                Vector3 lPos2 = GetCatmullSurfacePos(lUV);

                // Interior points are drawn twice, as one segment's end and the next one's start.
                Gizmos.DrawWireSphere(lPos, 0.02f);
                Gizmos.DrawWireSphere(lPos2, 0.02f);

                // Straight chord between the two samples.
                Gizmos.DrawLine(lPos, lPos2);
            }
        }
    }
}
