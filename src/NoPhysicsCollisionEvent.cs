/*
 * Forwards Unity's collision and trigger callbacks on this object to C# events, and passes the
 * game object along so that one handler can serve several sources.
 */
using UnityEngine;

// Performs basic Unity collision and trigger checks
// and reports back to any listeners
public class NoPhysicsCollisionEvent : MonoBehaviour 
{
	/// <summary>
	/// Handlers receive the object that carries this component first, then Unity's contact data.
	/// </summary>
	public delegate void OnColliderEvent(GameObject inGameObject, Collision inCollision);
	public delegate void OnTriggerEvent(GameObject inGameObject, Collider inCollider);
	public event OnColliderEvent HandleCollisionEnter;
	public event OnColliderEvent HandleCollisionExit;
	public event OnColliderEvent HandleCollisionStay;
	public event OnTriggerEvent HandleTriggerEnter;
	public event OnTriggerEvent HandleTriggerExit;
	public event OnTriggerEvent HandleTriggerStay;

	private void OnCollisionEnter(Collision col)
	{
		// Each callback checks for subscribers first, because invoking an event with none would
		// throw a NullReferenceException.
		if(HandleCollisionEnter != null)
		{
			HandleCollisionEnter(this.gameObject, col);
		}
	}

	private void OnCollisionExit(Collision col)
	{
		if(HandleCollisionExit != null)
		{
			HandleCollisionExit(this.gameObject, col);
		}
	}
	
	private void OnCollisionStay(Collision col)
	{
		if(HandleCollisionStay != null)
		{
			HandleCollisionStay(this.gameObject, col);
		}
	}

	/// <summary>
	/// Unity raises the trigger callbacks only when one of the colliders is a trigger, and they
	/// pass the other collider instead of collision details.
	/// </summary>
	private void OnTriggerEnter(Collider col)
	{
		if(HandleTriggerEnter != null)
		{
			HandleTriggerEnter(this.gameObject, col);
		}
	}
	
	private void OnTriggerExit(Collider col)
	{
		if(HandleTriggerExit != null)
		{
			HandleTriggerExit(this.gameObject, col);
		}
	}
	
	private void OnTriggerStay(Collider col)
	{
		if(HandleTriggerStay != null)
		{
			HandleTriggerStay(this.gameObject, col);
		}
	}
}
