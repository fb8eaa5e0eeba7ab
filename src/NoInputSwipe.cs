/*
 * Classifies a mouse drag into one of eight directions. Each Update first converts the pointer to
 * 0..1 screen coordinates, then tracks presses and releases of any of three mouse buttons,
 * recording the start point. Finally it compares the current point with that start. The result,
 * read through swipeDir, stays kNone until the pointer has moved mSwipeThreshold away, then
 * updates every frame while a button is held and resets to kNone on release.
 */
using UnityEngine;
using UnityEngine.Events;

public class NoInputSwipe : MonoBehaviour
	{
	[Range(0, 1f)]
	public float			mSwipeThreshold				= 0.025f;


	public enum SwipeDir
		{
		kUp,
		kDown,
		kLeft,
		kRight,
		kLeftUp,
		kLeftDown,
		kRightUp,
		kRightDown,
		kNone,
		}

	public SwipeDir				swipeDir
		{
		get{return mSwipeDir;}
		}

	/// <summary>
	/// An axis counts as pure only when the other axis moved less than a quarter as much. For
	/// example, aX 0.02 and aY 0.1 give 0.02 &lt; 0.025, which is kUp, while aX 0.05 and aY 0.1
	/// give a diagonal.
	/// </summary>
	private const float			kSwipeDiagonalThreshold		= 0.25f;
	private bool				mIsSwipeThresholdBroken;


	private bool				mIsTouching;
	private SwipeDir			mSwipeDir;
	private Vector2				mNormalizedMouse;
	private Vector2				mFirstTouchNormalizedMouse;


	private void Start()
		{
		mNormalizedMouse			= new Vector2();
		// Filling the position here means a press on the first frame records a real start point.
		UpdateNormalizedMouse();

		mFirstTouchNormalizedMouse	= new Vector2();
		mSwipeDir					= SwipeDir.kNone;
		}


	private void Update()
		{
		UpdateNormalizedMouse();

		UpdateIsTouching();
		// Touch state is updated before the direction, so a press records this frame's normalized
		// position as its start.
		UpdateSwipeDir();
		}


	private void UpdateNormalizedMouse()
		{
		mNormalizedMouse.x = Input.mousePosition.x / Screen.width;
		mNormalizedMouse.y = Input.mousePosition.y / Screen.height;

		mNormalizedMouse.x = Mathf.Clamp(mNormalizedMouse.x, 0, 1f);
		mNormalizedMouse.y = Mathf.Clamp(mNormalizedMouse.y, 0, 1f);
		}



	private void UpdateIsTouching()
		{
		if(mIsTouching == true)
			{
			if(Input.GetMouseButton(0) == false &&
				Input.GetMouseButton(1) == false &&
				Input.GetMouseButton(2) == false)
				{
				mIsTouching					= false;
				mIsSwipeThresholdBroken		= false;
				mSwipeDir					= SwipeDir.kNone;
				}
			
			}
		else
			{
			if(	Input.GetMouseButton(0) == true ||
				Input.GetMouseButton(1) == true ||
				Input.GetMouseButton(2) == true)
				{
				mIsTouching = true;
				mFirstTouchNormalizedMouse.x = mNormalizedMouse.x;
				mFirstTouchNormalizedMouse.y = mNormalizedMouse.y;
				}
			}
		}


	private void UpdateSwipeDir()
		{
		if(mIsTouching == false)
			{
			mSwipeDir = SwipeDir.kNone;
			return;
			}


		// Once crossed, the threshold stays broken until release, so dragging back near the start
		// still reports a direction.
		if(mIsSwipeThresholdBroken == false)
			{
			if(Vector2.Distance(mNormalizedMouse, mFirstTouchNormalizedMouse) < mSwipeThreshold)
				{
				return;
				}

			mIsSwipeThresholdBroken = true;
			}


		float aX = Mathf.Abs(mNormalizedMouse.x - mFirstTouchNormalizedMouse.x);
		float aY = Mathf.Abs(mNormalizedMouse.y - mFirstTouchNormalizedMouse.y);

		// Equal coordinates take the right and up branches.
		if(mNormalizedMouse.x >= mFirstTouchNormalizedMouse.x)
			{
			if(mNormalizedMouse.y >= mFirstTouchNormalizedMouse.y)
				{
				if(aX < aY * kSwipeDiagonalThreshold)
					{
					mSwipeDir = SwipeDir.kUp;
					}
				else if(aY < aX * kSwipeDiagonalThreshold)
					{
					mSwipeDir = SwipeDir.kRight;
					}
				else
					{
					mSwipeDir = SwipeDir.kRightUp;
					}
				}
			else
				{
				if(aX < aY * kSwipeDiagonalThreshold)
					{
					mSwipeDir = SwipeDir.kDown;
					}
				else if(aY < aX * kSwipeDiagonalThreshold)
					{
					mSwipeDir = SwipeDir.kRight;
					}
				else
					{
					mSwipeDir = SwipeDir.kRightDown;
					}
				}
			}
		else
			{
			if(mNormalizedMouse.y >= mFirstTouchNormalizedMouse.y)
				{
				if(aX < aY * kSwipeDiagonalThreshold)
					{
					mSwipeDir = SwipeDir.kUp;
					}
				else if(aY < aX * kSwipeDiagonalThreshold)
					{
					mSwipeDir = SwipeDir.kLeft;
					}
				else
					{
					mSwipeDir = SwipeDir.kLeftUp;
					}
				}
			else
				{
				if(aX < aY * kSwipeDiagonalThreshold)
					{
					mSwipeDir = SwipeDir.kDown;
					}
				else if(aY < aX * kSwipeDiagonalThreshold)
					{
					mSwipeDir = SwipeDir.kLeft;
					}
				else
					{
					mSwipeDir = SwipeDir.kLeftDown;
					}
				}
			}
		}
	}
