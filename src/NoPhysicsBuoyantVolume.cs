using UnityEngine;

/// <summary>
/// Sphere buoyancy against a surface sampled by GetSurfacePos; forces go to mOnBuoyancyUpdated
/// rather than to the body.
/// </summary>
public class NoPhysicsBuoyantVolume : MonoBehaviour 
{
	public delegate void OnBuoyancyUpdated(Vector3 inPos, Vector3 inBuoyancyForce, Rigidbody inRigidBody, float inPercentSubmerged);

	public bool 					mIsDebug;
	public float 					mRadius = 0.5f;
	public bool 					mIsHorizontalForceActive = true;
	public OnBuoyancyUpdated 		mOnBuoyancyUpdated;
	public Rigidbody 				mRigidbody;

	private bool 					mIsActive = true;
	private const float KWATER_DENSITY = 1030.0f;
	private bool					mIsUnderwater;
	private float					mDepthLeft;
	private float 					mDepthRight;
	private float 					mDiameter;
	private float 					mVolumeSubmerged;
	private float 					mVolumeCompletelySubmerged;
	private Vector3 				mBuoyancyForce;
	private Vector3 				mSurfacePos0;
	private Vector3					mSurfacePos1;

	private void Awake()
	{
		mVolumeSubmerged = 0;
		mDiameter = mRadius * 2.0f;
		// Full sphere volume, 4/3*pi*r^3; r = 0.5 gives about 0.524.
		mVolumeCompletelySubmerged = ((4.0f/3.0f)*Mathf.PI*Mathf.Pow(mRadius,3));
		mBuoyancyForce = new Vector3();
	}

	private float GetDepth(Vector3 inPos)
	{
		return GetSurfacePos(inPos).y - inPos.y;
	}

	/// <summary>
	/// Always returns the origin, so the surface sits at height 0 and every depth is -y.
	/// </summary>
	private Vector3 GetSurfacePos(Vector3 inPos)
	{
		// not applicable yet
		return Vector3.zero;
	}

	public bool IsUnderwater
	{
		get { return mIsUnderwater; }
	}

	public float GetVolumeCompletelySubmerged()
	{
		return mVolumeCompletelySubmerged;
	}

	private void FixedUpdate()
	{
		if(mIsActive)
		{
			UpdateOceanHitData();
			UpdateForces();
		}
	}

	public Vector3 GetBuoyancyForce()
	{
		return mBuoyancyForce;
	}

	/// <summary>
	/// Returns the submerged height, from 0 to the diameter, by intersecting the line between two
	/// surface samples with the sphere.
	/// </summary>
	private float GetHeightOfWater()
	{
		// valid up to and including 2 * radiius
		// undefined for height greater than 2 * radius

		// Do quadratic formula to find points that intersect sphere
		// where point = start + dir * t
		// solve for t to get two roots
		// where t0, intersect top of sphere t1, intersects bottom of sphere
		// where A*t*t + B*t + C = 0

		float a, b, c;
		float q;
		float t0, t1;

		Vector3 left = transform.position;
		// Samples are taken one radius ahead and behind along z.
		left.z += mRadius;

		Vector3 surfaceLeft = GetSurfacePos(left);

		left.z -= mDiameter;

		Vector3 surfaceRight = GetSurfacePos(left);

		Vector3 dir = new Vector3();
		Vector3 start = transform.position;

		dir.x = surfaceRight.x - surfaceLeft.x;
		dir.y = surfaceRight.y - surfaceLeft.y;
		dir.z = surfaceRight.z - surfaceLeft.z;
		
		a = dir.x * dir.x + dir.y * dir.y + dir.z * dir.z; // ||V||^2
		
		b = 2 * (dir.x * (surfaceLeft.x - start.x) + dir.y * (surfaceLeft.y - start.y) + dir.z * (surfaceLeft.z - start.z));
		
		// c = ||point - start||^2 - r^2
		c = start.x * start.x + start.y * start.y + start.z * start.z;
		c += surfaceLeft.x * surfaceLeft.x + surfaceLeft.y * surfaceLeft.y + surfaceLeft.z * surfaceLeft.z;
		c -= 2 * (start.x * surfaceLeft.x + start.y * surfaceLeft.y + start.z * surfaceLeft.z);
		c -= mRadius * mRadius;

		q = b * b - 4.0f * a * c; // calculate root

		// With near-identical samples (a close to 0) or no intersection the sphere counts as fully
		// submerged.
		if(Mathf.Abs(a) < 0.01 || q < 0) // if no root  or orbit is just (a*x)+b=0
			return mDiameter;

		t0 = (-b + Mathf.Sqrt(q)) / (2 * a);
		t1 = (-b - Mathf.Sqrt(q)) / (2 * a);

		// use roots to find where points intersect sphere
		Vector3 A = surfaceLeft + t0 * (surfaceRight - surfaceLeft);
		Vector3 B = surfaceLeft + t1 * (surfaceRight - surfaceLeft);

		float d = Vector3.Distance(A, B);
		Vector3 displacement = -Vector3.Normalize(B - A);

		// Midpoint of the chord; its distance from the centre tells how deep the surface cuts the
		// sphere.
		Vector3 nPoint = B + displacement * (d * 0.5f);
		d = Vector3.Distance(nPoint, transform.position);

		// find height submerged
		float h = 0.0f;

		// mid point is at or above the sphere center
		if(nPoint.y >= transform.position.y) 
			h = 0.5f + (d / mDiameter);
		else
			h = (mRadius - d) / mDiameter;

		return h * mDiameter;
	}

	private void OnDrawGizmos()
	{
		if(!mIsActive)
			return;

		Gizmos.DrawWireSphere(transform.position, mRadius);
	}

	public void SetIsActive(bool inIsActive)
	{
		mIsActive = inIsActive;
	}

	/// <summary>
	/// Runs after UpdateOceanHitData in the same step, using the depths and volume it stored.
	/// </summary>
	private void UpdateForces()
	{
		// there has been a change in the ocean data point 
		if(mIsUnderwater)
		{
			// Fraction of the full volume, 0 to 1.
			float percentSubmerged = mVolumeSubmerged / mVolumeCompletelySubmerged;

			// upward buoyancy, up is negative because gravity is inverted
			mBuoyancyForce.y = mVolumeSubmerged * KWATER_DENSITY * -Physics.gravity.y;//(g * rho  * volume)

			if(mIsHorizontalForceActive)
			{
				// horizontal buoyancy based on volume displacement accross the face of the sphere
				//F_H = (p)(g)[Vm]dx/dy
				// Vm = vol. of displaced liquid, dx = length, dy = width, p = density of water
				mBuoyancyForce.z = KWATER_DENSITY * Physics.gravity.y * mVolumeSubmerged * ((mDepthLeft - mDepthRight) / mRadius);
			}

			// Called only while underwater; nothing is sent once the sphere leaves the water.
			if(mOnBuoyancyUpdated != null)
				mOnBuoyancyUpdated(transform.position, mBuoyancyForce, mRigidbody, percentSubmerged);
		}	
	}

	/// <summary>
	/// Sets mIsUnderwater, the side depths and the submerged volume for this step.
	/// </summary>
	private void UpdateOceanHitData()
	{
		// sample the surface at the bottom of the sphere

		Vector3 point = new Vector3(transform.position.x, transform.position.y - mRadius, transform.position.z);
		Vector3 surfacePos = GetSurfacePos(point);

		// surface is above the bottom of the sphere
		if(surfacePos.y > point.y)
		{
			mIsUnderwater = true;

			//Recalculate submerged depth now
			point.z += mRadius;
			point.y += mRadius;

			// calculate depths at left and right side of sphere
			mDepthLeft = GetDepth(point);
			point.z -= mRadius * 2;
			mDepthRight = GetDepth(point);

			// height of water will either be above, below or inside sphere
			// find it and store the submerged volume
			float h = GetHeightOfWater();

			// sphere is completely submerged
			if(h >= mDiameter)
			{
				mVolumeSubmerged = mVolumeCompletelySubmerged;
				return;
			}
			
			// sphere is completely above water
			if(h <= 0.0f)
			{
				mIsUnderwater = false;
				mVolumeSubmerged = 0.0f;
				return;
			}

			// sphere is part submerged
			float r = Mathf.Sqrt(h * (mDiameter - h));
			mVolumeSubmerged = (1.0f / 6.0f * Mathf.PI * h) * (3 * Mathf.Pow(r, 2) + Mathf.Pow(h, 2));

			return;
		}

		// Only this path clears the last force; the other two early returns keep it.
		mIsUnderwater = false;
		mVolumeSubmerged = 0.0f;
		mBuoyancyForce = Vector3.zero;
	}
}
