/*
 * Evaluates piecewise cubic Bezier splines built from NoSpline points. Each segment runs from a
 * point's mRoot, through its mHandle1 and the next point's mHandle0, to the next point's mRoot.
 * GetPoint and GetTangent sample one segment, and GetPoints and GetRotations sample it at even t
 * steps. Rotations take their forward axis from the tangent and their up axis from an up vector
 * blended by Catmull-Rom across the four surrounding point rotations. GetPointsAndRotations chains
 * every segment, sums chord lengths and resamples the whole spline at evenly spaced distances,
 * while GetSplinePointDistances gives the arc length reached at each control point.
 */
using UnityEngine;
using System.Collections.Generic;

public class NoSplineUtil 
{
	/// <summary>
	/// Uniform Catmull-Rom with the 0.5 factor folded into a to d. At t=0 the result is inPoint1,
	/// and at t=1 it is inPoint2 because a+b+c+d sums to inPoint2, so inPoint0 and inPoint3 only
	/// shape the curve between those two.
	/// </summary>
	public static Vector2 GetCatmullRom(float inT, Vector2 inPoint0, Vector2 inPoint1, Vector2 inPoint2, Vector2 inPoint3)
	{	
		Vector2 a = 0.5f * (2.0f * inPoint1);
		Vector2 b = 0.5f * (inPoint2 - inPoint0);
		Vector2 c = 0.5f * (2.0f * inPoint0 - 5.0f * inPoint1 + 4.0f * inPoint2 - inPoint3);
		Vector2 d = 0.5f * (-inPoint0 + 3.0f * inPoint1 - 3.0f * inPoint2 + inPoint3);
		return a + b * inT + c * inT * inT + d * inT * inT * inT;
	}

	/// <summary>
	/// Same polynomial as the Vector2 overload, evaluated in three dimensions.
	/// </summary>
	public static Vector3 GetCatmullRom(float inT, Vector3 inPoint0, Vector3 inPoint1, Vector3 inPoint2, Vector3 inPoint3)
	{	
		Vector3 a = 0.5f * (2.0f * inPoint1);
		Vector3 b = 0.5f * (inPoint2 - inPoint0);
		Vector3 c = 0.5f * (2.0f * inPoint0 - 5.0f * inPoint1 + 4.0f * inPoint2 - inPoint3);
		Vector3 d = 0.5f * (-inPoint0 + 3.0f * inPoint1 - 3.0f * inPoint2 + inPoint3);
		return a + b * inT + c * inT * inT + d * inT * inT * inT;
	}

	/// <summary>
	/// Blends the up vectors (rotation times Vector3.up) of the four points around the segment that
	/// starts at inStartPointIndex.
	/// </summary>
	public static Vector3 GetCatmullUp(NoSpline inSpline, int inStartPointIndex, float inT)
	{
		// A start index at or past the last point is pulled back to Count-2 so that the segment
		// from l1 to l2 exists; this needs at least two points.
		if( inStartPointIndex >= inSpline.points.Count - 1 )
		{
			inStartPointIndex = inSpline.points.Count - 2;
		}

		// Neighbours past either end are clamped and repeat the end point; with 4 points and start
		// 2 the indices are 1, 2, 3, 3.
		int l0 = Mathf.Clamp(inStartPointIndex - 1, 0, inSpline.points.Count - 1);
		int l1 = inStartPointIndex;
		int l2 = Mathf.Clamp(inStartPointIndex + 1, 0, inSpline.points.Count - 1);
		int l3 = Mathf.Clamp(inStartPointIndex + 2, 0, inSpline.points.Count - 1);


        return NoSplineUtil.GetCatmullRom(inT,
        		inSpline.points[l0].mRoot.rotation * Vector3.up, 
        		inSpline.points[l1].mRoot.rotation * Vector3.up, 
        		inSpline.points[l2].mRoot.rotation * Vector3.up, 
        		inSpline.points[l3].mRoot.rotation * Vector3.up);
	}

	/// <summary>
	/// Crossing up with the tangent, then the tangent with that binormal, yields the part of inUp
	/// perpendicular to the tangent, normalized, so the normal leans toward inUp.
	/// </summary>
	public static Vector3 GetNormal(Vector3[] inHandlePositions, float inT, Vector3 inUp)
	{
		Vector3 tangent = NoSplineUtil.GetTangent(inHandlePositions, inT);
		Vector3 binormal = Vector3.Cross(inUp, tangent).normalized;
		Vector3 normal = Vector3.Cross(tangent, binormal);
		return normal.normalized;
	}

    /// <summary>
    /// Cubic Bezier in Bernstein form with d = 1 - t. At t=0 it returns handle 0 and at t=1 handle
    /// 3, while handles 1 and 2 only pull the curve toward them.
    /// </summary>
    public static Vector3 GetPoint(Vector3[] inHandlePositions, float inT)
    {
		float d = 1.0f - inT;
		float dd = d * d;
		float tt = inT * inT;
        return inHandlePositions[0] * (dd * d) + inHandlePositions[1] * (3.0f * dd * inT) + inHandlePositions[2] * (3.0f * d * tt) + inHandlePositions[3] * (tt * inT);
    }

    /// <summary>
    /// Samples t evenly from 0 to 1 inclusive; inSteps 5 gives t = 0, 0.25, 0.5, 0.75, 1.
    /// </summary>
    public static Vector3[] GetPoints(Vector3[] inHandlePositions, int inSteps)
    {
    	Vector3[] points = new Vector3[inSteps];

    	float inc = 1.0f / (inSteps - 1);
    	for(int s=0; s<inSteps; s++)
    	{
    		points[s] = GetPoint(inHandlePositions, s * inc);
    	}

    	return points;
    }

    /// <summary>
    /// Produces inSteps positions and rotations spread evenly by arc length over the whole spline,
    /// first sampling each segment at inSplineResolution points; at least 3 steps are always
    /// produced.
    /// </summary>
    public static void GetPointsAndRotations(NoSpline inSpline, int inSteps, out Vector3[] outPoints, out Quaternion[] outRotations, int inSplineResolution = 50)
    {
		if( inSteps < 3 )
		{
			inSteps = 3;
		}
    	
    	float inc = 1.0f / (inSteps - 1);
    	float totalLength = 0.0f;
		int index0 = 0;
		int index3 = 0;

		List<float> lengths = new List<float>();
		List<NoSplinePoint> points = inSpline.points;

		List<Quaternion> subRotations = new List<Quaternion>();
		List<Quaternion> rotations = new List<Quaternion>();

		List<Vector3> subResults = new List<Vector3>();
		List<Vector3> allResults = new List<Vector3>();

		outPoints = new Vector3[inSteps];
		outRotations = new Quaternion[inSteps];

		NoSplinePoint p0;
		NoSplinePoint p1;

		//Precalculate all points
		for(int p=0; p<points.Count-1; p++)
		{
			p0 = points[p];
			p1 = points[p+1];

			subResults.Clear();
			subResults.AddRange(GetPoints(new Vector3[] { p0.mRoot.position, p0.mHandle1.position, p1.mHandle0.position, p1.mRoot.position }, inSplineResolution));

			// Every segment but the last drops its final sample because it equals the next
			// segment's first; 3 points at resolution 50 give 49 + 50 = 99 samples.
			if( p < points.Count - 2 )
			{
				subResults.RemoveAt(subResults.Count-1);
			}

			allResults.AddRange(subResults);
		}

		//Precalculate all rotations
		Quaternion rot0;
		Quaternion rot3;
		for(int p=0; p<points.Count-1; p++)
		{
			p0 = points[p];
			p1 = points[p+1];

			subRotations.Clear();

			// The outer up vectors come from the previous and following points, clamped to the
			// first and last point at the ends.
			index0 = (p > 0 ? p - 1 : 0);
			rot0 = points[index0].mRoot.rotation;

			index3 = (p < points.Count - 2 ? p + 2 : points.Count - 1);
			rot3 = points[index3].mRoot.rotation;
			subRotations.AddRange(GetRotations(
				new Vector3[] { p0.mRoot.position, p0.mHandle1.position, p1.mHandle0.position, p1.mRoot.position }, 
				inSplineResolution, 
				rot0, 
				p0.mRoot.rotation, 
				p1.mRoot.rotation, 
				rot3));

			// Trimmed the same way as the positions so that rotations[i] stays paired with
			// allResults[i].
			if( p < points.Count - 2 )
			{
				subRotations.RemoveAt(subRotations.Count-1);
			}

			rotations.AddRange(subRotations);
		}

		// lengths[i] is the sum of chord lengths along allResults up to sample i, so the last
		// entry approximates the total spline length.
		lengths.Add(0.0f);
		for(int l=1; l<allResults.Count; l++)
		{
			lengths.Add(lengths[l-1] + Vector3.Distance(allResults[l], allResults[l-1]));
		}

		totalLength = lengths[lengths.Count-1];

		// Step s targets the fraction s/(inSteps-1) of the total length. The first chord whose end
		// length reaches that target is chosen, and position and rotation are lerped by how far
		// the target lies along that chord.
		for(int s=0; s<inSteps; s++)
		{
			float splineLength = s * inc * totalLength;
			for(int v=0; v<lengths.Count-1; v++)
			{
				if( lengths[v+1] >= splineLength )
				{
					float lerpValue = (splineLength - lengths[v]) / (lengths[v+1] - lengths[v]);
					outPoints[s] = Vector3.Lerp(allResults[v], allResults[v+1], lerpValue);
					outRotations[s] = Quaternion.Lerp(rotations[v], rotations[v+1], lerpValue);
					break;
				}
			}
		}
    }

	/// <summary>
	/// The tangent becomes the forward axis, and the normal derived from inUp becomes the up axis.
	/// </summary>
	public static Quaternion GetRotation(Vector3[] inHandlePositions, float inT, Vector3 inUp)
	{
		Vector3 tangent = NoSplineUtil.GetTangent(inHandlePositions, inT);
		Vector3 normal = NoSplineUtil.GetNormal(inHandlePositions, inT, inUp);
		
		return Quaternion.LookRotation(tangent, normal);
	}

	/// <summary>
	/// Each sample uses the same t for the Bezier frame and for the Catmull-Rom blend of the four
	/// up vectors. The up vector therefore starts at inRot1's up at t=0 and ends at inRot2's up at
	/// t=1.
	/// </summary>
	public static Quaternion[] GetRotations(Vector3[] inHandlePositions, int inSteps, Quaternion inRot0, Quaternion inRot1, Quaternion inRot2, Quaternion inRot3)
    {
    	Quaternion[] rotations = new Quaternion[inSteps];

    	float inc = 1.0f / (inSteps - 1);
    	float t;
    	
		Vector3 up0 = inRot0 * Vector3.up;
		Vector3 up1 = inRot1 * Vector3.up;
		Vector3 up2 = inRot2 * Vector3.up;
		Vector3 up3 = inRot3 * Vector3.up;
    	
    	for(int s=0; s<inSteps; s++)
    	{
    		t = s * inc;
			Vector3 catmullUp = NoSplineUtil.GetCatmullRom(t, up0, up1, up2, up3);
    		rotations[s] = GetRotation(inHandlePositions, t, catmullUp.normalized);
    	}

    	return rotations;
    }

    /// <summary>
    /// outDistances[0] stays at its default of 0. Each later entry adds the length of the segment
    /// ending at that point, measured as 99 chords between 100 samples.
    /// </summary>
    public static void GetSplinePointDistances(NoSpline inSpline, out float[] outDistances)
    {
    	float distance = 0.0f;
    	outDistances = new float[inSpline.points.Count];

    	NoSplinePoint point0;
    	NoSplinePoint point1;
    	Vector3[] subPoints;

    	for(int p=0; p<inSpline.points.Count-1; p++)
    	{
    		distance = 0.0f;
    		point0 = inSpline.points[p];
    		point1 = inSpline.points[p + 1];
    		subPoints = NoSplineUtil.GetPoints(new Vector3[] { point0.mRoot.position, point0.mHandle1.position, point1.mHandle0.position, point1.mRoot.position}, 100);
    		
    		for(int sp=0; sp<subPoints.Length-1; sp++)
    		{
    			distance += Vector3.Distance(subPoints[sp], subPoints[sp+1]);
    		}

    		outDistances[p+1] = outDistances[p] + distance;
    	}
    }

    /// <summary>
    /// Derivative of the GetPoint polynomial with the common factor 3 dropped, which does not
    /// matter once the result is normalized.
    /// </summary>
    public static Vector3 GetTangent(Vector3[] inHandlePositions, float inT)
    {
		float d = 1.0f - inT;
		float dd = d * d;
		float tt = inT * inT;
		return (inHandlePositions[0] * -dd + inHandlePositions[1] * (3.0f * dd - 2.0f * d) + inHandlePositions[2] * (-3.0f * tt + 2.0f * inT) + inHandlePositions[3] * tt).normalized;
    }
}
