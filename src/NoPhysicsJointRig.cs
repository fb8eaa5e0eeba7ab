using UnityEngine;

/// <summary>
/// Builds one editable transform per NoPhysicsJoint on this object and copies their rotations into
/// the joint targets each physics step.
/// </summary>
public class NoPhysicsJointRig : MonoBehaviour 
{
	[SerializeField][HideInInspector] private GameObject mRigGameObject;
	[SerializeField][HideInInspector] private NoPhysicsJoint[] mJoints;
	[SerializeField][HideInInspector] private Transform[] mRig;

	[Range(0.1f, 1f)]
	public float mControlRadius = 1f;

	[ContextMenu("CreateRig")]
	private void CreateRig()
	{
		// clear before building a new one
		if(mRigGameObject != null)
		{
			// DestroyImmediate, as Destroy is not allowed in edit mode; RigCheck then clears the
			// fields, which are rebuilt below.
			DestroyImmediate(mRigGameObject);
			RigCheck();
		}

		// prepare data arrays to match joins found
		mJoints = GetComponents<NoPhysicsJoint>();
		mRig = new Transform[mJoints.Length]; 

		// make an object to hold the rigged points
		GameObject obj = new GameObject(name + "Rig");
		Transform trans = obj.transform;
		mRigGameObject = obj;

		// make small objects to represent each point and set positions to match current joint objects
		for(int i = 0; i < mJoints.Length; i++)
		{
			obj = new GameObject(mJoints[i].jointName);
			obj.transform.position = mJoints[i].jointPos;
			obj.transform.rotation = mJoints[i].jointRotation;
			obj.transform.parent = trans;
			mRig[i] = obj.transform;
		}
	}

	private void OnDrawGizmos()
	{
		// Drops the joint and rig arrays when the rig object has been deleted.
		RigCheck();
		
		// gizmos
		Color gizColor = Color.magenta;
		gizColor.a = 0.25f;
		Gizmos.color = gizColor;
		
		if(mJoints == null)
		{
			NoPhysicsJoint[] joints = GetComponents<NoPhysicsJoint>();
			
			for(int i = 0; i < joints.Length; i++)
			{
				Gizmos.DrawSphere(joints[i].jointPos, mControlRadius);
			}
		}
		else
		{
			for(int i = 0; i < mJoints.Length; i++)
			{
				// Assumes mRig matches mJoints in length, which holds after CreateRig.
				Gizmos.DrawSphere(mRig[i].position, mControlRadius);
			}
		}
	}

	private void FixedUpdate()
	{
		// update position of targets
		if(mJoints == null || mRig == null)
			return;

		for(int i = 0; i < mJoints.Length; i++)
		{
			// Joints whose configurable joint is not built yet ignore this.
			mJoints[i].jointRotation = mRig[i].rotation;
		}
	}


	private void RigCheck()
	{
		// check if rig is missing
		if(mRigGameObject == null)
		{
			mRigGameObject = null;
			
			if(mRig != null)
			{
				mRig = null;
			}
			
			if(mJoints != null)
			{
				mJoints = null;
			}
		}
	}
}
