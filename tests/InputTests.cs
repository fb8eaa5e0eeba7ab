/*
 * Drives NoInputKey, NoButtonEvents, NoButtonSwipe, NoButtonMoreGames, NoInputSwipe and
 * NoInputTilt in isolation. Each test sets key or mouse state, or sends pointer events through
 * ExecuteEvents. It then advances frames or engine time and checks the callbacks and properties
 * that result.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class InputTests : EngineTest
{
    [Fact]
    public void KeyEventsFireOnDownHoldAndUpAndStopOnceRemoved()
    {
        var fired = new List<string>();
        NoInputKey keys = NoInputKey.Instance();
        // Each callback is kept in its own variable so it can be removed later by the same
        // reference.
        NoInputKey.OnKey down = () => fired.Add("down"), hold = () => fired.Add("hold"), up = () => fired.Add("up");
        keys.AddEvent(KeyCode.Space, NoInputKey.Type.kDown, down);
        keys.AddEvent(KeyCode.Space, NoInputKey.Type.kHold, hold);
        keys.AddEvent(KeyCode.Space, NoInputKey.Type.kUp, up);
        Input.SetKey(KeyCode.Space, true);
        Frames(2);
        Input.SetKey(KeyCode.Space, false);
        Frames(2);
        // Across the two held frames, the first fires down and hold, and the second fires hold.
        // The first frame after release fires up, and the second adds nothing.
        Assert.Equal(new[] { "down", "hold", "hold", "up" }, fired);

        keys.RemoveEvent(KeyCode.Space, NoInputKey.Type.kDown, down);
        Input.SetKey(KeyCode.Space, true);
        Frames(1);
        // With down removed, pressing again fires only hold.
        Assert.Equal("hold", fired[^1]);
        keys.RemoveAllEvents();
        Frames(1);
        // After RemoveAllEvents the still-held key adds nothing, so the count stays at 5.
        Assert.Equal(5, fired.Count);
        Assert.Same(keys, NoInputKey.Instance());
    }

    /// <summary>
    /// Camera.main is null here unless a camera tagged MainCamera exists, as in the swipe test.
    /// </summary>
    static PointerEventData Pointer(Vector2 at) => new PointerEventData(EventSystem.current) { position = at, pressEventCamera = Camera.main };

    [Fact]
    public void ButtonEventsPassOnPointerCallsAndAClickAgainAfterItsDelay()
    {
        var button = Create<NoButtonEvents>("Button");
        var seen = new List<string>();
        button.HandlePointerDown += _ => seen.Add("down");
        button.HandlePointerUp += _ => seen.Add("up");
        button.HandlePointerDrag += _ => seen.Add("drag");
        button.HandlePointerClick += _ => seen.Add("click");
        button.HandlePointerClickDelay += _ => seen.Add("delayed");
        ExecuteEvents.Execute(button.gameObject, Pointer(Vector2.zero), ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(button.gameObject, Pointer(Vector2.zero), ExecuteEvents.dragHandler);
        ExecuteEvents.Execute(button.gameObject, Pointer(Vector2.zero), ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(button.gameObject, Pointer(Vector2.zero), ExecuteEvents.pointerClickHandler);
        Engine.Run(0.15f);
        // At 0.15 s only the direct callbacks have run. The delayed click arrives by 0.25 s.
        Assert.Equal(new[] { "down", "drag", "up", "click" }, seen);
        Engine.Run(0.1f);
        Assert.Equal("delayed", seen[^1]);

        ExecuteEvents.Execute(button.gameObject, Pointer(Vector2.zero), ExecuteEvents.pointerClickHandler);
        button.gameObject.SetActive(false);
        Engine.Run(0.5f);
        // Deactivating the button before its delay passes drops the pending delayed click. The
        // count stays at 6: four direct calls, one delayed call and the second click.
        Assert.Equal(6, seen.Count);
    }

    [Fact]
    public void ASwipeButtonReportsTheDirectionAndWorldDistanceOfEachDrag()
    {
        var camera = Create<Camera>("Camera");
        // The MainCamera tag lets Camera.main find this camera for the pointer events.
        camera.tag = "MainCamera";
        var swipe = Create<NoButtonSwipe>("Swipe");
        var swipes = new List<(Vector2, float)>();
        swipe.HandleSwipe += (d, dist) => swipes.Add((d, dist));
        ExecuteEvents.Execute(swipe.gameObject, Pointer(new Vector2(540, 960)), ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(swipe.gameObject, Pointer(new Vector2(540, 1152)), ExecuteEvents.dragHandler);
        ExecuteEvents.Execute(swipe.gameObject, Pointer(new Vector2(540, 1152)), ExecuteEvents.dragHandler);
        Assert.Equal(new Vector2(0, 1), swipes[0].Item1);
        // A 192-pixel drag straight up gives direction (0, 1) and a world distance of 1.
        Assert.Equal(1f, swipes[0].Item2, 4);
        // A second drag to the same point reports zero and 0, so each drag is measured from the
        // previous one.
        Assert.Equal((Vector2.zero, 0f), swipes[1]);
    }

    [Fact]
    public void MoreGamesOpensTheStorePage()
    {
        var button = Create<NoButtonMoreGames>("MoreGames");
        ExecuteEvents.Execute(button.gameObject, Pointer(Vector2.zero), ExecuteEvents.pointerClickHandler);
        // The store page opened is a publisher search on the market scheme.
        Assert.Contains("OpenURL: market://search?q=pub:", log);
    }

    [Theory]
    [InlineData(0.6f, 0.51f, NoInputSwipe.SwipeDir.kRight)]
    [InlineData(0.4f, 0.6f, NoInputSwipe.SwipeDir.kLeftUp)]
    [InlineData(0.51f, 0.4f, NoInputSwipe.SwipeDir.kDown)]
    [InlineData(0.51f, 0.51f, NoInputSwipe.SwipeDir.kNone)]
    public void AMouseDragPastTheThresholdGivesASwipeDirection(float x, float y, NoInputSwipe.SwipeDir dir)
    {
        var swipe = Create<NoInputSwipe>("Swipe");
        Input.mousePosition = new Vector3(540, 960, 0);
        Input.SetMouseButton(0, true);
        Frames(1);
        Input.mousePosition = new Vector3(x * Screen.width, y * Screen.height, 0);
        Frames(1);
        Assert.Equal(dir, swipe.swipeDir);
        Input.SetMouseButton(0, false);
        Frames(1);
        // Releasing the button clears the direction back to kNone.
        Assert.Equal(NoInputSwipe.SwipeDir.kNone, swipe.swipeDir);
    }

    [Fact]
    public void TiltFollowsTheMouseInTheEditor()
    {
        var tilt = Create<NoInputTilt>("Tilt");
        var seen = new List<Vector3>();
        tilt.HandleAcceleration += seen.Add;
        Input.mousePosition = new Vector3(0.75f * Screen.width, 0.25f * Screen.height, 0);
        Frames(1);
        // The screen fractions 0.75 and 0.25 map to x 0.5 and y -0.5 on a -1..1 scale. In both
        // cases z equals the negated y.
        Assert.Equal(new Vector3(0.5f, -0.5f, 0.5f), tilt.acceleration);
        Assert.Equal(tilt.acceleration, seen[0]);
        Input.mousePosition = new Vector3(-100, 5000, 0);
        Frames(1);
        // A pointer far off-screen clamps each axis to ±1.
        Assert.Equal(new Vector3(-1, 1, -1), tilt.acceleration);
    }
}
