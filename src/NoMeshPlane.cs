/*
 * Generates a flat grid mesh on the XZ plane at y = 0, with mColums by mRows vertices spaced mSize
 * apart and row 0 at the far edge (largest z). It is built once: by Create when made from code, or
 * by Awake or Start on an existing object depending on mIsBuildOnAwake, with mIsBuilt preventing a
 * second build. InitMesh fills in vertices, triangles with selectable winding and diagonal, UVs,
 * tangents and black colors. Afterwards the verts and uvs properties and SetUVScale rewrite the
 * live mesh in place.
 */
using UnityEngine;

// This class is not really a standard primitive plane, but rather a grid
public class NoMeshPlane : MonoBehaviour
{
    public enum TriangleDir
    {
        kLeftRight,
        kRightLeft
    }

    public bool mIsBuildOnAwake = false;

    public int mColums = 0;
    public int mRows = 0;

    /// <summary>
    /// Set at the start of InitMesh so Awake and Start never build twice.
    /// </summary>
    private bool mIsBuilt;
    private Color[] mColors;

    private MeshFilter mMeshFilter;

    private Mesh mMesh; // the mesh we will use on the meshfilter

    private Vector2[] mUVs;

    private Vector3[] mVerts;

    public float mSize = 1.0f;

    public bool mIsClockwise = true;

    public Mesh mesh
    {
        get
        {
            return mMesh;
        }
    }

    public MeshFilter meshFilter
    {
        get
        {
            return mMeshFilter;
        }
    }

    public MeshRenderer meshRenderer
    {
        get
        {
            return this.GetComponent<MeshRenderer>();
        }
    }
    // gets the uvs
    public Vector2[] uvs
    {
        get
        {
            return mUVs;
        }
        // Writes through to mMesh, which exists only after InitMesh. GetColumnX and the grid
        // layout read the arrays as row-major with mRows * mColums entries.
        set
        {
            mUVs = value;
            mMesh.uv = value;
        }
    }

    // gets the verts
    public Vector3[] verts
    {
        get
        {
            return mVerts;
        }
        // Same precondition as uvs: mMesh must already exist, so this only works after InitMesh.
        set
        {
            mVerts = value;
            mMesh.vertices = mVerts;
        }
    }

    public TriangleDir mDir = TriangleDir.kRightLeft;

    // option to create a plane from scratch
    public static NoMeshPlane Create(string inName, int inColumns, int inRows, float inQuadSize, TriangleDir inTriangleDir, bool inIsClockwise = true)
    {
        GameObject go = new GameObject(inName);
        NoMeshPlane plane = go.AddComponent<NoMeshPlane>();
        plane.mIsClockwise = inIsClockwise;
        plane.mColums = inColumns;
        plane.mRows = inRows;
        plane.mSize = inQuadSize;
        plane.mDir = inTriangleDir;
        plane.InitMesh();

        plane.gameObject.name = inName;
        return plane;
    }

    /// <summary>
    /// Objects placed in a scene build here when mIsBuildOnAwake is set, and otherwise in Start.
    /// </summary>
    private void Awake()
    {
        if (mIsBuildOnAwake && !mIsBuilt)
        {
            InitMesh();
        }
    }

    private void Start()
    {
        if (!mIsBuildOnAwake && !mIsBuilt)
        {
            InitMesh();
        }
    }

    /// <summary>
    /// Returns the x of the given column, taken from row 0. Every row shares the same x per column,
    /// so with mSize 2, column 3 gives 6 until verts is replaced.
    /// </summary>
    public float GetColumnX(int inColumnIndex)
    {
        return mVerts[GetVertIndex(0, inColumnIndex, mColums)].x;
    }

    /// <summary>
    /// Row-major index: row 2, column 1 of a 4-column grid is 2 * 4 + 1 = 9.
    /// </summary>
    public static int GetVertIndex(int inRow, int inColumn, int inColumnCount)
    {
        return inRow * inColumnCount + inColumn;
    }

    /// <summary>
    /// Always makes a new Mesh and assigns it through MeshFilter.mesh, so each call replaces the
    /// previous mesh rather than editing it.
    /// </summary>
    void InitMesh()
    {
        mIsBuilt = true;
        if (this.gameObject.GetComponent<MeshRenderer>() == null)
        {
            this.gameObject.AddComponent<MeshRenderer>();
        }

        if (this.gameObject.GetComponent<MeshFilter>() == null)
        {
            mMeshFilter = this.gameObject.AddComponent<MeshFilter>();
        }
        else
        {
            mMeshFilter = this.gameObject.GetComponent<MeshFilter>();
        }

        mMesh = new Mesh();
        mMeshFilter.mesh = mMesh;

        // At least two vertices each way guarantees at least one quad; the 65535 check below sees
        // these clamped counts.
        if (mColums < 2)
        {
            mColums = 2;
        }

        if (mRows < 2)
        {
            mRows = 2;
        }

        Vector3[] verts;
        verts = new Vector3[mRows * mColums];
        // More vertices than a 16-bit index can address need 32-bit indices, and the format is set
        // before the vertices are assigned.
        if (verts.Length > 65535)
        {
            mMesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
        }


        for (int i = 0; i < mRows; i++)
        {
            for (int j = 0; j < mColums; j++)
            {
                // Row i sits at z = (mRows - i - 1) * mSize, so row 0 is farthest away; with 3
                // rows and mSize 1, the rows lie at z 2, 1 and 0.
                verts[i * mColums + j] = new Vector3(j * mSize,
                0,
                (mRows - i - 1) * mSize);
            }
        }

        mMesh.vertices = verts;
        mVerts = verts;

        // create triangles
        int[] triangles = new int[(mColums - 1) * (mRows - 1) * 6];

        int triIndex = 0;
        for (int i = 0; i < mRows - 1; i++)
        {
            for (int j = 0; j < mColums - 1; j++, triIndex += 6)
            {
                // Quad corners: 1 and 2 are on row i, 3 and 4 on row i + 1, with 2 and 4 one
                // column to the right. mIsClockwise picks the winding and mDir picks the diagonal.
                int vertIndex1 = i * mColums + j;
                int vertIndex2 = vertIndex1 + 1;
                int vertIndex3 = (i + 1) * mColums + j;
                int vertIndex4 = vertIndex3 + 1;
                if (mIsClockwise)
                {
                    switch (mDir)
                    {
                        case TriangleDir.kLeftRight:
                            {
                                //左下角三角形
                                triangles[triIndex] = vertIndex1;
                                triangles[triIndex + 1] = vertIndex2;
                                triangles[triIndex + 2] = vertIndex3;
                                //右上角三角
                                triangles[triIndex + 3] = vertIndex3;
                                triangles[triIndex + 4] = vertIndex2;
                                triangles[triIndex + 5] = vertIndex4;
                            }
                            break;

                        case TriangleDir.kRightLeft:
                            {
                                //左上角
                                triangles[triIndex] = vertIndex1;
                                triangles[triIndex + 1] = vertIndex2;
                                triangles[triIndex + 2] = vertIndex4;
                                //右下角
                                triangles[triIndex + 3] = vertIndex4;
                                triangles[triIndex + 4] = vertIndex3;
                                triangles[triIndex + 5] = vertIndex1;
                            }
                            break;
                    }
                }
                else
                {
                    switch (mDir)
                    {
                        case TriangleDir.kLeftRight:
                            {
                                //左下角三角形
                                triangles[triIndex] = vertIndex3;
                                triangles[triIndex + 1] = vertIndex2;
                                triangles[triIndex + 2] = vertIndex1;
                                //右上角三角形
                                triangles[triIndex + 3] = vertIndex4;
                                triangles[triIndex + 4] = vertIndex2;
                                triangles[triIndex + 5] = vertIndex3;
                            }
                            break;

                        case TriangleDir.kRightLeft:
                            {
                                //左上角三角形
                                triangles[triIndex] = vertIndex1;
                                triangles[triIndex + 1] = vertIndex4;
                                triangles[triIndex + 2] = vertIndex2;
                                //右下角三角形
                                triangles[triIndex + 3] = vertIndex1;
                                triangles[triIndex + 4] = vertIndex3;
                                triangles[triIndex + 5] = vertIndex4;
                            }
                            break;
                    }
                }
            }
        }

        mMesh.triangles = triangles;

        // Tiles UVs once per quad, with u equal to the column and v equal to 1 minus the row, so
        // with 3 rows v runs 1, 0, -1.
        SetUVScale(1, 1);

        Vector3[] normals = new Vector3[mColums * mRows];
        for (int i = 0; i < normals.Length; i++)
        {
            normals[i] = new Vector3(0, 1, 0);
        }

        //config as monochrome to use channels later if desired
        mColors = new Color[mVerts.Length];
        for (int i = 0; i < mColors.Length; i++)
        {
            mColors[i] = Color.black;
        }

        // Each tangent points along +X, the direction in which u grows, with w = 1 as the
        // bitangent sign.
        Vector4[] tangents = new Vector4[mRows * mColums];
        for (int i = 0; i < tangents.Length; i++)
        {
            tangents[i] = new Vector4(1, 0, 0, 1);
        }

        mMesh.tangents = tangents;

        mMesh.colors = mColors;

        mMesh.normals = normals;

        // Recomputes normals from the triangles, replacing the constant up normals assigned just
        // above.
        mMesh.RecalculateNormals();
        // Reorders the triangles only: the uvs and verts setters and SetUVScale write the vertices
        // in row and column order.
        mMesh.OptimizeIndexBuffers();
    }

    /// <summary>
    /// Stretches the UVs once over the whole grid. With 5 columns the u scale is 0.25, so u runs 0
    /// to 1; with 3 rows v runs from 1 down to 0.
    /// </summary>
    public void SetUVScaleOneToOne()
    {
        SetUVScale(1.0f / (mColums - 1), 1.0f / (mRows - 1));
    }

    /// <summary>
    /// Rebuilds and reassigns every UV from its row and column. It needs mMesh, so it only works
    /// after InitMesh.
    /// </summary>
    public void SetUVScale(float inUScale, float inVScale)
    {
        Vector2[] uvs = new Vector2[mRows * mColums];

        int index;
        for (int i = 0; i < mRows; i++)
        {
            for (int j = 0; j < mColums; j++)
            {
                index = GetVertIndex(i, j, mColums);
                uvs[index] = new Vector2(j * inUScale, 1 - (i * inVScale));
            }
        }

        mMesh.uv = uvs;
        mUVs = uvs;
    }
}
