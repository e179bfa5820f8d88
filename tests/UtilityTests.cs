/*
 * Unit tests pin down the behaviour of shared helpers: easing curves, Bezier evaluation, HSL
 * colour conversion, countdown formatting, list shuffling, length-limited string serialisation,
 * time-scale ramps and user control variables. Each test builds its inputs directly and checks
 * exact or tolerance-bounded results, so the expected numbers below serve as worked examples of
 * each helper's formula.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// The small maths and timing helpers that other game code relies on.
/// </summary>
public class UtilityTests
{
    [Fact]
    public void EasingCurvesMeetTheirEndPoints()
    {
        Assert.Equal(0f, EasingFunctions.QuadraticEaseInOut(0f), 5);
        // For t = 0.25 the quadratic in-out curve is on its first half, 2t² = 2 × 0.0625 = 0.125;
        // the cubic one below gives 4t³ = 4 × 0.015625 = 0.0625.
        Assert.Equal(0.125f, EasingFunctions.QuadraticEaseInOut(0.25f), 5);
        Assert.Equal(1f, EasingFunctions.QuadraticEaseInOut(1f), 5);
        Assert.Equal(0.0625f, EasingFunctions.CubicEaseInOut(0.25f), 5);
        Assert.Equal(1f, EasingFunctions.CubicEaseInOut(1f), 5);
        Assert.Equal(0.75f, 0.5f.EaseIn(), 5);
        Assert.Equal(0.3f, Color.white.ChangeAlpha(0.3f).a, 5);
    }

    [Fact]
    public void BezierCurvesRunFromFirstToLastPoint()
    {
        Vector3 p0 = new Vector3(0, 0, 0), p1 = new Vector3(1, 2, 0), p2 = new Vector3(2, 0, 0), p3 = new Vector3(3, 2, 0);
        // The parameter is clamped to [0, 1], so t = -1 returns the first point and t = 2 the
        // last.
        Assert.Equal(p0, Bezier.GetPoint(p0, p1, p2, -1f));
        Assert.Equal(p2, Bezier.GetPoint(p0, p1, p2, 2f));
        // At t = 0.5 the quadratic weights are 0.25, 0.5 and 0.25: x = 0.5 + 1 = 1 and y = 0.5 × 2
        // = 1.
        Assert.Equal(new Vector3(1, 1, 0), Bezier.GetPoint(p0, p1, p2, 0.5f));
        // At t = 0 the quadratic derivative is 2(p1 − p0) = (2, 4, 0); the cubic one below is 3(p1
        // − p0) = (3, 6, 0).
        Assert.Equal(new Vector3(2, 4, 0), Bezier.GetFirstDerivative(p0, p1, p2, 0f));
        Assert.Equal(p3, Bezier.GetPoint(p0, p1, p2, p3, 1f));
        Assert.Equal(new Vector3(3, 6, 0), Bezier.GetFirstDerivative(p0, p1, p2, p3, 0f));
    }

    [Fact]
    public void HslRoundTripKeepsTheColour()
    {
        HSLColor blue = new HSLColor(new Color(0f, 0f, 1f, 0.5f));
        Assert.Equal(240.0, blue.Hue, 3);
        Assert.Equal(1.0, blue.Saturation, 3);
        Assert.Equal(0.5, blue.Luminosity, 3);
        // Converting back without an alpha yields an opaque colour, which the alpha assertion
        // checks.
        Color back = new HSLColor(new Color(1f, 0.5019608f, 0f)).GetColor();
        Assert.Equal(1f, back.r, 2);
        Assert.Equal(0.5f, back.g, 2);
        Assert.Equal(0f, back.b, 2);
        Assert.Equal(1f, back.a);
    }

    [Fact]
    public void TimerSplitsTheCountdownIntoFields()
    {
        // The extra 500 ms keeps the seconds field at 04 even if a little time passes before the
        // call.
        TimeStamp stamp = TimerUtility.GetTimeRemaining(DateTime.Now.Add(new TimeSpan(1, 2, 3, 4, 500)));
        Assert.Equal(new[] { "01", "02", "03", "04" }, new[] { stamp.days, stamp.hours, stamp.minutes, stamp.seconds });
        // The days field is not limited to two digits: 100.5 days prints as "100".
        Assert.Equal("100", TimerUtility.GetTimeRemaining(DateTime.Now.AddDays(100.5)).days);
        TimeStamp past = TimerUtility.GetTimeRemaining(DateTime.Now.AddHours(-2));
        Assert.True(past.timeRemaining < 0);
        Assert.Equal("00", past.hours);
    }

    [Fact]
    public void ALongListIsShuffledWithEveryItemKept()
    {
        List<int> list = Enumerable.Range(0, 300).ToList();
        // The five-second wait makes a shuffle that never finishes on a long list fail rather than
        // hang.
        Assert.True(Task.Run(() => Utility.ShuffleList(list)).Wait(5000));
        Assert.Equal(Enumerable.Range(0, 300), list.OrderBy(i => i));
    }

    [Fact]
    public void AStringPastItsLengthPrefixIsCutAndWhatFollowsStillReads()
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        Utility.WriteString(writer, new string('\u00e9', 200));
        writer.Write(7);
        stream.Position = 0;
        BinaryReader reader = new BinaryReader(stream);
        // Two hundred characters are written but only 127 come back, and the following integer
        // still reads as 7, so the reader consumes exactly what the writer emitted.
        Assert.Equal(new string('\u00e9', 127), Utility.ReadString(reader));
        Assert.Equal(7, reader.ReadInt32());
    }

    [Fact]
    public void AnInstantChangeDuringARampHoldsItsValue()
    {
        TimingManager timing = new TimingManager();
        timing.ModifyTime(0.5f);
        timing.Update(0.1f);
        // Passing float.MaxValue as the second argument is the instant change; the earlier 0.5
        // ramp must not pull the multiplier back up in later updates.
        timing.ModifyTime(0f, float.MaxValue);
        timing.Update(0.1f);
        timing.Update(0.1f);
        Assert.Equal(0f, timing.GetMultiplier());
    }

    [Fact]
    public void ControlVariableCombinesAndClamps()
    {
        UserControlVariable sum = new UserControlVariable(UserControlVariable.VariableType.SUM, 1f, 0f, 0f, 10f);
        sum.PushControlValue(3f, 1f);
        sum.PushControlValue(4f, 1f);
        sum.Update(0.1f);
        // SUM adds the base 1 to both pushed values: 1 + 3 + 4 = 8.
        Assert.Equal(8f, (float)sum);
        sum.PushControlValue(20f, -1f);
        sum.Update(0.1f);
        // 1 + 3 + 4 + 20 = 28 is clamped to the upper bound 10.
        Assert.Equal(10f, sum.GetValue());

        UserControlVariable newest = new UserControlVariable(UserControlVariable.VariableType.NEWEST, 1f, 2f, 0f, 10f);
        newest.PushControlValue(3f, 1f);
        int last = newest.PushControlValue(5f, 1f);
        newest.Update(0.1f);
        Assert.Equal(6f, newest.GetValue());
        newest.PopControlValue(last);
        newest.Update(0.1f);
        Assert.Equal(4f, newest.GetValue());
        newest.PushOverrideValue(0.5f, 1f);
        newest.Update(0.1f);
        Assert.Equal(0.5f, newest.GetValue());
        newest.Update(2f);
        // After 2.3 s every one-second push and the override have lapsed, leaving 1 + 2 = 3.
        Assert.Equal(3f, newest.GetValue());

        UserControlVariable decay = new UserControlVariable(UserControlVariable.VariableType.MAX, 0f, 0f, -100f, 100f);
        decay.PushControlValue(UserControlVariable.ValueEaseType.IMMEDIATE_WITH_DECAY, 10f, 2f);
        decay.Update(0.5f);
        // The value decays linearly over its 2 s lifetime: 10 × (1 − 0.5 / 2) = 7.5.
        Assert.Equal(7.5f, decay.GetValue(), 4);

        // A quick value ramps up over its first fifth and back down over its last.
        UserControlVariable quick = new UserControlVariable(UserControlVariable.VariableType.MAX, 0f, 0f, -100f, 100f);
        quick.PushControlValue(UserControlVariable.ValueEaseType.QUICK, 10f, 1f);
        quick.Update(0.1f);
        Assert.Equal(5f, quick.GetValue(), 4);
        quick.Update(0.85f);
        // At 0.95 s the value is 0.15 s into the 0.2 s fall from 10, which leaves 10 × 0.25 = 2.5.
        Assert.Equal(2.5f, quick.GetValue(), 4);
    }
}
