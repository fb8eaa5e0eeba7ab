/*
 * Tracks a position at a path distance along a NoLine and can move and turn its own transform to
 * match. All movement goes through TranslateAlongLine, which clamps the distance to the line,
 * finds the segment from the line's cumulative distance table, interpolates the position and then
 * raises HandleMove. mPercent is both an Inspector input and an output: in edit mode, gizmo
 * drawing re-runs Start whenever it changes so the preview follows, and in play mode each move
 * writes back distance divided by total length. Assigning line resets the point to the start.
 */
using UnityEngine;

using Random = UnityEngine.Random;


public class NoLinePoint : MonoBehaviour {

	public delegate void OnAction();
	public event OnAction HandleMove;


	/// <summary>
	/// The point gets a new GameObject of its own; Start logs an error when a line and its point
	/// share one transform.
	/// </summary>
	public static NoLinePoint Create( string inName, NoLine inLine ) {
		GameObject go = new GameObject( inName );
		NoLinePoint lp = go.AddComponent<NoLinePoint>();
		lp.line = inLine;
		return lp;
	}

	private void Awake() {
		mTransform = transform;
	}

	/// <summary>
	/// Places the point at mPercent of the line; the index and distance are zeroed first because
	/// TranslateAlongLine adds to the current distance.
	/// </summary>
	private void Start() {
		mIndex = 0;
		mDistance = 0;

		if ( mLine == null ) {
			return;
		}

		if ( mLine.transform == transform ) {
			Debug.LogError( "LinePoint: LinePoint needs it's own transform so cannot be on the same gameobject as a line" );
		}

		mPos = mLine.points[0];
		TranslateAlongLine( mPercent * mLine.distance );
	}

	/// <summary>
	/// Crosses the directions of the segments around the current index with inForwardVector and
	/// averages the two normalized results. At the first point only the outgoing segment is used,
	/// and at the last point only the incoming one.
	/// </summary>
	public Vector3 GetNormal( Vector3 inForwardVector ) {
		Vector3 v1 = Vector3.zero, v2 = Vector3.zero;
		Vector3[] points = mLine.points;

		if ( mIndex < points.Length - 1 ) {
			v1 = Vector3.Cross( Vector3.Normalize( points[mIndex + 1] - points[mIndex] ), inForwardVector );

			if ( mIndex == 0 ) {
				v2 = v1;
			} else {
				v2 = Vector3.Cross( Vector3.Normalize( points[mIndex] - points[mIndex - 1] ), inForwardVector );
			}
		} else {
			v1 = Vector3.Cross( Vector3.Normalize( points[mIndex] - points[mIndex - 1] ), inForwardVector );
			v2 = v1;
		}
		v1.Normalize();
		v2.Normalize();

		return Vector3.Lerp( v1, v2, 0.5f );
	}

	/// <summary>
	/// In edit mode, mPercent is clamped to 0..1 and the point is placed again only when the value
	/// changes, so the gizmo previews the Inspector setting.
	/// </summary>
	private void OnDrawGizmos() {
		if ( !Application.isPlaying ) {
			if ( mPercent < 0f ) {
				mPercent = 0f;
			}
			if ( mPercent > 1f ) {
				mPercent = 1f;
			}

			if ( mLine != null && mLine.points.Length >= 2 ) {
				// When the cached transform is still empty, Awake is called here before Start
				// moves it.
				if ( mTransform == null ) {
					Awake();
				}

				if ( mLastPercent != mPercent ) {
					mLastPercent = mPercent;
					Start();
				}
			}
		}

		if ( !mIsDebugDraw || mLine == null ) {
			return;
		}

		NoDebug.DrawLocator( mPos, mRadius, mColor );
	}

	/// <summary>
	/// Returns to the first point with percent 0 and snaps the transform there through Update;
	/// HandleMove is not raised.
	/// </summary>
	public void Reset() {
		mIndex = 0;
		mDistance = 0;
		mPercent = 0f;

		if ( mLine == null ) {
			return;
		}

		mPos = mLine.points[0];
		if ( mIsOrientToLine ) {
			mTransform.rotation = mLine.GetRotation( mDistance, mIsOrientSmoothed );
		}
		Update();
	}

	/// <summary>
	/// Always starts from the beginning, so the result does not depend on the current position;
	/// e.g. 0.5 on a 10-unit line lands at distance 5.
	/// </summary>
	public void TranslatePercentOfLine( float inPercent ) {
		Reset();
		TranslateAlongLine( mLine.distance * Mathf.Clamp( inPercent, 0f, 1f ) );
	}

	/// <summary>
	/// inAmount is relative and positive toward the end. Inside the line, the first cumulative
	/// distance greater than the new distance marks the segment end, and the position is lerped by
	/// the fraction within that segment; e.g. distances {0, 3, 7} and distance 5 give index 1 and
	/// fraction 0.5. At or beyond either end, the distance is clamped and the position snaps to
	/// that end point.
	/// </summary>
	public void TranslateAlongLine( float inAmount ) {
		Vector3[] points = mLine.points;
		float[] distances = mLine.distances;

		mDistance += inAmount;
		if ( mDistance > 0f && mDistance < distances[distances.Length - 1] ) {
			for ( int i = 0; i < distances.Length; i++ ) {
				if ( distances[i] > mDistance ) {
					mIndex = i - 1;

					mPos = Vector3.Lerp( points[mIndex], points[mIndex + 1], ( mDistance - distances[mIndex] ) / ( distances[mIndex + 1] - distances[mIndex] ) );
					break;
				}
			}
		} else if ( mDistance <= 0f ) {
			mDistance = 0f;
			mIndex = 0;
			mPos = points[mIndex];
		} else if (mDistance >= distances[distances.Length - 1] ) {
			mDistance = distances[distances.Length - 1];
			mIndex = distances.Length - 1;
			mPos = points[mIndex];
		}

		if ( mIsTransformTranslated && mTransform.position != mPos ) {
			mTransform.position = mPos;
		}
		if ( mIsOrientToLine ) {
			mTransform.rotation = mLine.GetRotation( mDistance, mIsOrientSmoothed );
		}

		// In edit mode, the Inspector value is left as typed.
		if ( Application.isPlaying )
			mPercent = mDistance / mLine.distance;

		if ( HandleMove != null ) {
			HandleMove();
		}
	}

	private void Update() {
		if ( mIsTransformTranslated && mLine != null ) {
			mTransform.position = mPos;
		}
	}


	/// <summary>
	/// This is an exact float comparison. In play mode it holds at the end because the clamped
	/// distance is set to the total length and then divided by it.
	/// </summary>
	public bool isAtEnd {
		get {
			if ( mPercent == 1f )
				return true;

			return false;
		}
	}
	public bool isAtStart {
		get {
			if ( mPercent == 0f )
				return true;

			return false;
		}
	}
	public float distance {
		get {
			return mDistance;
		}
	}
	public float radius {
		set {
			mRadius = value;
		}
	}
	public int index {
		get {
			return mIndex;
		}
	}
	public NoLine line {
		get {
			return mLine;
		}
		set {
			mLine = value;
			Reset();
		}
	}
	/// <summary>
	/// Direction of the segment leading into the current point, or of the first segment at index 0.
	/// </summary>
	public Vector3 dir {
		get {
			Vector3[] points = mLine.points;

			if ( mIndex == 0 ) {
				return Vector3.Normalize( points[mIndex + 1] - points[mIndex] );
			} else {
				return Vector3.Normalize( points[mIndex] - points[mIndex - 1] );
			}
		}
	}
	/// <summary>
	/// When the transform is being driven, its position is returned, so any outside change to the
	/// transform shows here.
	/// </summary>
	public Vector3 pos {
		get { 
			if ( mIsTransformTranslated ) {
				return mTransform.position;
			}

			return mPos;
		}
	}


	public bool mIsDebugDraw = true;
	public bool mIsTransformTranslated = true;
	public bool mIsOrientToLine;
	public bool mIsOrientSmoothed;
	public float mPercent;
	public Color mColor = Color.white;
	public NoLine mLine;

	private float mLastPercent = -1f;
	public float mRadius = 0.1f;
	private int mIndex;
	private float mDistance;
	private Transform mTransform;

	private Vector3 mPos;
}
