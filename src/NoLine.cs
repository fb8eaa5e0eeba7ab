/*
 * Stores a polyline as world-space points, with a cumulative distance and an optional rotation for
 * each point, and answers lookups by distance along it. Assigning points rebuilds the distance
 * table, so distances[i] is the path length from the first point to point i, and the last entry is
 * the total length. Rotations are only stored here: they are assigned from outside through the
 * rotations property and read back by GetRotation, which walks the distance table to find the
 * segment. GetClosestPoint projects a position onto the segments beside the nearest vertex and
 * reports how far along the line that projection lies.
 */
using UnityEngine;


public class NoLine : MonoBehaviour {

	/// <summary>
	/// Gives a new component a two-point line one unit long along x, so lookups have at least one
	/// segment; assigning through the property also builds the distances {0, 1}.
	/// </summary>
	private void Awake() {
		if ( points == null )
			points = new Vector3[]{
				new Vector3(  0, 0, 0 ),
				new Vector3(  1, 0, 0 )
			};
	}

	/// <summary>
	/// Drops all three arrays; until points is assigned again, distance, firstPoint and the lookups
	/// that index these arrays will throw.
	/// </summary>
	public void Clear() {
		mPoints = null;
		mDistances = null;
		mRotations = null;
	}

	/// <summary>
	/// Vertices are compared first, so only the one or two segments touching the nearest vertex are
	/// tested, not every segment. outDistance is the path length to the returned point, read from
	/// the line's distance table.
	/// </summary>
	public static Vector3 GetClosestPoint( NoLine inLine, Vector3 inPos, out float outDistance ) {
		Vector3 v1, v2, n1;

		Vector3 ret1 = Vector3.zero, ret2 = Vector3.zero;

		Vector3[] points = inLine.points;
		float[] sqrDists = new float[ points.Length ];
		int closestIndex = 0;
		int i1 = 1;
		int i2 = 1;

		// find the two closest set of points
		for ( int i = 0; i < points.Length; i++ ){
			sqrDists[i] = (inPos - points[i]).sqrMagnitude;
		}

		for ( int i = 1; i < sqrDists.Length; i++ ) {
			if ( sqrDists[i] < sqrDists[closestIndex] ) {
				closestIndex = i;
			}
		}


		// At either end only one neighbour exists, so i1 and i2 name the same neighbour; for an
		// interior vertex, the segments before and after it are both tried. Example: with four
		// points and the nearest at index 2, i1 = 1 and i2 = 3.
		if ( closestIndex == 0 ) {
			i1 = 1;
			i2 = 1;
		} else if ( closestIndex == sqrDists.Length - 1 ) {
			i1 = sqrDists.Length - 2;
			i2 = i1;
		} else {
			i1 = closestIndex - 1;
			i2 = closestIndex + 1;
		}


		// set the two lines
		v1 = points[i1] - points[closestIndex];
		n1 = Vector3.Normalize( v1 );
		// This is the scalar projection of the offset onto the unit direction, clamped to the
		// segment length so the result stays between the vertex and its neighbour. Example: vertex
		// at the origin, neighbour at (2,0,0) and inPos at (3,1,0) give f1 = 3, clamped to 2, so
		// ret1 = (2,0,0).
		float f1 = Vector3.Dot( inPos - points[closestIndex], n1 ) / Vector3.Dot( n1, n1 );
		ret1 = points[closestIndex] + Mathf.Clamp( f1, 0, Vector3.Magnitude( v1 ) ) * n1;

		v2 = points[i2] - points[closestIndex];
		n1 = Vector3.Normalize( v2 );
		float f2 = Vector3.Dot( inPos - points[closestIndex], n1 ) / Vector3.Dot( n1, n1 );
		ret2 = points[closestIndex] + Mathf.Clamp( f2, 0, Vector3.Magnitude( v2 ) ) * n1;

		// The distance table is indexed at whichever of the two points comes first on the line,
		// and the length from that point to the projection is added.
		if ( Vector3.Distance( inPos, ret1 ) < Vector3.Distance( inPos, ret2 ) ) {
			if ( closestIndex < i1 ) {
				outDistance = inLine.distances[closestIndex] + Vector3.Magnitude( ret1 - points[closestIndex] );
			} else {
				outDistance = inLine.distances[i1] + Vector3.Magnitude( ret1 - points[i1] );
			}

			return ret1;
		}

		if ( closestIndex < i2 ) {
			outDistance = inLine.distances[closestIndex] + Vector3.Magnitude( ret2 - points[closestIndex] );
		} else {
			outDistance = inLine.distances[i2] + Vector3.Magnitude( ret2 - points[i2] );
		}

		return ret2;
	}

	public static Vector3 GetClosestPoint( NoLine inLine, Vector3 inPos ) {
		float dist = 0f;
		return GetClosestPoint( inLine, inPos, out dist );
	}

	public Quaternion GetRotation( float inDistance ) {
		return GetRotation( inDistance, false );
	}

	/// <summary>
	/// Finds the first point whose cumulative distance reaches inDistance and uses the segment that
	/// ends there. Unsmoothed, it returns the rotation at the segment's start; smoothed, it slerps
	/// the two end rotations by the fraction along the segment, e.g. distances {0, 4} and
	/// inDistance 1 give f = 0.25. A distance past the end returns identity.
	/// </summary>
	public Quaternion GetRotation( float inDistance, bool inIsSmoothed ) {
		float f = 0f;
		for ( int i = 1; i < mDistances.Length; i++ ) {
			if ( mDistances[i] >= inDistance ) {
				if ( inIsSmoothed ) {
					f = ( inDistance - mDistances[i - 1] ) / ( mDistances[i] - mDistances[i - 1] );
					return Quaternion.Slerp( mRotations[i - 1], mRotations[i], f );
				} else {
					return mRotations[i - 1];
				}
			}
		}

		return Quaternion.identity;
	}


	/// <summary>
	/// Draws each segment with Debug.DrawLine and, when normals are enabled, a green up ray and a
	/// red right ray for every stored rotation that has a matching point.
	/// </summary>
	private void OnDrawGizmos() {
		if ( mPoints == null || mPoints.Length < 2 )
			return;

		for ( int i = 0; i < mPoints.Length - 1; i++ ) {
			Debug.DrawLine( mPoints[i], mPoints[i + 1], mColor );
		}

		if ( !mIsDrawNormals || mRotations == null ) {
			return;
		}

		for ( int i = 0; i < mRotations.Length; i++ ) {
			if ( i < mPoints.Length ) {
				Gizmos.color = Color.green;
				Gizmos.DrawRay( mPoints[i], mRotations[i] * Vector3.up * mNormalSize );
				Gizmos.color = Color.red;
				Gizmos.DrawRay( mPoints[i], mRotations[i] * Vector3.right * mNormalSize );
			}
		}
	}

	
	public float distance {
		get {
			// Total path length, read from the last cumulative entry, so it needs points to have
			// been assigned.
			return mDistances[mDistances.Length - 1];
		}
	}
	public float[] distances {
		get {
			return mDistances;
		}
	}
	public Quaternion[] rotations {
		get {
			return mRotations;
		}
		set {
			mRotations = value;
		}
	}
	/// <summary>
	/// Each rotation is re-expressed relative to this transform's current world rotation; a new
	/// array is computed on every read.
	/// </summary>
	public Quaternion[] localRotations {
		get {
			Quaternion[] ret = new Quaternion[mRotations.Length];
			for ( int i = 0; i < ret.Length; i++ ) {
				ret[i] = Quaternion.Inverse( transform.rotation ) * mRotations[i];
			}
			return ret;
		}
	}
	public Vector3 firstPoint {
		get { return mPoints[0]; }
	}
	public Vector3 lastPoint {
		get { return mPoints[mPoints.Length - 1]; }
	}			
	/// <summary>
	/// Converts the stored world-space points into this transform's local space; a new array is
	/// returned on every read.
	/// </summary>
	public Vector3[] localPoints {
		get {
			Vector3[] ret = new Vector3[points.Length];
			for ( int i = 0; i < mPoints.Length; i++ ) {
				ret[i] = transform.InverseTransformPoint( mPoints[i] );
			}
			return ret;
		}
	}
	public Vector3[] points {
		get {
			return mPoints;
		}
		// The distance array is reused when the count matches. Entry 0 is never written here, so
		// it keeps the zero a new array starts with, and each later entry adds one segment length.
		// Example: points (0,0,0), (3,0,0), (3,4,0) give {0, 3, 7}.
		set {
			mPoints = value;
			if ( mDistances == null || mDistances.Length != mPoints.Length ) {
				mDistances = new float[mPoints.Length];
			}

			for ( int i = 1; i < mPoints.Length; i++ ) {
				mDistances[i] = mDistances[i - 1] + Vector3.Distance( mPoints[i], mPoints[i - 1] );
			}
		}
	}


	/// <summary>
	/// Serialized but hidden from the Inspector; points and distances keep the same length because
	/// the points setter resizes the distance array.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private Vector3[] mPoints;
	[HideInInspector]
	[SerializeField]
	private float[] mDistances;
	[HideInInspector]
	[SerializeField]
	private Quaternion[] mRotations;

	public bool mIsDrawNormals;
	public float mNormalSize = 0.1f;

	public Color mColor = Color.white;
}
