/*
 * Applies buoyancy from every NoPhysicsBuoyantSphere on this object or its descendants to this
 * rigidbody. Awake walks the hierarchy recursively and subscribes to each sphere's force event.
 * Each force is then applied at the position the sphere reports.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class NoPhysicsBuoyantForce : MonoBehaviour 
{
	private Rigidbody mRigidbody;

	private void Awake()
	{
		mRigidbody = GetComponent<Rigidbody>();
		FindNoBuoyantSpheres(transform);
	}

	private void FindNoBuoyantSpheres(Transform inTrans)
	{
		NoPhysicsBuoyantSphere sphere = inTrans.GetComponent<NoPhysicsBuoyantSphere>();
		if(sphere != null)
		{
			sphere.HandleBuoyancyForce += OnBuoyancyForce;
		}

		for(int i = 0; i < inTrans.childCount; i++)
		{
			FindNoBuoyantSpheres(inTrans.GetChild(i));
		}
	}

	private void OnBuoyancyForce(Vector3 inForce, Vector3 inPos)
	{
		mRigidbody.AddForceAtPosition(inForce, inPos);
	}
}
