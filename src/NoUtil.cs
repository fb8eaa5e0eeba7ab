/*
 * A static toolbox of unrelated helpers: vector and spline geometry, simple physics responses,
 * colour and number formatting, mesh UV lookup, texture stamping, transform shakes and start-up
 * settings. No state is kept between calls; each method uses only its arguments and Unity globals
 * such as Time, Camera.main and EventSystem.current. GetArea2DTriangle feeds both GetUVWorldPos
 * overloads, and VRClick sends clicks into NoButtonEvents.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class NoUtil
{
    /// <summary>
    /// Scales 0–255 channel values into Unity's 0–1 range; for example, 255,128,0,255 gives (1,
    /// about 0.502, 0, 1).
    /// </summary>
    const float kColor255Multiplier = 1/255f;

    public static void Cleanup()
    {
        // Unloads unreferenced assets and then forces a managed garbage collection; both are
        // costly calls.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public static void Parent(Transform inParent, Transform inChild)
    {
        // After reparenting, the child snaps to the parent's world position and rotation, so it
        // ends up at the parent's origin whatever its previous placement.
        inChild.parent = inParent;
        inChild.position = inParent.position;
        inChild.rotation = inParent.rotation;
    }

	public static float GetArea2DTriangle(Vector2 p1, Vector2 p2 ,Vector2 p3)
	{
		// Returns a signed area: positive when p1, p2, p3 run counterclockwise, negative when
		// clockwise and zero when collinear; for example, (1,0),(0,1),(0,0) gives 0.5.
		Vector2 a = p1 - p3;
		Vector2 b = p2 - p3;
		return (a.x*b.y-a.y*b.x)/2;
	}

	public static float GetAngleBetweenTwoPoints(Transform inTransform0,Transform inTransform1)
	{
		Vector3 lPoint = inTransform1.position - inTransform0.position;
		lPoint = inTransform1.InverseTransformDirection(lPoint);
		// Atan2 gives degrees in the range -180 to 180 from the x and y of the turned offset.
		return Mathf.Atan2(lPoint.y,lPoint.x) * Mathf.Rad2Deg;
	}
	public static Vector3 GetBezierPoint(Vector3 inPos0, Vector3 inPos1, Vector3 inPos2, float inT)
	{
		// t is clamped, so the quadratic curve starts at inPos0 and ends at inPos2. inPos1 pulls
		// the curve but is not passed through.
		inT = Mathf.Clamp01(inT);
		float lOneMinusT = 1f - inT;
		return  lOneMinusT * lOneMinusT * inPos0 + 2f * lOneMinusT * inT * inPos1 + inT * inT * inPos2;
	}
	public static Vector3 GetCatmullRomPoint(Vector3 inPoint0, Vector3 inPoint1, Vector3 inPoint2, Vector3 inPoint3, float inT)
	{
		// t is not clamped here. At t=0 the result is inPoint1 and at t=1 it is inPoint2, while
		// inPoint0 and inPoint3 only shape the tangents.
		return ((-0.5f*inPoint0 + 1.5f*inPoint1 - 1.5f*inPoint2 + 0.5f*inPoint3) * (inT*inT*inT) +
			    (1.0f*inPoint0 - 2.5f*inPoint1 + 2*inPoint2 - 0.5f*inPoint3) * (inT*inT) +
			    (-0.5f*inPoint0 + 0.5f*inPoint2) *inT +
			    (1*inPoint1));
	}
	public static Vector3 GetClosestPointOnLine(Vector3 inLinePoint0, Vector3 inLinePoint1, Vector3 inPoint)
	{
		Vector3 lVector = inPoint - inLinePoint0;
		Vector3 lLineVector = (inLinePoint1 - inLinePoint0).normalized;
		float lLineDistance = Vector3.Distance(inLinePoint0,inLinePoint1);
		
		// lDot is the projection length along the segment. With segment (0,0,0)-(10,0,0), point
		// (4,3,0) gives 4 and the result (4,0,0), while (-2,1,0) gives -2 and returns the first
		// endpoint. Coinciding endpoints normalize to zero, so inLinePoint0 comes back.
		float lDot = Vector3.Dot(lLineVector,lVector);
		if(lDot<=0) {
			return inLinePoint0;
		}
		
		if(lDot>=lLineDistance) {
			return inLinePoint1;	
		}	
		
		Vector3 lClosestPoint = inLinePoint0 + lLineVector*lDot;	
		return lClosestPoint;
	}

	public static bool GetClosestPointsOnTwoLines(out Vector3 inClosestPointLine0, out Vector3 inClosestPointLine2, Vector3 inLinePoint0, Vector3 inLineVec0, Vector3 inLinePoint1, Vector3 inLineVec1)
	{
		inClosestPointLine0 = Vector3.zero;
		inClosestPointLine2 = Vector3.zero;
		
		float lLineVec0Dot = Vector3.Dot(inLineVec0,inLineVec0);
		float lLineVec0And1Dot = Vector3.Dot(inLineVec0,inLineVec1);
		float lLineVec1Dot = Vector3.Dot(inLineVec1,inLineVec1);
		
		// lCommon is zero exactly when the directions are parallel or one is zero. In that case no
		// unique pair exists, the outputs stay zero and false is returned. The lines are infinite,
		// so t0 and t1 are unclamped.
		float lCommon = lLineVec0Dot * lLineVec1Dot - lLineVec0And1Dot*lLineVec0And1Dot;
		if(lCommon != 0f)
		{
			Vector3 r = inLinePoint0-inLinePoint1;	
			float lLineVec0CrossDot = Vector3.Dot(inLineVec0,r);
			float lLineVec1CrossDot = Vector3.Dot(inLineVec1,r);
			
			float t0 = (lLineVec0And1Dot*lLineVec1CrossDot-lLineVec0CrossDot*lLineVec1Dot)/lCommon;
			float t1 = (lLineVec0Dot*lLineVec1CrossDot - lLineVec0CrossDot*lLineVec0And1Dot)/lCommon;
			
			inClosestPointLine0 = inLinePoint0 + inLineVec0*t0;
			inClosestPointLine2 = inLinePoint1 + inLineVec1*t1;
			
			return true;
		}
		else
		{
			return false;
		}
	}
	public static Vector3 GetCollisionVelocity(float inRes0, float inRes1, float inMass0, float inMass1, Vector3 inVel0, Vector3 inVel1)
	{
		// Gives body 0's velocity after impact, with inRes1 as restitution. Equal masses of 1,
		// restitution 1, inVel0 (1,0,0) and inVel1 zero give zero, so body 0 stops.
		return ( inRes1 * inMass1 * (inVel1 - inVel0) + (inMass0 * inVel0 + inMass1 * inVel1) ) / (inMass0 + inMass1);
	}
	
    public static Color GetColor(int inR, int inG, int inB, int inA)
    {
        return new Color(inR * kColor255Multiplier, inG * kColor255Multiplier, inB * kColor255Multiplier, inA * kColor255Multiplier);
    }

	public static Color GetColor(Color[] inColors,float inPercent)
	{
		Color  lColorA = Color.white;
		Color lColorB = Color.white;
		// The colours are spaced evenly over 0..1. With three colours the interval is 0.5, and
		// inPercent 0.75 stops at i=1, blending colour 1 into colour 2 at (0.75-0.5)/0.5 = 0.5.
		float lInterval = 1f/(inColors.Length-1);
		float lPercent = 0f;
		float lMaxPercent = lInterval*(inColors.Length-1);
		
		if(inPercent>lMaxPercent){
			inPercent = lMaxPercent;
		}
		
		for(int i=0; i<inColors.Length; i++)
		{
			if(inPercent<=(i+1)*lInterval)
			{	
				// The last index has no successor, so the blend runs from the previous colour
				// instead.
				if(i == inColors.Length-1){
					lColorA = inColors[i-1];
					lColorB = inColors[i];
				}
				else{
					lColorA = inColors[i];
					lColorB = inColors[i+1];
				}
				lPercent = (inPercent - (lInterval)*i)/lInterval;
				break;	
			}
		}
		
		return Color.Lerp(lColorA,lColorB,lPercent);	
	}

	public static string GetComaSeperatedValue(string inString)
	{
		int lCount = 0;
		// Walks from the right and inserts a comma before every third character from the end.
		// Inserting at i only shifts characters to its right, so lower indexes stay valid;
		// "1234567" becomes "1,234,567".
		for(int i=inString.Length-1; i>=1; i--)
		{
			lCount++;
			if(lCount % 3 == 0)
				inString = inString.Insert(i,",");
		}
		return inString;
	}
	
	public static float GetDragAccel(float inSpeed , float inDragCoefficient , float inFluidDensity , float inArea)
	{
		// Computes the drag term half rho v squared Cd A multiplied by the fixed timestep, with no
		// division by mass.
		return 0.5f*inFluidDensity*inSpeed*inSpeed*inDragCoefficient*inArea*Time.fixedDeltaTime;
		
	}
	public static string GetFloatString(float inFloat , int inDecimalPlaces)
	{
		string lFloat = inFloat.ToString();
		// Truncates rather than rounds, keeping inDecimalPlaces digits after the point. Strings
		// without a point are returned unchanged.
		if(lFloat.Contains(".") && (lFloat.IndexOf('.')+inDecimalPlaces+1) < lFloat.Length)
			lFloat = lFloat.Remove(lFloat.IndexOf('.')+inDecimalPlaces+1);
		return lFloat;
	}

	public static int GetMask(int inMask)
	{
		// Turns a layer index into a single-bit mask; for example, 3 gives 8.
		return 1 << inMask;
	}
	public static int GetMaskInverse(int inMask)
	{
		// Flips every bit of the value as given. There is no shift, so the argument is already a
		// mask.
		return ~inMask;
	}
	public static float GetOrthoCamSizeForConstantWidth(float inIdealAspect, float inIdealSize ,float inCurrentAspect)
	{
		// Keeps the view width of the ideal setup. With ideal aspect 0.5 and size 5 the width is
		// 5; at aspect 0.625 the height is 8, so the size is 4.
		return ((inIdealAspect * inIdealSize * 2) / (inCurrentAspect)) * 0.5f;	
	}
	public static string GetPlaceString(int inPlace)
	{
		// Only 1, 2 and 3 get their own suffix; every other value, including 0 and negatives, gets
		// "th".
		switch(inPlace)
		{
			case 1:
				return inPlace.ToString() + "st";
			case 2:
				return inPlace.ToString() + "nd";
			case 3:
				return inPlace.ToString() + "rd";
			default:
				return inPlace.ToString() + "th";
		}	
	}
	public static Vector3 GetPointAlongLine(Vector3[] inLinePoints, float inDis)
	{
		float lDistance;
		Vector3 lPos = Vector3.zero;
		for(int i=0; i<inLinePoints.Length-1; i++)
		{
			lDistance = Vector3.Distance(inLinePoints[i],inLinePoints[i+1]);
			if(lDistance > inDis){
				lPos = Vector3.Lerp(inLinePoints[i],inLinePoints[i+1],inDis/lDistance);
				break;
			}
			else{
				lPos = inLinePoints[i+1];
				inDis -= lDistance;
			}
		}
		return lPos;
	}
	
	
	
	public static int[] GetRandomIndexes(int inCount)
	{
		int[] lIndexes = new int[inCount];
		List<int> lIndexPool = new List<int>();
		int lRandIndex;
		
		for(int i=0; i<inCount; i++)
		{
			lIndexPool.Add(i);	
		}
		for(int i=0; i<inCount; i++)
		{
			// Draws without replacement from a shrinking pool, giving a random permutation of
			// 0..inCount-1; the int Range excludes its upper bound.
			lRandIndex = UnityEngine.Random.Range(0,lIndexPool.Count);
			lIndexes[i] = lIndexPool[lRandIndex];
			lIndexPool.RemoveAt(lRandIndex);	
		}
		return lIndexes;	
	}
	public static Vector3 GetShakeOffset(float inTime,float inTimeElapsed,Vector3 inDis)
	{
		// The elapsed fraction is clamped to 0..1 before NoMathFx.Bounce, and the result scales
		// inDis.
		return inDis * NoMathFx.Bounce(Mathf.Clamp((inTimeElapsed/inTime),0,1));	
	}
	public static int GetSide(Vector3 inForward , Vector3 inPos, Vector3 inTargetPos, Vector3 inUp)
	{
		// The sign of the triple product says on which side of forward, around inUp, the target
		// lies. It returns 1 or -1, or 0 when the target is in line.
		float lCross = Vector3.Dot(Vector3.Cross(inForward,inTargetPos-inPos),inUp);
		if(lCross > 0 )
			return 1;
		if(lCross < 0)
			return -1;
		else
			return 0;
	}
	public static Vector3 GetGroundSlideVelocity(Vector3 inGroundNormal,Vector3 inVelocity,float inBounce=0f)
	{
		// Removes or reverses the velocity's component along a unit normal. With normal up and
		// velocity (3,-2,0), bounce 0 gives (3,0,0) and bounce 1 gives (3,2,0).
		return inVelocity - (1+inBounce)*(Vector3.Dot(inGroundNormal,inVelocity) * inGroundNormal);
	}
	public static Vector3 GetGroundDownSlopeNormal(Vector3 inGroundUp)
	{
		// Normals with y <= 0 return straight down. Otherwise the double cross product projects
		// world down onto the ground plane; flat ground yields zero because Vector3.Normalize
		// returns zero for a zero vector.
		if(inGroundUp.y<=0)
		{
			return Vector3.down;	
		}
		else
		{
			return Vector3.Normalize(Vector3.Cross(Vector3.Cross(inGroundUp,Vector3.down),inGroundUp));		
		}	
	}
	
	public static Vector3 GetUVWorldPos(Mesh inMesh,Transform inMeshTransform, float inU, float inV)
	{
		// UVs are clamped just inside the 0..1 square, so exact 0 or 1 never reaches the inside
		// test.
		inU = Mathf.Clamp(inU,0.00001f,0.99999f);
		inV = Mathf.Clamp(inV,0.00001f,0.99999f);
		
		int[] lTriangles = inMesh.triangles;
		Vector2[] lUVs = inMesh.uv;
		Vector3[] lVertices = inMesh.vertices;
		float w1,w2,w3,lArea;
		Vector2 lP;
		Vector2 lUVPos0,lUVPos1,lUVPos2;
		
		Vector3 lWorldPos = Vector3.zero;
		
		lP = new Vector2(inU,inV);
		
		lUVPos0 = Vector2.zero;
		lUVPos1 = Vector2.zero;
		lUVPos2 = Vector2.zero;
		lWorldPos =  Vector3.zero;
		
		lArea = 0f;
		w1 = 0f;
		w2 = 0f;
		w3 = 0f;
		
		for(int i=0; i< lTriangles.Length; i+=3)
		{
			lUVPos0 = lUVs[lTriangles[i+0]];
			lUVPos1 = lUVs[lTriangles[i+1]];
			lUVPos2 = lUVs[lTriangles[i+2]];
			
			lArea = GetArea2DTriangle(lUVPos0, lUVPos1, lUVPos2);
			
			// For each non-degenerate UV triangle, the barycentric weights are signed-area ratios;
			// all three non-negative means the point is inside or on an edge. The same weights
			// blend the local vertices, which are then converted to world space. The first match
			// wins, and no match returns Vector3.zero.
			if(lArea != 0)
			{	
				w1 = GetArea2DTriangle(lUVPos1,lUVPos2,lP)/lArea;
				if(w1 >=0)
				{
					w2 = GetArea2DTriangle(lUVPos2,lUVPos0,lP)/lArea;
					if(w2 >=0)
					{
						w3 = GetArea2DTriangle(lUVPos0,lUVPos1,lP)/lArea;
						if(w3 >=0)
						{	
							lWorldPos = ( w1 * lVertices[lTriangles[i+0]]) + ( w2 * lVertices[lTriangles[i+1]]) + ( w3 * lVertices[lTriangles[i+2]]);
							return inMeshTransform.TransformPoint(lWorldPos );
						}	
					}	
				}	
			}
				
		}
		return Vector3.zero;
	}
	
	public static Vector3 GetUVWorldPos(Mesh inMesh,Transform inMeshTransform, int inTriangleIndex, float inU, float inV)
	{
		// The triangle index is scaled to its first entry in triangles. There is no inside test,
		// so UVs outside the triangle produce negative weights and extrapolate past it.
		inTriangleIndex *= 3;
		inU = Mathf.Clamp(inU,0.00001f,0.99999f);
		inV = Mathf.Clamp(inV,0.00001f,0.99999f);
		
		int[] lTriangles = inMesh.triangles;
		Vector2[] lUVs = inMesh.uv;
		Vector3[] lVertices = inMesh.vertices;
		
		float lArea,w1,w2,w3;
		Vector2 lP;
		Vector2 lUVPos0,lUVPos1,lUVPos2;
		Vector3 lWorldPos = Vector3.zero;

		lP = new Vector2(inU,inV);
		
		lUVPos0 = lUVs[lTriangles[inTriangleIndex]];
		lUVPos1 = lUVs[lTriangles[inTriangleIndex+1]];
		lUVPos2 = lUVs[lTriangles[inTriangleIndex+2]];	
				
		lArea = GetArea2DTriangle(lUVPos0, lUVPos1, lUVPos2);
						
		w1 = GetArea2DTriangle(lUVPos1,lUVPos2,lP)/lArea;
		w2 = GetArea2DTriangle(lUVPos2,lUVPos0,lP)/lArea;
		w3 = GetArea2DTriangle(lUVPos0,lUVPos1,lP)/lArea;

		lWorldPos = ( w1 * lVertices[lTriangles[inTriangleIndex]]) + ( w2 * lVertices[lTriangles[inTriangleIndex+1]]) + ( w3 * lVertices[lTriangles[inTriangleIndex+2]]);
		return inMeshTransform.TransformPoint(lWorldPos );

	}
	public static void LoadScene(string inName)
	{
		SceneManager.LoadScene(inName);	
	}
	public static void MobileDefaults(int inFrameRate=30)
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// The screen is always kept awake. In the editor, -1 leaves frame rate to the platform
		// default; elsewhere inFrameRate is used.
		if(Application.isEditor){
			Application.targetFrameRate = -1;	
		}else{
			Application.targetFrameRate = inFrameRate;
		}
	}
	public static Quaternion LerpRotationAxisSeperately(Quaternion inStartRot,Quaternion inGoalRotation , float inDeltaTime , float inPitchSpeed , float inYawSpeed , float inRollSpeed )
	{
		Vector3 lEulerStart = inStartRot.eulerAngles;
		Vector3 lEulerGoal = inGoalRotation.eulerAngles;
		
		// Each Euler axis eases separately with its own speed times delta time. LerpAngle takes
		// the short way around and clamps the fraction at 1, so large speeds snap to the goal.
		lEulerStart.x = Mathf.LerpAngle(lEulerStart.x,lEulerGoal.x,inPitchSpeed*inDeltaTime);
		lEulerStart.y = Mathf.LerpAngle(lEulerStart.y,lEulerGoal.y,inYawSpeed*inDeltaTime);
		lEulerStart.z = Mathf.LerpAngle(lEulerStart.z,lEulerGoal.z,inRollSpeed*inDeltaTime);
		
		return Quaternion.Euler(lEulerStart);
	}
	public static Quaternion OrientToGround(Vector3 inGroundUp,Vector3 inForward , Vector3 inRight)
	{
		// A forward exactly along the normal would make the cross products zero, so it is first
		// tilted 10 degrees about inRight.
		if(inForward == inGroundUp)
		{
			inForward = RotateVector(10,inForward,inRight);	
		}
		else if(inForward == -inGroundUp)
		{
			inForward = RotateVector(-10,inForward,inRight);	
		}
		
		// The double cross product strips the normal component of forward, leaving a direction in
		// the ground plane for LookRotation.
		inForward = Vector3.Cross(Vector3.Cross(inGroundUp,inForward),inGroundUp);
		return Quaternion.LookRotation(inForward,inGroundUp);			
	}
	public static Vector3 RotateVector(float inAngleAmount, Vector3 inVector,Vector3 inAxisVector)
	{
		if(inAngleAmount == 0)
			return inVector;

		return Quaternion.AngleAxis(inAngleAmount,inAxisVector) * inVector;
	}
	public static void StampTextureColors(ref Color[] inTextureColors, int inTextureWidth , int inTextureHeight, ref Color[] inStampColors , int inStampWidth, int inStampHeight, int inX , int inY)
	{
		int lIndex = 0;
		int lStampRowWidth = inStampWidth;
		// The stamp is clipped at the texture's right and bottom edges. Each pixel adds the stamp
		// colour scaled by its alpha and adds that alpha, so overlapping stamps accumulate and can
		// exceed 1.
		if(inX+inStampWidth > inTextureWidth){
			inStampWidth-=(((inX+inStampWidth)-inTextureWidth));
		}
		if(inY+inStampHeight > inTextureHeight){
			inStampHeight-=(((inY+inStampHeight)-inTextureHeight));
		}

		Color lColor;
		for(int j=0; j<inStampHeight; j++)
		{
			lIndex = ((inY+j)*inTextureWidth)+inX;
			for(int i=0; i<inStampWidth; i++)
			{	
				lColor = inStampColors[j*lStampRowWidth+i];
				inTextureColors[lIndex].r+=lColor.r*lColor.a;
				inTextureColors[lIndex].g+=lColor.g*lColor.a;
				inTextureColors[lIndex].b+=lColor.b*lColor.a;
				inTextureColors[lIndex].a+=lColor.a;
				lIndex++;
			}
		}
	}
	
	public static void Shake(float inX, float inY, float inZ, float inT, Transform inTransform, Vector3 inBasePos,Space inSpace=Space.Self)
	{
		// Each axis with a non-zero amount is offset from the base by NoMathFx.Bounce(inT) times
		// that amount. The transform is set from the base rather than moved, so repeated calls do
		// not accumulate.
		if(inX!=0){
			inBasePos.x += NoMathFx.Bounce(inT)*inX;
		}
		
		if(inY!=0){
			inBasePos.y += NoMathFx.Bounce(inT)*inY;
		}
		
		if(inZ!=0.0f){
			inBasePos.z += NoMathFx.Bounce(inT)*inZ;
		}
		
		switch(inSpace)
		{
		case Space.World:
			inTransform.position = inBasePos;
			break;
		case Space.Self:
			inTransform.localPosition = inBasePos;
			break;
		}	
	}
	public static void VRClick(Camera inCamera = null)
	{
		// Falls back to the main camera and does nothing when none exists.
		if(inCamera == null){
			inCamera = Camera.main;
		}
		
		if(inCamera == null){
			return;
		}
		
		List<RaycastResult> lRaycastResults = new List<RaycastResult>();
		NoButtonEvents lNoButtonEvents;
		
		PointerEventData lPointerEventData = new PointerEventData(EventSystem.current);
		// A point just ahead of the camera projects to the view centre, which serves as a gaze
		// pointer.
		lPointerEventData.position = inCamera.WorldToScreenPoint(inCamera.transform.position+(inCamera.transform.forward*0.01f));
		EventSystem.current.RaycastAll(lPointerEventData,lRaycastResults);
		
		for (int i = 0; i < lRaycastResults.Count; i++) 
		{
			// Every hit carrying NoButtonEvents gets a click, not only the topmost. No down or up
			// events are sent.
			lNoButtonEvents = lRaycastResults[i].gameObject.GetComponent<NoButtonEvents>();
			
			if(lNoButtonEvents !=null)
			{
				lNoButtonEvents.OnPointerClick(lPointerEventData);	
			}
		}
	}
}
