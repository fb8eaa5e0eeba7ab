/*
 * Checks helpers for maths, time, geometry, colour, text, texture stamping, shaking, scene
 * loading, VR clicks and debug drawing, mostly with small inputs whose answers can be worked out
 * by hand. Some tests build GameObjects, a camera and an event system. Others check what was
 * logged or what Gizmos recorded.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class UtilTests : EngineTest
{
    [Fact]
    public void ADeckDrawsByWeightWithoutRepeatsUntilItIsShuffled()
    {
        // Card 1 has probability 0, so the first two draws are 0 and 2 in some order, leaving one
        // card active and two drawn.
        var deck = new NoMathDeck(3);
        deck.SetProbability(1, 0f);
        var drawn = new List<int> { deck.GetCard(), deck.GetCard() };
        Assert.Equal(new[] { 0, 2 }, drawn.OrderBy(i => i));
        Assert.Equal(1, deck.activeCards);
        Assert.Equal(2, deck.inactiveCards);
        Assert.Equal(1, deck.GetCard());
        // The fourth draw finds no active card, shuffles the deck and draws one, so one card is
        // out.
        deck.GetCard();
        Assert.Equal(1, deck.inactiveCards);

        var weighted = new NoMathDeck();
        weighted.AddCard(1);
        weighted.AddCards(2, 0);
        weighted.RemoveCard(2);
        // All 20 draws return card 0 and two cards stay active, so GetCard(false) leaves the drawn
        // card in the deck.
        Assert.All(Enumerable.Range(0, 20), _ => Assert.Equal(0, weighted.GetCard(false)));
        Assert.Equal(2, weighted.activeCards);
    }

    [Fact]
    public void ARangeKeepsItsValueBetweenItsBounds()
    {
        // Values are clamped into the bounds: 9 becomes 5.7. Moving a bound clamps the held value
        // again, 5.7 down to 4 and 1.9 up to 3.
        var range = new NoMathRange(1.9f, 5.7f) { value = 9 };
        Assert.Equal(5.7f, range.value);
        range.max = 4;
        Assert.Equal(4, range.value);
        range.value = -1;
        Assert.Equal(1.9f, range.value);
        range.min = 3;
        Assert.Equal(3, range.value);
        // With bounds 3 and 4, distance is 1, random floats stay inside, and random ints are
        // always 3.
        Assert.Equal(1, range.distance);
        for (int i = 0; i < 20; i++)
        {
            Assert.InRange(range.GetRandomFloat(), 3f, 4f);
            Assert.Equal(3, range.GetRandomInt());
        }
    }

    [Fact]
    public void TimeSplitsIntoUnitsAndBack()
    {
        // 3725.3 s = 3600 + 120 + 5 + 0.3, which is 1 h, 2 min, 5 s and 3 tenths. GetFloat
        // rebuilds it to within two decimals.
        NoUtilTime time = NoUtilTime.GetTime(3725.3f);
        Assert.Equal((1, 2, 5, 3), (time.mHours, time.mMinutes, time.mSeconds, time.mTenths));
        Assert.Equal(3725.3f, NoUtilTime.GetFloat(new NoUtilTime(1, 2, 5, 3, 0, 0)), 2);
        NoUtilTime.Log(time);
        Assert.Contains("H:1  |  M:2  |  S:5  |  T:3", log);
    }

    [Fact]
    public void GeometryHelpersProjectIntersectAndMeasure()
    {
        Assert.Equal(new Vector3(4, 0, 0), NoUtil.GetClosestPointOnLine(Vector3.zero, new Vector3(10, 0, 0), new Vector3(4, 3, 0)));
        // A point behind the segment's start gives the start itself, so the projection stays on
        // the segment.
        Assert.Equal(Vector3.zero, NoUtil.GetClosestPointOnLine(Vector3.zero, new Vector3(10, 0, 0), new Vector3(-2, 1, 0)));
        // The x axis and a z-parallel line through (0, 1, 5) are closest at the origin and at (0,
        // 1, 0). Parallel lines return false.
        Assert.True(NoUtil.GetClosestPointsOnTwoLines(out Vector3 a, out Vector3 b, Vector3.zero, Vector3.right, new Vector3(0, 1, 5), Vector3.forward));
        Assert.Equal(Vector3.zero, a);
        Assert.Equal(new Vector3(0, 1, 0), b);
        Assert.False(NoUtil.GetClosestPointsOnTwoLines(out a, out b, Vector3.zero, Vector3.right, Vector3.up, Vector3.right));
        Assert.Equal(0.5f, NoUtil.GetArea2DTriangle(new Vector2(1, 0), new Vector2(0, 1), Vector2.zero));
        Transform from = new GameObject("From").transform, to = new GameObject("To").transform;
        from.position = new Vector3(10, 0, 0);
        to.position = new Vector3(10, 5, 0);
        Assert.Equal(90f, NoUtil.GetAngleBetweenTwoPoints(from, to), 3);
        Assert.Equal(1, NoUtil.GetSide(Vector3.forward, Vector3.zero, Vector3.left, Vector3.up) * -1);
        Assert.Equal(new Vector3(3, 2, 0), NoUtil.GetGroundSlideVelocity(Vector3.up, new Vector3(3, -2, 0), 1));
        Assert.Equal(Vector3.zero, NoUtil.GetCollisionVelocity(1, 1, 1, 1, Vector3.right, Vector3.zero));
        Assert.Equal(new Vector3(1.5f, 0, 0), NoUtil.GetPointAlongLine(new[] { Vector3.zero, Vector3.right, new Vector3(2, 0, 0) }, 1.5f));
        // Vector3 == compares within a small tolerance, so rounding in the rotation still passes.
        Assert.True(NoUtil.RotateVector(90, Vector3.right, Vector3.up) == new Vector3(0, 0, -1));
        Assert.Equal(4, NoUtil.GetOrthoCamSizeForConstantWidth(0.5f, 5, 0.625f));
        // GetMask(3) gives 8, which is 1 << 3, and GetRandomIndexes(4) returns 0 to 3 in some
        // order.
        Assert.Equal(8, NoUtil.GetMask(3));
        Assert.Equal(new[] { 0, 1, 2, 3 }, NoUtil.GetRandomIndexes(4).OrderBy(i => i));

        var mesh = NoMeshPlane.Create("Plane", 2, 2, 2, NoMeshPlane.TriangleDir.kLeftRight);
        mesh.SetUVScaleOneToOne();
        // The middle of the UV range on this 2 by 2 plane maps to world (1, 0, 1).
        Assert.Equal(new Vector3(1, 0, 1), NoUtil.GetUVWorldPos(mesh.mesh, mesh.transform, 0.5f, 0.5f));
    }

    [Fact]
    public void ColourAndStringHelpersFormatAsTheySay()
    {
        Assert.Equal(new Color(1, 128 / 255f, 0, 1), NoUtil.GetColor(255, 128, 0, 255));
        // A position across three colours blends between neighbours: 0.25 is halfway from red to
        // green, 0.75 is halfway from green to blue, and 1.2 stays on blue.
        Assert.Equal(new Color(0.5f, 0.5f, 0, 1), NoUtil.GetColor(new[] { Color.red, Color.green, Color.blue }, 0.25f));
        Assert.Equal(new Color(0, 0.5f, 0.5f, 1), NoUtil.GetColor(new[] { Color.red, Color.green, Color.blue }, 0.75f));
        Assert.Equal(Color.blue, NoUtil.GetColor(new[] { Color.red, Color.green, Color.blue }, 1.2f));
        Assert.Equal("1,234,567", NoUtil.GetComaSeperatedValue("1234567"));
        Assert.Equal("3.14", NoUtil.GetFloatString(3.14159f, 2));
        Assert.Equal(new[] { "1st", "2nd", "3rd", "11th" }, new[] { 1, 2, 3, 11 }.Select(NoUtil.GetPlaceString));
        var pixels = new Color[4];
        var stamp = new[] { new Color(1, 0, 0, 0.5f), new Color(1, 0, 0, 0.5f) };
        // On a clear 2 by 2 buffer, the half-transparent red stamp gives (0.5, 0, 0, 0.5) at index
        // 3 and leaves index 2 clear.
        NoUtil.StampTextureColors(ref pixels, 2, 2, ref stamp, 2, 1, 1, 1);
        Assert.Equal(new Color(0.5f, 0, 0, 0.5f), pixels[3]);
        Assert.Equal(Color.clear, pixels[2]);
        var wide = new Color[8];
        var square = new[] { Color.red, Color.green, Color.blue, Color.white };
        NoUtil.StampTextureColors(ref wide, 4, 2, ref square, 2, 2, 3, 0);
        // Indexes 3 and 7 are column 3 of rows 0 and 1 in a 4-wide buffer, and they receive the
        // stamp's first column, red and blue.
        Assert.Equal(new[] { Color.red, Color.blue }, new[] { wide[3], wide[7] });
    }

    [Fact]
    public void AShakeBouncesAroundItsBaseAndSettlesBack()
    {
        Transform t = new GameObject("Shaken").transform;
        // With these arguments the shake moves x off 5 to a value within [5, 6]. The world-space
        // call leaves the position exactly at its base.
        NoUtil.Shake(1, 0, 0, 0.3f, t, new Vector3(5, 0, 0));
        Assert.NotEqual(5f, t.localPosition.x);
        Assert.InRange(t.localPosition.x, 5f, 6f);
        NoUtil.Shake(1, 1, 1, 1f, t, new Vector3(5, 0, 0), Space.World);
        Assert.Equal(new Vector3(5, 0, 0), t.position);
        Assert.Equal(Vector3.zero, NoUtil.GetShakeOffset(1, 2, Vector3.one));
    }

    [Fact]
    public void SceneLoadingAndMobileDefaultsGoThroughTheEngine()
    {
        Engine.AddScene("Next", () => new GameObject("Next"));
        // The load takes effect in the engine one frame later.
        NoUtil.LoadScene("Next");
        NoUtil.Cleanup();
        Frames(1);
        Assert.Equal("Next", Engine.activeScene);
        NoUtil.MobileDefaults(30);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Assert.Equal(-1, Application.targetFrameRate);
    }

    [Fact]
    public void AVRClickClicksEveryButtonAtTheCentreOfTheView()
    {
        // VRClick must not throw before any event system or camera exists.
        Assert.False(Record.Exception(() => NoUtil.VRClick()) != null);
        Create<EventSystem>("EventSystem");
        var camera = Create<Camera>("Camera");
        camera.tag = "MainCamera";
        var clicks = new List<string>();
        foreach ((string name, float x) in new[] { ("Centre", 540f), ("Aside", 100f) })
        {
            var button = new GameObject(name, typeof(RectTransform)).AddComponent<NoButtonEvents>();
            // Of two buttons on the same row, only the one at x 540, named Centre, is clicked.
            button.transform.position = new Vector3(x, 960, 0);
            button.HandlePointerClick += _ => clicks.Add(name);
        }
        NoUtil.VRClick();
        Assert.Equal(new[] { "Centre" }, clicks);
    }

    [Fact]
    public void DebugLogsALineAndDrawsLocatorsCirclesAndArrows()
    {
        // Log joins its arguments with "  |  ".
        NoDebug.Log("a", 1, 2.5f);
        Assert.Contains("a  |  1  |  2.5", log);

        Gizmos.drawings.Clear();
        NoDebug.DrawLocator(Vector3.zero, 1, Color.blue);
        // A locator is six lines: green towards up first, red towards right second, then four in
        // the given colour. The Gizmos colour is back to white afterwards.
        Assert.Equal(6, Gizmos.drawings.Count);
        Assert.Equal((Vector3.up, Color.green), (Gizmos.drawings[0].to, Gizmos.drawings[0].color));
        Assert.Equal((Vector3.right, Color.red), (Gizmos.drawings[1].to, Gizmos.drawings[1].color));
        Assert.All(Gizmos.drawings.Skip(2), d => Assert.Equal(Color.blue, d.color));
        Assert.Equal(Color.white, Gizmos.color);

        Gizmos.drawings.Clear();
        NoDebug.DrawCircle(Vector3.zero, Vector3.up, Vector3.forward, 2, Color.red);
        // The circle is 16 segments whose endpoints all lie 2 from the centre, the last ending at
        // (0, 2, 0).
        Assert.Equal(16, Gizmos.drawings.Count);
        Assert.All(Gizmos.drawings, d => Assert.Equal(2f, d.to.magnitude, 3));
        Assert.True(Gizmos.drawings[^1].to == new Vector3(0, 2, 0));

        Gizmos.drawings.Clear();
        NoDebug.DrawArrow(Vector3.zero, new Vector3(0, 0, 4), Vector3.up, 1, Color.red, true);
        NoDebug.DrawTrajectory(Vector3.zero, Vector3.right, 1, Vector3.down, Color.white, true, 0.5f, Color.red, 0.1f);
        // The arrow and the trajectory record 71 drawings together, and GuiButton returns false
        // when nothing presses it.
        Assert.Equal(5 + 60 + 6, Gizmos.drawings.Count);
        Assert.False(NoDebug.GuiButton(10, 10, "x"));
    }
}
