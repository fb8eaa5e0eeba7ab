/*
 * Links two serialized objects through a helper object under this transform that holds two joints.
 * A fixed joint binds the helper to the parent's rigidbody, and a configurable joint binds it to
 * the child's, with linear motion locked and a stiff slerp drive. Setting jointRotation or calling
 * SetTargetRotaion changes the drive's target rotation, which turns the child relative to the
 * helper. Both objects must be assigned before Awake, which adds rigidbodies where they are
 * missing.
 */
using UnityEngine;

public class NoPhysicsJoint : MonoBehaviour 
{
	[SerializeField] private GameObject mParent;
	[SerializeField] private GameObject mChild;

	private ConfigurableJoint mJoint;

	public string jointName
	{
		get 
		{ 
			if(mChild == null)
			{
				Debug.LogError("NoJoint: mChild not set");
				return "error";
			}

			return mChild.name;
		}
	}

	public Quaternion jointRotation 
	{
		get
		{
			// Until Awake has built the joint, identity is returned instead of the child's
			// rotation.
			if(mJoint == null)
			{
				return Quaternion.identity;
			}

			return mChild.transform.rotation;
		}

		set
		{
			if(mJoint != null)
			{
				 mJoint.targetRotation = value;
			}
		}
	}

	public Vector3 jointPos 
	{
		get
		{
			if(mChild == null)
			{
				return Vector3.zero;
			}

			return mChild.transform.position;
		}
	}

	private void Awake()
	{
		// Each joint needs a rigidbody on its connected body, so one is added to each end if
		// absent.
		if(mParent.GetComponent<Rigidbody>() == null)
		{
			mParent.AddComponent<Rigidbody>();
		}

		if(mChild.GetComponent<Rigidbody>() == null)
		{
			mChild.AddComponent<Rigidbody>();
		}

		// create object to join these two rigged points
		GameObject obj = new GameObject(mParent.name + mChild.name + "Joint");
		obj.transform.parent = transform;
		
		obj.transform.position = mChild.transform.position;
		obj.transform.rotation = mChild.transform.rotation;

		// lock one transform to the other
		FixedJoint lockJoint = obj.AddComponent<FixedJoint>();
		lockJoint.connectedBody = mParent.GetComponent<Rigidbody>();

		// configurable joint to rotate the angle of child to parent
		mJoint = obj.AddComponent<ConfigurableJoint>();
		mJoint.connectedBody = mChild.GetComponent<Rigidbody>();
		mJoint.xMotion = ConfigurableJointMotion.Locked;
		mJoint.yMotion = ConfigurableJointMotion.Locked;
		mJoint.zMotion = ConfigurableJointMotion.Locked;
		mJoint.rotationDriveMode = RotationDriveMode.Slerp;

		JointDrive drive = new JointDrive();
		drive.positionDamper = 10000;
		drive.positionSpring = 100000;
		drive.maximumForce = 100000;

		mJoint.slerpDrive = drive;
	}

	public void SetTargetRotaion(Quaternion inRot)
	{
		// Unlike the jointRotation setter, this throws if it is called before Awake has created
		// the joint.
		mJoint.targetRotation = inRot;
	}
}
