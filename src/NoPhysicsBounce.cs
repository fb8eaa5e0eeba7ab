/*
 * Makes an object drive a spring-driven follower body. Start creates a kinematic base body,
 * parented to this transform, and a light unparented body joined to it by a configurable joint
 * whose linear drives pull it back toward the base. When this object moves, the base moves with it
 * and the follower lags, then springs after it. The offset properties give the follower's position
 * relative to this object, per axis, either in local space or as a plain world difference. They
 * read mBounceBody, so they only work after Start has run.
 */
using UnityEngine;

public class NoPhysicsBounce : MonoBehaviour 
{
	public bool				mIsDebugDraw;
	public float			mSpring = 0.5f;
	public float			mDamper = 0.01f;
	public bool 			mIsXRelative = true;
	public bool 			mIsYRelative;
	public bool 			mIsZRelative = true;

	private Rigidbody 		mBaseBody;
	private Rigidbody 		mBounceBody;
	private Transform 		mTransform;

	/// <summary>
	/// When relative, the follower position is transformed into this object's local space, so its
	/// rotation and scale apply; otherwise it is a world-space difference on that axis.
	/// </summary>
	public float xOffset { get { return mIsXRelative ? transform.worldToLocalMatrix.MultiplyPoint(mBounceBody.position).x : mBounceBody.position.x - mTransform.position.x; } }
	public float yOffset { get { return mIsYRelative ? transform.worldToLocalMatrix.MultiplyPoint(mBounceBody.position).y : mBounceBody.position.y - mTransform.position.y;  } }
	public float zOffset { get { return mIsZRelative ? transform.worldToLocalMatrix.MultiplyPoint(mBounceBody.position).z : mBounceBody.position.z - mTransform.position.z;  } }
	public Vector3 offset { get { return new Vector3(xOffset, yOffset, zOffset); } }

	private void Start()
	{
		// get transform of parent object
		mTransform = transform;

		// create base rigidbody
		GameObject obj = new GameObject("NoBounceBase");
		obj.transform.position = transform.position;
		obj.transform.rotation = transform.rotation;
		// Parenting makes the kinematic base follow this object, which gives the joint a moving
		// anchor.
		obj.transform.parent = transform;

		mBaseBody = obj.AddComponent<Rigidbody>();
		mBaseBody.useGravity = false;
		mBaseBody.isKinematic = true;

		// create bounce rigidbody
		obj = new GameObject("NoBounceBody");
		// The follower is left unparented so that physics, not the hierarchy, moves it.
		obj.transform.position = transform.position;
		obj.transform.rotation = transform.rotation;
		
		mBounceBody = obj.AddComponent<Rigidbody>();
		// With mass 0.01 and the default spring 0.5, an offset of 1 unit gives an acceleration of
		// about 50 units/s².
		mBounceBody.mass = 0.01f;
		mBounceBody.useGravity = false;
		mBounceBody.interpolation = RigidbodyInterpolation.Interpolate;

		// create joint to manage the bounce effect
		ConfigurableJoint joint = obj.AddComponent<ConfigurableJoint>();
		joint.connectedBody = mBaseBody;
		joint.xMotion = ConfigurableJointMotion.Free;
		joint.yMotion = ConfigurableJointMotion.Free;
		joint.zMotion = ConfigurableJointMotion.Free;
		joint.angularXMotion = ConfigurableJointMotion.Locked;
		joint.angularYMotion = ConfigurableJointMotion.Locked;
		joint.angularZMotion = ConfigurableJointMotion.Locked;
		// A zero target position means the drives pull the follower onto the connected base.
		joint.targetPosition = new Vector3(0, 0, 0);

		JointDrive drive = new JointDrive();
		drive.positionSpring = mSpring;
		drive.positionDamper = mDamper;
		drive.maximumForce = 1000;
		
		joint.xDrive = drive;
		joint.yDrive = drive;
		joint.zDrive = drive;
	}

	/// <summary>
	/// The bounce body has no parent, so it goes with this component.
	/// </summary>
	private void OnDestroy()
	{
		if(mBounceBody != null)
			Destroy(mBounceBody.gameObject);
	}

	private void OnDrawGizmos()
	{
		if(!mIsDebugDraw || mBounceBody == null)
			return;

		Gizmos.DrawWireSphere(mBounceBody.position, 0.1f);
	}
}
