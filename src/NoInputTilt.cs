/*
 * Produces an acceleration vector each frame, from Input.acceleration on a device or from the
 * mouse position in the editor. It stores the vector for the acceleration property and raises
 * HandleAcceleration with it.
 */
using UnityEngine;
using UnityEngine.Events;


public class NoInputTilt : MonoBehaviour
	{

	public delegate void OnAction<T>(T inT);
	public event OnAction<Vector3> HandleAcceleration;

	public Vector3 acceleration
		{
		get{ return m_acceleration;}
		}

	private Vector2	m_normalizedMouse = Vector2.zero;
	private Vector3 m_acceleration;

	void Update()
		{

		if(Application.isEditor == true)
			{
			Vector3 aLocalAcceleration = Vector3.zero;

			m_normalizedMouse.x = Input.mousePosition.x / Screen.width;
			m_normalizedMouse.y = Input.mousePosition.y / Screen.height;

			m_normalizedMouse.x = Mathf.Clamp(m_normalizedMouse.x, 0, 1f);
			m_normalizedMouse.y = Mathf.Clamp(m_normalizedMouse.y, 0, 1f);

			// Both branches map 0..1 linearly onto -1..1: 0 gives -1, 0.25 gives -0.5, 0.5 gives 0
			// and 1 gives 1.
			if(m_normalizedMouse.x <= 0.5f)
				{
				aLocalAcceleration.x = -(1 - m_normalizedMouse.x / 0.5f);
				}
			else
				{
				aLocalAcceleration.x = (m_normalizedMouse.x - 0.5f) / 0.50f;
				}


			if(m_normalizedMouse.y <= 0.5f)
				{
				aLocalAcceleration.y = -(1 - m_normalizedMouse.y / 0.5f);
				}
			else
				{
				aLocalAcceleration.y = (m_normalizedMouse.y - 0.5f) / 0.50f;
				}


			// z is the negated y value, so the pointer at the bottom edge gives z 1 and at the top
			// edge gives z -1.
			if(m_normalizedMouse.y <= 0.5f)
				{
				aLocalAcceleration.z = 1 - m_normalizedMouse.y / 0.5f;
				}
			else
				{
				aLocalAcceleration.z = -(m_normalizedMouse.y - 0.5f) / 0.50f;
				}


			m_acceleration = aLocalAcceleration;
			}
		else
			{
			m_acceleration = Input.acceleration;
			}

		// The event is raised every frame, even when the value has not changed.
		if(HandleAcceleration != null)
			{
			HandleAcceleration(m_acceleration);
			}
		}
	}
