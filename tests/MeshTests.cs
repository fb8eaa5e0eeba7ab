/*
 * Builds each procedural mesh type and reads back its generated geometry. The types are a flat
 * grid plane in both triangle directions and facings, a rail that sweeps a profile curve along a
 * path, a birail that stretches a profile between two rails, and a smooth collider that samples a
 * plane's surface by UV. The sweep splines come from SplineTests.Spline, and the rail and birail
 * meshes are generated through their Build context menu rather than by running a frame.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MeshTests : EngineTest
{
    [Fact]
    public void APlaneIsAGridOfQuadsFacingUp()
    {
        // Three columns by two rows at 2-unit spacing give six vertices: the first row at z 2, the
        // second at z 0, and x running 0, 2, 4 in each.
        NoMeshPlane plane = NoMeshPlane.Create("Plane", 3, 2, 2f, NoMeshPlane.TriangleDir.kLeftRight);
        Mesh mesh = plane.GetComponent<MeshFilter>().sharedMesh;
        Assert.NotNull(plane.GetComponent<MeshRenderer>());
        Assert.Equal(new[] { new Vector3(0, 0, 2), new Vector3(2, 0, 2), new Vector3(4, 0, 2), Vector3.zero, new Vector3(2, 0, 0), new Vector3(4, 0, 0) }, mesh.vertices);
        // kLeftRight splits each quad along the diagonal from its top-right to its bottom-left
        // corner, e.g. 0,1,3 and 3,1,4 for the first quad.
        Assert.Equal(new[] { 0, 1, 3, 3, 1, 4, 1, 2, 4, 4, 2, 5 }, mesh.triangles);
        Assert.All(mesh.normals, n => Assert.Equal(Vector3.up, n));
        Assert.Equal(4f, plane.GetColumnX(2));
        // After SetUVScaleOneToOne, vertex 4 at x 2 on the 4-unit-wide plane has u 0.5, and its z
        // of 0 gives v 0.
        plane.SetUVScaleOneToOne();
        Assert.Equal(new Vector2(0.5f, 0), plane.uvs[4]);

        // kRightLeft cuts the quad along the other diagonal, and the false argument makes the
        // plane face down.
        NoMeshPlane flipped = NoMeshPlane.Create("Flipped", 2, 2, 1f, NoMeshPlane.TriangleDir.kRightLeft, false);
        Assert.Equal(new[] { 0, 3, 1, 0, 2, 3 }, flipped.mesh.triangles);
        Assert.All(flipped.mesh.normals, n => Assert.Equal(Vector3.down, n));

        // Built without Create's arguments, the plane generates its mesh on the next frame. 4
        // columns giving 8 vertices means the default row count is 2.
        var built = Create<NoMeshPlane>("Later");
        built.mColums = 4;
        Frames(1);
        Assert.Equal(8, built.mesh.vertexCount);
    }

    [Fact]
    public void ARailSweepsItsProfileAlongItsPath()
    {
        var rail = Create<NoMeshRail>("Rail");
        rail.mType = NoMeshRail.Type.kUserDefined;
        rail.mPathSpline = SplineTests.Spline(Vector3.zero, new Vector3(0, 0, 10));
        rail.mProfileSpline = SplineTests.Spline(new Vector3(-1, 0, 0), new Vector3(1, 0, 0));
        rail.mRows = 3;
        rail.mColums = 3;
        // Three rows along the path by three profile columns give 9 vertices and 2x2 quads, which
        // is 8 triangles or 24 indices.
        Engine.ContextMenu(rail, "Build");

        Mesh mesh = rail.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(9, mesh.vertexCount);
        Assert.Equal(24, mesh.triangles.Length);
        // Vertex 0 sits at the profile's start on the path's start, and vertex 8 sits at the
        // profile's end on the path's end.
        Assert.Equal(new Vector3(-1, 0, 0), mesh.vertices[0]);
        Assert.Equal(new Vector3(1, 0, 10), mesh.vertices[8]);
        // uv[5] is the last column of the middle row, so u runs across the profile and v along the
        // path.
        Assert.Equal(new Vector2(1, 0.5f), mesh.uv[5]);
        // A flat profile swept along z gives normals pointing straight up or down.
        Assert.All(mesh.normals, n => Assert.Equal(1f, Mathf.Abs(n.y), 3));
    }

    [Fact]
    public void ABirailSpansTheProfileBetweenItsTwoRails()
    {
        var birail = Create<NoMeshBirail>("Birail");
        birail.mType = NoMeshBirail.Type.kUserDefined;
        birail.mInsideSpline = SplineTests.Spline(Vector3.zero, new Vector3(0, 0, 10));
        birail.mOutsideSpline = SplineTests.Spline(new Vector3(4, 0, 0), new Vector3(4, 0, 10));
        birail.mProfileSpline = SplineTests.Spline(new Vector3(0, 0, 0), new Vector3(2, 0, 0));
        birail.mRows = 3;
        birail.mColums = 3;
        // The profile spans 2 units while the rails stand 4 apart. The vertices stay within x 0 to
        // 4 and touch both the inside rail's start and the outside rail's end.
        Engine.ContextMenu(birail, "Build");

        Mesh mesh = birail.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(9, mesh.vertexCount);
        Assert.Equal(24, mesh.triangles.Length);
        Assert.All(mesh.vertices, v => Assert.InRange(v.x, -0.01f, 4.01f));
        Assert.Contains(mesh.vertices, v => Vector3.Distance(v, Vector3.zero) < 0.01f);
        Assert.Contains(mesh.vertices, v => Vector3.Distance(v, new Vector3(4, 0, 10)) < 0.01f);

        // With 40 rows the even steps round past the rails' length; the last row still ends them.
        birail.mRows = 40;
        Engine.ContextMenu(birail, "Build");
        Assert.Contains(birail.GetComponent<MeshFilter>().sharedMesh.vertices, v => Vector3.Distance(v, new Vector3(4, 0, 10)) < 0.01f);
    }

    [Fact]
    public void ASmoothColliderFindsSurfacePointsByUV()
    {
        // A 5x5 plane at 1-unit spacing is 4 units on each side. It is moved to x 10 and given a
        // mesh collider that the smooth collider samples.
        NoMeshPlane plane = NoMeshPlane.Create("Ground", 5, 5, 1f, NoMeshPlane.TriangleDir.kLeftRight);
        plane.SetUVScaleOneToOne();
        plane.transform.position = new Vector3(10, 0, 0);
        plane.gameObject.AddComponent<MeshCollider>().sharedMesh = plane.mesh;
        var smooth = plane.gameObject.AddComponent<NoMeshSmoothCollider>();
        Engine.DrawGizmos();
        smooth.Init();

        // centerLineDis matches the plane's 4-unit side.
        Assert.Equal(4f, smooth.centerLineDis, 2);
        Vector3 middle = smooth.GetCatmullSurfacePos(new Vector2(0.5f, 0.5f));
        // UV (0.5, 0.5) maps to the plane's middle: x 10 plus 2, and z 2.
        Assert.Equal(new Vector3(12, 0, 2), middle);
        // A v of 2 is out of range, so GetSurfaceInfo clamps it to 0.999 in the request. The
        // reported position sits at the far edge, (11,0,4), where x is 10 plus 0.25 of the 4-unit
        // side.
        var info = new NoMeshSmoothCollider.SurfaceInfoRequest { mInUV = new Vector2(0.25f, 2f) };
        smooth.GetSurfaceInfo(ref info);
        Assert.True(info.mIsInfoFound);
        Assert.Equal(0.999f, info.mInUV.y);
        Assert.True(Vector3.Distance(new Vector3(11, 0, 4), info.mOutPos) < 0.01f);
        Assert.Equal(1f, Mathf.Abs(info.mOutUp.y), 3);
        // A slightly negative UV still yields an up vector along y.
        info = new NoMeshSmoothCollider.SurfaceInfoRequest { mInUV = new Vector2(-0.01f, -0.01f) };
        smooth.GetSurfaceInfo(ref info);
        Assert.Equal(1f, Mathf.Abs(info.mOutUp.y), 3);
    }
}
