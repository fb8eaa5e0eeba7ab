/*
 * Holds a min, a max and a value kept between them, and draws random numbers in that span. Setting
 * min or max pulls the value inside the new bound; setting the value clamps it to min first, then
 * to max.
 */
using UnityEngine;


[System.Serializable]
public class NoMathRange {

	/// <summary>
	/// Runs the stored bounds through the setters, which clamp the value.
	/// </summary>
	public NoMathRange() {
		min = mMin;
		max = mMax;
	}

	public NoMathRange( float inMin, float inMax ) {
		min = inMin;
		max = inMax;
	}

	public float GetRandomFloat() {
		return Random.Range( mMin, mMax );
	}

	/// <summary>
	/// Unity's integer Random.Range excludes the max, and the casts truncate toward zero; e.g. a
	/// range of 1.9 to 5.7 yields 1, 2, 3 or 4.
	/// </summary>
	public int GetRandomInt() {
		return Random.Range( (int)mMin, (int)mMax );
	}

	public float distance {
		get { return Mathf.Abs( mMax - mMin ); }
	}
	public float min {
		get {
			return mMin;
		}
		set {
			mMin = value;
			if ( mValue < mMin ) {
				mValue = mMin;
			}
		}
	}
	public float max {
		get {
			return mMax;
		}
		set {
			mMax = value;
			if ( mValue > mMax ) {
				mValue = mMax;
			}
		}
	}
	/// <summary>
	/// If min exceeds max, a value below min becomes min even though min is above max.
	/// </summary>
	public float value {
		get { return mValue; }
		set {
			if ( value < mMin ) {
				value = mMin;
			} else if ( value > mMax ) {
				value = mMax;
			}
			mValue = value;
		}
	}

	[SerializeField]
	private float mMin;
	[SerializeField]
	private float mMax;
	[SerializeField]
	private float mValue;
}
