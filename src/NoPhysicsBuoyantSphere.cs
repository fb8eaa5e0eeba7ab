using UnityEngine;

/// <summary>
/// Computes buoyancy and drag for one sphere each physics step and reports them through
/// HandleBuoyancyForce.
/// </summary>
public class NoPhysicsBuoyantSphere : MonoBehaviour 
{
	public delegate void OnForceUpdate(Vector3 inForce, Vector3 inPos);
	/// <summary>
	/// Listeners write the surface height and normal for the given position; without one the
	/// surface is y = 0 facing up.
	/// </summary>
	public delegate void OnSurfaceInfoRequest(Vector3 inPos, ref float inHeight, ref Vector3 inNormal);
	public event OnForceUpdate HandleBuoyancyForce;
	public event OnSurfaceInfoRequest HandleSurfaceInfoRequest; 

	public float mRadius = 0.5f;
	private float mDiameter;

	private Transform mTransform;
	private Vector3 mLastPos;

	private const float kSPHERE_DRAG_COEFFICIENT = 0.47f; // sphere drag coefficient (unit-less)
	private const float kWATER_DENSITY = 1030.0f;			// value of water density for buoyancy lift (kg/m^3)
	private const float kAIR_DENSITY = 0.96f;				// value of air density for drag (kg/m^3);


	private void Awake()
	{
		// get transform of parent object
		mTransform = transform;
		mDiameter = mRadius * 2.0f;
		mLastPos = mTransform.position;
	}

	private void FixedUpdate()
	{
		// Skips the whole step with no listener, so mLastPos is not updated then either.
		if(HandleBuoyancyForce == null)
			return;

		bool isSurfaceInfo = false;
		float surfaceY = 0;
		float submergedY = 0;
		float submergedVolume = 0;
		Vector3 force = Vector3.zero;
		Vector3 surfaceNorm = Vector3.zero;

		// receive height and normal from surface info
		if(HandleSurfaceInfoRequest != null)
		{
			isSurfaceInfo = true;
			HandleSurfaceInfoRequest(mTransform.position, ref surfaceY, ref surfaceNorm);
		}

		// Depth of the sphere bottom below the surface, capped at the diameter. Example: r = 0.5,
		// centre at y = 0.2, surface 0 gives 0.3.
		submergedY = surfaceY - (mTransform.position.y - mRadius);

		// limit height submerged if too much is submerged
		if(submergedY > mDiameter)
			submergedY = mDiameter;

		// sphere is above surface, active drag
		if(submergedY <= 0.0f)
		{
			// Speed is taken as distance moved per step, not per second.
			float magnitude = Vector3.Magnitude(mTransform.position - mLastPos);
			float dragForce = 0.48f * (magnitude * magnitude) * kAIR_DENSITY * (mRadius * mRadius * Mathf.PI);
			// Zero movement normalizes to a zero vector, so there is no drag.
			Vector3 dragVector = -Vector3.Normalize(mTransform.position - mLastPos);

			force += dragForce * dragVector;
			mLastPos = mTransform.position;
			HandleBuoyancyForce(force, mTransform.position);
			return;
		}

		// calculate buoyant force
		// V_sub = 1/3 * pi * h^2 (3r - h)
		// F = V_sub * p_w * -g = V_sub * p_w * gravity (m/s^2) * dt (s)

		float RhoTimesG = -kWATER_DENSITY * Physics.gravity.y;
		// Spherical cap volume. Example: h = 0.3, r = 0.5 gives pi*0.09*1.2/3, about 0.113.
		submergedVolume = 1.0f / 3.0f * (Mathf.PI * (submergedY * submergedY) * (3 * mRadius - submergedY));
		
		// get buoyancy, has to be devided up smaller than typical because of timing
		float buoyancy = submergedVolume * RhoTimesG * Time.fixedDeltaTime;

		if(isSurfaceInfo)
			force = buoyancy * surfaceNorm;
		else
			force = buoyancy * Vector3.up;

		// drag
		float magnitudeDrag = Vector3.Magnitude(mTransform.position - mLastPos);
		// Depths beyond one radius count as fully submerged for drag.
		float percentSubmerged = Mathf.Clamp(submergedY / mRadius, 0, 1);
		float dragForceDrag = 0.5f * kWATER_DENSITY * (magnitudeDrag * magnitudeDrag) * kSPHERE_DRAG_COEFFICIENT * (mRadius * mRadius * Mathf.PI * percentSubmerged);
		Vector3 dragVectorDrag = -Vector3.Normalize(mTransform.position - mLastPos);

		force += dragForceDrag * dragVectorDrag;

		// save last position
		mLastPos = mTransform.position;

		// send force to listeners
		HandleBuoyancyForce(force, mTransform.position);
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(transform.position, mRadius);
	}
}
