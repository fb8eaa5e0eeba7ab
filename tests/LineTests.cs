/*
 * Checks a three-point line and the objects that travel on it. It covers the line's cumulative
 * distances, closest-point queries and rotation lookup, a point that moves along the line by
 * distance or by fraction and clamps at its ends, and a mover that advances the point every frame
 * and reacts at the end according to its repeat mode. Each test builds its own line with the Line
 * helper, so no test shares state with another.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LineTests : EngineTest
{
    /// <summary>
    /// Builds an L-shaped line that runs 3 units along x and then 4 units up y, so its cumulative
    /// distances are 0, 3 and 7. The first point keeps the identity rotation and the other two are
    /// turned 90 degrees about y.
    /// </summary>
    static NoLine Line()
    {
        NoLine line = Create<NoLine>("Line");
        line.points = new[] { new Vector3(0, 0, 0), new Vector3(3, 0, 0), new Vector3(3, 4, 0) };
        line.rotations = new[] { Quaternion.identity, Quaternion.Euler(0, 90, 0), Quaternion.Euler(0, 90, 0) };
        return line;
    }

    [Fact]
    public void ALineMeasuresDistancesFindsTheClosestPointAndRotatesAlongIt()
    {
        NoLine line = Line();
        Assert.Equal(new[] { 0f, 3f, 7f }, line.distances);
        Assert.Equal(7f, line.distance);

        // (1,1,0) projects onto the first segment at x 1, one unit from the start, so along is 1.
        Vector3 closest = NoLine.GetClosestPoint(line, new Vector3(1, 1, 0), out float along);
        Assert.Equal(new Vector3(1, 0, 0), closest);
        Assert.Equal(1f, along, 4);
        // (4,2,0) lies beside the second segment at height 2, so along is 3 for the first segment
        // plus 2 up the second, which makes 5.
        closest = NoLine.GetClosestPoint(line, new Vector3(4, 2, 0), out along);
        Assert.Equal(new Vector3(3, 2, 0), closest);
        Assert.Equal(5f, along, 4);
        // A query beyond the far end returns the last point rather than a point off the line.
        Assert.Equal(new Vector3(3, 4, 0), NoLine.GetClosestPoint(line, new Vector3(3, 9, 0)));

        Assert.Equal(Quaternion.identity, line.GetRotation(1.5f));
        // 1.5 is halfway along the first 3-unit segment. With the second argument set, the
        // rotation comes out at 45 degrees, halfway from identity to the 90-degree turn; without
        // it, the rotation stays identity.
        Assert.Equal(45f, line.GetRotation(1.5f, true).eulerAngles.y, 2);
        // A distance past the line's 7-unit length still yields identity.
        Assert.Equal(Quaternion.identity, line.GetRotation(8f));

        // Moving the line's transform +1 on x shifts its local points, so world (3,0,0) reads as
        // (2,0,0).
        line.transform.position = new Vector3(1, 0, 0);
        Assert.Equal(new Vector3(2, 0, 0), line.localPoints[1]);
    }

    [Fact]
    public void APointMovesAlongTheLineAndClampsAtItsEnds()
    {
        NoLine line = Line();
        NoLinePoint point = NoLinePoint.Create("Point", line);
        point.mIsOrientToLine = true;
        int moves = 0;
        point.HandleMove += () => moves++;

        // Five units along lands at (3,2,0) on the second segment, which is index 1 and 5/7 of the
        // total length. Because mIsOrientToLine is set, the transform takes the 90-degree yaw.
        point.TranslateAlongLine(5);
        Assert.Equal(new Vector3(3, 2, 0), point.pos);
        Assert.Equal(new Vector3(3, 2, 0), point.transform.position);
        Assert.Equal(1, point.index);
        Assert.Equal(5f / 7, point.mPercent, 4);
        Assert.Equal(new Vector3(1, 0, 0), point.dir);
        Assert.Equal(90f, point.transform.eulerAngles.y, 2);
        Assert.Equal(1, moves);

        // Ten more units would reach 15, past the 7-unit length, so the point clamps at the last
        // point (3,4,0).
        point.TranslateAlongLine(10);
        Assert.True(point.isAtEnd);
        Assert.Equal(new Vector3(3, 4, 0), point.pos);
        Assert.Equal(new Vector3(1, 0, 0), point.GetNormal(Vector3.forward));
        point.TranslateAlongLine(-20);
        Assert.True(point.isAtStart);
        // 3/7 of the 7-unit length is 3 units, which is the corner (3,0,0).
        point.TranslatePercentOfLine(3f / 7);
        Assert.Equal(new Vector3(3, 0, 0), point.pos);
        point.Reset();
        Assert.Equal(Vector3.zero, point.transform.position);
        // The count ends at 4 after five moving calls, so not every call raises HandleMove.
        Assert.Equal(4, moves);
    }

    [Fact]
    public void AMoverLoopsHoldsAndStopsWithItsEndEvents()
    {
        NoLine line = Line();
        var mover = Create<NoLinePointMover>("Mover");
        mover.mLinePoint.line = line;
        mover.mVel = 30;
        var ends = new List<float>();
        mover.HandleEndOfLine += () => ends.Add(-1);
        mover.HandleEndOfLineWithOverage += ends.Add;

        mover.mRepeat = NoLinePointMover.Repeat.kHold;
        Frames(6);
        // At 30 units per second each frame advances one unit, so 6 frames give distance 6.
        Assert.Equal(6f, mover.mLinePoint.distance, 3);
        Frames(1);
        // The seventh frame reaches the 7-unit end exactly. Both end events fire, the overage one
        // with 0, and kHold then becomes kStop.
        Assert.Equal(new[] { -1f, 0f }, ends);
        Assert.Equal(NoLinePointMover.Repeat.kStop, mover.mRepeat);
        Assert.True(mover.mLinePoint.isAtEnd);
        // While the mover is stopped at the end, further frames raise no more end events.
        Frames(3);
        Assert.Equal(2, ends.Count);

        mover.mLinePoint.Reset();
        mover.mVel = 25;
        mover.mRepeat = NoLinePointMover.Repeat.kHold;
        // At 25 per second each frame moves 25/30 of a unit, so nine frames make 7.5 and pass the
        // end with 0.5 left over.
        Frames(9);
        Assert.Equal(4, ends.Count);
        Assert.Equal(0.5f, ends[3], 4);

        mover.mRepeat = NoLinePointMover.Repeat.kLoop;
        // Switched to kLoop at the end, the next frame fires one more end event and restarts the
        // point, which then sits one 25/30 step from the start.
        Frames(1);
        Assert.Equal(5, ends.Count);
        Assert.Equal(25f / 30, mover.mLinePoint.distance, 3);
        // -60 per second is two units back per frame, which clamps at the start from 25/30.
        mover.mVel = -60;
        Frames(1);
        Assert.True(mover.mLinePoint.isAtStart);
        // The following frame fires an end event at the start and wraps to 5, which is 7 minus the
        // 2-unit step.
        Frames(1);
        Assert.Equal(6, ends.Count);
        Assert.Equal(5f, mover.mLinePoint.distance, 3);
    }
}
