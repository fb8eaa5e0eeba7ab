/*
 * Checks the spline code: sampling a straight spline into evenly spaced points and rotations, the
 * Bezier and Catmull-Rom helpers, and how a spline point's two handles follow its root and each
 * other when locked or unlocked. The Spline helper is also used by MeshTests to build rail and
 * birail paths and profiles.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SplineTests : EngineTest
{
    /// <summary>A spline through the given points, each facing the next.</summary>
    internal static NoSpline Spline(params Vector3[] positions)
    {
        NoSpline spline = Create<NoSpline>("Spline");
        // Every point gets the rotation looking from the first position to the last, whatever the
        // positions in between.
        Quaternion facing = Quaternion.LookRotation(positions[^1] - positions[0]);
        spline.points = positions.Select(p => new NoSplinePoint(spline, p, facing)).ToList();
        return spline;
    }

    [Fact]
    public void AStraightSplineGivesEvenlySpacedPointsFacingAlongIt()
    {
        NoSpline spline = Spline(Vector3.zero, new Vector3(4, 0, 0), new Vector3(10, 0, 0));
        // Five samples over the 10-unit spline fall every 2.5 units despite the uneven 4 and 6
        // spacing of the points. Each sample faces +x with its up along +y.
        NoSplineUtil.GetPointsAndRotations(spline, 5, out Vector3[] points, out Quaternion[] rotations);
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal(2.5f * i, points[i].x, 2);
            Assert.Equal(0f, points[i].y, 3);
            Assert.True(Vector3.Dot(rotations[i] * Vector3.forward, Vector3.right) > 0.999f);
            Assert.True(Vector3.Dot(rotations[i] * Vector3.up, Vector3.up) > 0.999f);
        }
        NoSplineUtil.GetPointsAndRotations(spline, 1, out points, out rotations);
        Assert.Equal(3, points.Length);

        // Distances are cumulative from the first point: 0, 4, 10.
        NoSplineUtil.GetSplinePointDistances(spline, out float[] distances);
        Assert.Equal(0f, distances[0]);
        Assert.Equal(4f, distances[1], 2);
        Assert.Equal(10f, distances[2], 2);
    }

    [Fact]
    public void BezierAndCatmullRomPassThroughTheirEnds()
    {
        Vector3[] handles = { Vector3.zero, new Vector3(0, 1, 0), new Vector3(1, 1, 0), new Vector3(1, 0, 0) };
        Assert.Equal(Vector3.zero, NoSplineUtil.GetPoint(handles, 0));
        Assert.Equal(new Vector3(1, 0, 0), NoSplineUtil.GetPoint(handles, 1));
        // At t 0.5 the cubic Bezier weights are 1/8, 3/8, 3/8, 1/8. That gives x = 3/8 + 1/8 = 0.5
        // and y = 3/8 + 3/8 = 0.75.
        Assert.Equal(new Vector3(0.5f, 0.75f, 0), NoSplineUtil.GetPoint(handles, 0.5f));
        // The tangent at t 0 comes back as the unit direction toward the second handle.
        Assert.Equal(new Vector3(0, 1, 0), NoSplineUtil.GetTangent(handles, 0));
        // Three samples include both ends, at t 0, 0.5 and 1.
        Assert.Equal(new[] { Vector3.zero, new Vector3(0.5f, 0.75f, 0), new Vector3(1, 0, 0) }, NoSplineUtil.GetPoints(handles, 3));
        // The three-point form at 0.5 weighs 1/4, 1/2, 1/4, so y is half of 1, which is 0.5.
        Assert.Equal(new Vector3(0.5f, 0.5f, 0), NoUtil.GetBezierPoint(Vector3.zero, new Vector3(0.5f, 1, 0), new Vector3(1, 0, 0), 0.5f));

        Vector3 p0 = new Vector3(-1, 0, 0), p1 = Vector3.zero, p2 = new Vector3(1, 1, 0), p3 = new Vector3(2, 1, 0);
        // Catmull-Rom runs from p1 at t 0 to p2 at t 1. NoUtil's version and the Vector2 overload
        // agree with it.
        Assert.Equal(p1, NoSplineUtil.GetCatmullRom(0, p0, p1, p2, p3));
        Assert.Equal(p2, NoSplineUtil.GetCatmullRom(1, p0, p1, p2, p3));
        Assert.Equal(NoUtil.GetCatmullRomPoint(p0, p1, p2, p3, 0.3f), NoSplineUtil.GetCatmullRom(0.3f, p0, p1, p2, p3));
        Assert.Equal((Vector2)p2, NoSplineUtil.GetCatmullRom(1, (Vector2)p0, (Vector2)p1, (Vector2)p2, (Vector2)p3));
    }

    [Fact]
    public void LockedHandlesStayOnOneLineThroughTheRootAndChangesAreReadOnce()
    {
        NoSpline spline = Spline(Vector3.zero, new Vector3(0, 0, 10));
        NoSplinePoint point = spline.points[0];
        // The handles start 2.5 units, a quarter of the 10-unit run, either side of the root along
        // its facing.
        Assert.Equal(new Vector3(0, 0, -2.5f), point.mHandle0.position);
        Assert.Equal(new Vector3(0, 0, 2.5f), point.mHandle1.position);
        // With nothing moved, UpdateMovement leaves isChanged false.
        point.UpdateMovement();
        Assert.False(spline.isChanged);

        point.mHandle0.position = new Vector3(2.5f, 0, 0);
        // With the handles locked, moving handle 0 to +x puts handle 1 opposite it at -x, at the
        // same length.
        point.UpdateMovement();
        Assert.Equal(new Vector3(-2.5f, 0, 0), point.mHandle1.position);
        // isChanged resets when read, so a second read gives false.
        Assert.True(spline.isChanged);
        Assert.False(spline.isChanged);

        // Moving the root carries the handles with it by the same offset.
        point.mRoot.position = new Vector3(0, 1, 0);
        point.UpdateMovement();
        Assert.Equal(new Vector3(2.5f, 1, 0), point.mHandle0.position);
        Assert.True(point.isChanged);

        // With the handles unlocked, moving handle 1 leaves handle 0 in place, and a root move
        // still carries handle 1 along.
        point.isHandlesLocked = false;
        point.mHandle1.position = new Vector3(0, 1, 1);
        point.UpdateMovement();
        Assert.Equal(new Vector3(2.5f, 1, 0), point.mHandle0.position);
        point.mRoot.position = new Vector3(0, 2, 0);
        point.UpdateMovement();
        Assert.Equal(new Vector3(0, 2, 1), point.mHandle1.position);

        point.mHandle1.position = new Vector3(1, 2, 2);
        // Locking again puts handle 1 opposite handle 0 and keeps handle 1's own length. Its
        // offset from the root (0,2,0) is (1,0,2), which has length sqrt(5), so it lands at
        // -sqrt(5) on x.
        point.isHandlesLocked = true;
        Assert.Equal(new Vector3(-Mathf.Sqrt(5), 2, 0), point.mHandle1.position);
        // The root's forward then points along -x, toward handle 1.
        point.UpdateForward(false);
        Assert.True(Vector3.Dot(point.mRoot.forward, Vector3.left) > 0.999f);

        // Unlocked handles follow the root by the same world step under a turned, scaled spline.
        spline.transform.localScale = new Vector3(2, 2, 2);
        spline.transform.rotation = Quaternion.Euler(0, 90, 0);
        point.UpdateMovement();
        point.isHandlesLocked = false;
        Vector3 handle0 = point.mHandle0.position;
        point.mRoot.position += new Vector3(1, 0, 0);
        point.UpdateMovement();
        Assert.True(Vector3.Distance(handle0 + new Vector3(1, 0, 0), point.mHandle0.position) < 1e-4f);
    }
}
