/*
 * Static debugging helpers that join values into one console log line, draw gizmo shapes (circles,
 * locator crosses with diamonds, ballistic trajectories, arrows) and wrap fixed-size GUILayout
 * boxes and buttons. Each drawing method sets Gizmos.color itself. The locator and trajectory
 * drawers reset it to white when they finish, while the circle and arrow drawers leave their last
 * colour set. DrawCircle and both DrawArrow overloads step a vector around an axis with
 * NoUtil.RotateVector, and DrawTrajectory reuses DrawLocator to mark a point on the path.
 */
using UnityEngine;

public class NoDebug
	{
	public static float sDebugLineWidths = 1;

	public static void Log(params object[] inObjects)
		{
		string aDesc = "";
		// The separator goes only between items, so Log(1, "a") logs "1  |  a". With no arguments
		// the loop is skipped and an empty line is logged.
		for(int i = 0; i < inObjects.Length; i++)
			{
			if(i == inObjects.Length - 1){aDesc += inObjects[i].ToString();}
			else{aDesc += inObjects[i].ToString() +"  |  ";}
			}

			Debug.Log(aDesc);
		}

	public static void DrawCircle(Vector3 inPos, Vector3 inUp, Vector3 inRight, float inSize, Color inColor, int inCount = 16)
		{
		// With the default count of 16, each step is 22.5 degrees. A count of 0 divides to
		// infinity, but the loop then draws nothing.
		float aStepDegree = 360.0f / inCount;

		// The first point sits at inUp * inSize from the centre, and each later point comes from
		// the previously rotated inUp, so segment i joins point i to point i+1.
		Vector3 aPrevPos = inPos + (inUp * inSize);
		Gizmos.color = inColor;

		for(int i = 0; i < inCount; i++)
			{
			// inUp is overwritten on every pass, so the rotations accumulate, and after inCount
			// steps of aStepDegree they add up to 360.
			inUp = NoUtil.RotateVector(aStepDegree, inUp, inRight);
			Vector3 aNextPos = inPos + (inUp * inSize);
			Gizmos.DrawLine(aPrevPos, aNextPos);

			aPrevPos = aNextPos;
			
			}
		}

	
	public static void DrawLocator(Vector3 inPos, float inSize)
		{
		DrawLocator(inPos, inSize, Color.grey);
		}



	public static void DrawLocator(Vector3 inPos, float inSize, Color inColor)
		{
		// Vector3 is a struct, so moving aVectorRight and inPos here never changes the caller's
		// vector.
		Vector3 aVectorRight = inPos;
		Gizmos.color = Color.green;

		aVectorRight.y += inSize;
		Gizmos.DrawLine(inPos, aVectorRight);

		// This returns aVectorRight to the centre before it is pushed along +x for the red line.
		aVectorRight.y	-= inSize;
		Gizmos.color = Color.red;

		aVectorRight.x += inSize;
		Gizmos.DrawLine(inPos, aVectorRight);

		Gizmos.color = inColor;
		// inPos now marks the bottom point. The four lines below join right to bottom, left to
		// bottom, left to top and right to top, forming a diamond of radius inSize around the
		// original position.
		inPos.y -= inSize;

		Gizmos.DrawLine(aVectorRight, inPos);

		aVectorRight.x -= inSize * 2;
		Gizmos.DrawLine(aVectorRight, inPos);

		inPos.y += inSize * 2;
		Gizmos.DrawLine(aVectorRight, inPos);

		aVectorRight.x += inSize * 2;
		Gizmos.DrawLine(aVectorRight, inPos);

		Gizmos.color = Color.white;
		}


	public static void DrawLocator(Transform inTransform, float inSize, Color inColor)
		{
		DrawLocator(inTransform.up, inTransform.right, inTransform.position, inSize, inColor);
		}


	/// <summary>
	/// Same shape as the world-axis version, but built along the given up and right vectors, so it
	/// follows a transform's rotation. The diamond runs left to up, up to right, right to down,
	/// down to left.
	/// </summary>
	public static void DrawLocator(Vector3 inUp, Vector3 inRight, Vector3 inPos, float inSize, Color inColor)
		{
		Vector3 aStart 	= inPos;
		Vector3 aEnd	= inPos;

		Gizmos.color	= Color.green;
		aEnd = aStart + (inSize * inUp);
		Gizmos.DrawLine(aStart, aEnd);

		Gizmos.color	= Color.red;
		aEnd = aStart + (inSize * inRight);
		Gizmos.DrawLine(aStart, aEnd);

		Gizmos.color	= inColor;
		aStart = inPos + (inSize * -inRight);
		aEnd = inPos + (inSize * inUp);
		Gizmos.DrawLine(aStart, aEnd);

		aStart = inPos + (inSize * inRight);
		Gizmos.DrawLine(aEnd, aStart);

		aEnd = inPos + (inSize * -inUp);
		Gizmos.DrawLine(aStart, aEnd);

		aStart = inPos + (inSize * -inRight);
		Gizmos.DrawLine(aEnd, aStart);

		Gizmos.color = Color.white;

		}



	public static void DrawTrajectory(Vector3 inPos, Vector3 inVel, float inTime, Vector3 inGravity, Color inColor, bool inIsDrawPoint, float inPointTime, Color inPointColor, float inPointSize)
		{
		bool	aIsDrewPoint	= false;
		// A step of about 1/60 second, so inTime 1 gives (int)(1 / 0.01666) = 60 segments.
		float	aStep			= 0.01666f;
		float	aPointTimer		= 0;

		int		aMaxStep		= (int)(inTime / aStep);
		Gizmos.color			= inColor;

		Vector3	aCurPoint		= inPos;
		Vector3 aNextPoint		= inPos;

		for(int i = 0; i < aMaxStep; i++)
			{
			// Velocity is updated before it moves the point, so each segment already includes that
			// step's gravity.
			inVel				+= inGravity * aStep;
			aNextPoint			= aCurPoint + (inVel * aStep);
			Gizmos.DrawLine(aCurPoint, aNextPoint);
			aCurPoint			= aNextPoint;

			if(inIsDrawPoint == true && aIsDrewPoint == false)
				{
				aPointTimer += aStep;
				// The marker is drawn once, at the first step whose accumulated time exceeds
				// inPointTime. If the loop ends before that, no marker appears.
				if(aPointTimer > inPointTime)
					{
					DrawLocator(aCurPoint, inPointSize, inPointColor);
					aIsDrewPoint = true;
					}
				}
			}
		Gizmos.color = Color.white;
		}
	

	public static void DrawArrow(Vector3 inStartPos, Vector3 inEndPos, Vector3 inUp, float inHeadSize, Color inColor, bool isFlatLined = false)
		{
		Gizmos.color = inColor;
		Gizmos.DrawLine(inStartPos, inEndPos);

		// This is a vector of length inHeadSize pointing from start toward end. Both barbs are
		// drawn from inStartPos, turned 45 and then a further -90 about inUp.
		Vector3 aArrowEnd = Vector3.Normalize(inStartPos - inEndPos) * -inHeadSize;
		aArrowEnd = NoUtil.RotateVector(45, aArrowEnd, inUp);
		Gizmos.DrawRay(inStartPos, aArrowEnd);

		aArrowEnd = NoUtil.RotateVector(-90, aArrowEnd, inUp);
		Gizmos.DrawRay(inStartPos, aArrowEnd);

		if(isFlatLined == true)
			{
			// The extra turns of -45 and then 180 bring the last two rays to -90 and +90 from the
			// shaft direction, adding a crossbar at the start.
			aArrowEnd = NoUtil.RotateVector(-45, aArrowEnd, inUp);
			Gizmos.DrawRay(inStartPos, aArrowEnd);

			aArrowEnd = NoUtil.RotateVector(180, aArrowEnd, inUp);
			Gizmos.DrawRay(inStartPos, aArrowEnd);
			}
		}



	public static void DrawArrow(Vector3 inPos, Vector3 inDir, Vector3 inUp, float inHeadSize, float inLength, Color inColor, bool isFlatLined = false)
		{
		Gizmos.color = inColor;
		// The shaft runs backward from inPos along -inDir, so inPos is the tip.
		Gizmos.DrawLine(inPos, inPos + (-inDir * inLength));

		Vector3 aArrowEnd = -inDir * inHeadSize;
		aArrowEnd = NoUtil.RotateVector(45, aArrowEnd, inUp);
		// The head vector was already scaled by inHeadSize at 179 and is scaled again here, so
		// barb length is inHeadSize squared times the length of inDir. For example, a head size of
		// 0.5 with a unit direction gives barbs 0.25 long.
		Gizmos.DrawLine(inPos, inPos + (aArrowEnd * inHeadSize));

		aArrowEnd = NoUtil.RotateVector(-90, aArrowEnd, inUp);
		Gizmos.DrawLine(inPos, inPos + (aArrowEnd * inHeadSize));


		if(isFlatLined == true)
			{
			aArrowEnd = NoUtil.RotateVector(-45, aArrowEnd, inUp);
			Gizmos.DrawLine(inPos, inPos + (aArrowEnd * inHeadSize));

			aArrowEnd = NoUtil.RotateVector(180, aArrowEnd, inUp);
			Gizmos.DrawLine(inPos, inPos + (aArrowEnd * inHeadSize));
			}
		}


	public static void GuiBox(int inWidth, int inHeight, string inContent)
		{

		GUILayout.Box(inContent, 
						GUILayout.Width(inWidth), 
						GUILayout.Height(inHeight));

		}

	public static bool GuiButton(int inWidth, int inHeight, string inContent)
		{

		// GUILayout.Button returns true only during the event pass in which the click happens.
		if(GUILayout.Button(inContent, 
						GUILayout.Width(inWidth), 
						GUILayout.Height(inHeight)) == true){return true;}
		else{return false;}

		}

	public static GUILayoutOption[] GuiOptionsArray(params GUILayoutOption[] inOptions)
		{
		// The result is a new array holding the same option references, so later writes to the
		// argument array do not reach it.
		GUILayoutOption[] aArray = new GUILayoutOption[inOptions.Length];
		for(int i = 0; i < inOptions.Length; i++)
			{
			aArray[i] = inOptions[i];
			}
		return aArray;
		}


	
	}
