/*
 * Moves the NoLinePoint on the same GameObject each frame by mVel units per second. kLoop wraps
 * from one end to the other and keeps moving, kHold stops at the end and switches itself to kStop,
 * and kStop does nothing.
 */
using UnityEngine;



[RequireComponent( typeof( NoLinePoint ) )]
public class NoLinePointMover : MonoBehaviour {

	public enum Repeat {
		kLoop = 0,
		kHold = 1,
		kStop = 2
	}

	public delegate void OnMoverAction();
	public event OnMoverAction HandleEndOfLine;

	public delegate void OnMoverFloat( float inFloat );
	public event OnMoverFloat HandleEndOfLineWithOverage;

	private void Awake() {
		mLinePoint = GetComponent<NoLinePoint>();
	}

	private void Update() {
		if ( mLinePoint.line == null ) {
			return;
		}

		switch ( mRepeat ) {
			case Repeat.kLoop:
				// Wrapping happens on the frame after an end is reached. Moving forward at percent
				// 1 resets to the start; moving backward at percent 0 jumps the full length to the
				// end. The frame's step is then applied.
				if ( mVel > 0f && mLinePoint.mPercent == 1f ) {
					mLinePoint.Reset();
					if ( HandleEndOfLine != null ) {
						HandleEndOfLine();
					}
				} else if ( mVel < 0f && mLinePoint.mPercent == 0f ) {
					mLinePoint.TranslateAlongLine( mLinePoint.line.distance );
					if ( HandleEndOfLine != null ) {
						HandleEndOfLine();
					}
				}
				mLinePoint.TranslateAlongLine( mVel * Time.deltaTime );
				break;

			case Repeat.kHold:
				float currDist = mVel * Time.deltaTime;
				float prevDist = mLinePoint.distance;
				mLinePoint.TranslateAlongLine( currDist );

				// Only the far end counts, so a negative velocity in kHold stops at the start
				// without an event. The overage is how far the step would have passed the end;
				// e.g. at distance 9.5 of 10 with a 1-unit step, it is 0.5.
				if ( mLinePoint.isAtEnd ) {
					mRepeat = Repeat.kStop;
					if ( HandleEndOfLine != null ) {
						HandleEndOfLine();
					}

					if ( HandleEndOfLineWithOverage != null ) {
						float diff = currDist + prevDist > mLinePoint.line.distance ? prevDist + currDist - mLinePoint.line.distance : 0f;
						HandleEndOfLineWithOverage( diff );
					}
				}
				break;

			case Repeat.kStop:
				break;
		}
	}


	public float mVel;

	public NoLinePoint mLinePoint;

	public Repeat mRepeat;
}
