/*
 * Easing curves: each maps a fraction inT from 0 to 1 onto a curve between a start and an end value,
 * or, for Bounce and SmoothStep, onto 0..1 itself. NoTween drives its tween types with them, and
 * NoUtil's shakes use Bounce as a dying oscillation.
 */
using UnityEngine;

public class NoMathFx
	{
	/// <summary>
	/// Straight line from inStart to inEnd; inT is clamped to 0..1.
	/// </summary>
	public static float Lerp(float inStart, float inEnd, float inT)
		{
		return Mathf.Lerp(inStart, inEnd, inT);
		}

	/// <summary>
	/// Eases in and out: flat at both ends, steepest in the middle (3t² - 2t³).
	/// </summary>
	public static float Hermite(float inStart, float inEnd, float inT)
		{
		inT = Mathf.Clamp01(inT);
		return Mathf.LerpUnclamped(inStart, inEnd, inT * inT * (3.0f - 2.0f * inT));
		}

	/// <summary>
	/// Quarter sine: fast at the start, flat at the end.
	/// </summary>
	public static float Sinerp(float inStart, float inEnd, float inT)
		{
		inT = Mathf.Clamp01(inT);
		return Mathf.LerpUnclamped(inStart, inEnd, Mathf.Sin(inT * Mathf.PI * 0.5f));
		}

	/// <summary>
	/// Quarter cosine: flat at the start, fast at the end.
	/// </summary>
	public static float Coserp(float inStart, float inEnd, float inT)
		{
		inT = Mathf.Clamp01(inT);
		return Mathf.LerpUnclamped(inStart, inEnd, 1.0f - Mathf.Cos(inT * Mathf.PI * 0.5f));
		}

	/// <summary>
	/// Boing: overshoots inEnd and swings back and forth around it, settling exactly on it at 1.
	/// </summary>
	public static float Berp(float inStart, float inEnd, float inT)
		{
		inT = Mathf.Clamp01(inT);
		float aLeft = 1.0f - inT;
		return Mathf.LerpUnclamped(inStart, inEnd, 1.0f - Mathf.Cos(inT * Mathf.PI * 2.5f) * aLeft * aLeft);
		}

	/// <summary>
	/// A bouncing pulse that dies out: 0 at both ends, rising and falling in between with lower
	/// peaks as inT nears 1.
	/// </summary>
	public static float Bounce(float inT)
		{
		inT = Mathf.Clamp01(inT);
		return Mathf.Abs(Mathf.Sin(2.0f * Mathf.PI * (inT + 1.0f) * (inT + 1.0f)) * (1.0f - inT));
		}

	/// <summary>
	/// Where inX lies between inMin and inMax, as 0..1 eased in and out.
	/// </summary>
	public static float SmoothStep(float inX, float inMin, float inMax)
		{
		float aT = Mathf.Clamp01((inX - inMin) / (inMax - inMin));
		return aT * aT * (3.0f - 2.0f * aT);
		}
	}
