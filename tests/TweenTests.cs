/*
 * Drives NoTween frame by frame: at this stepping, 15 frames are half of a one-second tween. Each
 * test adds a callback with a curve type and a duration, steps frames, and checks the last value
 * received.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TweenTests : EngineTest
{
    [Fact]
    public void LinearTweenCallsBackFromZeroToOneThenDisablesItself()
    {
        var values = new List<float>();
        // Adding calls back at once with 0. After 30 frames the value is 1 and the component
        // disables itself, so 5 more frames still leave 31 values.
        NoTween.Instance().AddTween(NoTween.Type.kLinear, 1f, values.Add);
        Assert.Equal(new[] { 0f }, values);

        Frames(15);
        Assert.Equal(0.5f, values[^1], 3);
        Frames(15);
        Assert.Equal(1f, values[^1], 3);
        Assert.False(NoTween.Instance().enabled);

        Frames(5);
        Assert.Equal(31, values.Count);
    }

    [Fact]
    public void AddingARunningCallbackAgainRestartsIt()
    {
        var values = new List<float>();
        NoTween.Instance().AddTween(NoTween.Type.kLinear, 1f, values.Add);
        Frames(15);
        // The restart uses the new duration: one frame of a 2-second tween is 1/60. The count of
        // 17 (1 + 15 + 1) shows that removing the callback stops the next call.
        NoTween.Instance().AddTween(NoTween.Type.kLinear, 2f, values.Add);
        Frames(1);
        Assert.Equal(1f / 60, values[^1], 3);
        NoTween.Instance().RemoveTween(values.Add);
        Frames(1);
        Assert.Equal(17, values.Count);
    }

    [Theory]
    [InlineData(NoTween.Type.kHermite, 0.5f)]
    [InlineData(NoTween.Type.kEaseIn, 0.7071f)]
    [InlineData(NoTween.Type.kEaseOut, 0.2929f)]
    [InlineData(NoTween.Type.kSmooth, 0.5f)]
    public void EachEasedTypeEndsAtOneAndPassesItsCurveAtHalfTime(NoTween.Type type, float half)
    {
        var values = new List<float>();
        NoTween.Instance().AddTween(type, 1f, values.Add);
        Frames(15);
        Assert.Equal(half, values[^1], 3);
        Frames(15);
        Assert.Equal(1f, values[^1], 3);
    }

    [Fact]
    public void BounceTypesSettle()
    {
        var boing = new List<float>();
        var flat = new List<float>();
        NoTween.Instance().AddTween(NoTween.Type.kBounce, 1f, boing.Add);
        NoTween.Instance().AddTween(NoTween.Type.kBounceFlat, 1f, flat.Add);
        Frames(30);
        // kBounce goes past 1 and ends on 1. kBounceFlat rises above 0.2 and settles back to 0.
        Assert.Contains(boing, v => v > 1f);
        Assert.Equal(1f, boing[^1], 3);
        Assert.Contains(flat, v => v > 0.2f);
        Assert.Equal(0f, flat[^1], 3);
    }
}
