/*
 * Turns drags on this object into swipe steps. The press stores a world point, and each drag
 * reports the unit direction and world distance moved since the previous event, then makes the
 * current point the new reference.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(NoButtonEvents))]
public class NoButtonSwipe : MonoBehaviour
{
	public delegate void OnAction<T,U>(T inT,U inU);
	
	Vector3 mLastPos;
	
	public event OnAction<Vector2,float> HandleSwipe;
	
	void Awake()
	{
		NoButtonEvents lNoButtonEvents = GetComponent<NoButtonEvents>();
		lNoButtonEvents.HandlePointerDown += OnPointerDown;
		lNoButtonEvents.HandlePointerDrag += OnPointerDrag;
	}
	
	void OnPointerDown(PointerEventData inT)
	{
		mLastPos = inT.pressEventCamera.ScreenToWorldPoint(inT.position);
	}
	
	void OnPointerDrag(PointerEventData inT)
	{	
		Vector3 lPos = inT.pressEventCamera.ScreenToWorldPoint(inT.position);
		// Assigning to Vector2 drops z. When the pointer has not moved, Vector3.Normalize yields
		// zero, so listeners get (0,0) with distance 0.
		Vector2 lDirectionVector =	Vector3.Normalize(lPos-mLastPos);
		float lWorldUnitDistance = (lPos-mLastPos).magnitude;	
		
		if(HandleSwipe != null)
		{
			HandleSwipe(lDirectionVector,lWorldUnitDistance);	
		}
		mLastPos = lPos;
	}
}
