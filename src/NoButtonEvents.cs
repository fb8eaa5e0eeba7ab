/*
 * Turns Unity EventSystem pointer callbacks on this object into C# events, so any number of
 * components can react to press, drag, release and click without a Button. A click also starts a
 * coroutine that raises a second, delayed click event mDelay seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class NoButtonEvents : MonoBehaviour,
IPointerClickHandler,IPointerDownHandler,IPointerUpHandler,IDragHandler
{
	public delegate void OnAction<T>(T inT);
	public event OnAction<PointerEventData> HandlePointerDown;
	public event OnAction<PointerEventData> HandlePointerDrag;
	public event OnAction<PointerEventData> HandlePointerUp;
	public event OnAction<PointerEventData> HandlePointerClick;
	public event OnAction<PointerEventData> HandlePointerClickDelay;
	/// <summary>
	/// The delay is in scaled game time. The coroutine stops if this object is disabled before the
	/// wait ends.
	/// </summary>
	public float mDelay = 0.2f;
	
	IEnumerator<WaitForSeconds> DelayClick(PointerEventData inData)
	{
		yield return new WaitForSeconds(mDelay);
		// The event is read again after the wait, so only listeners still subscribed at that
		// moment are called.
		if(HandlePointerClickDelay != null)
		{
			HandlePointerClickDelay(inData);
		}
	}
	public void OnDrag(PointerEventData inData)
	{
		if(HandlePointerDrag != null)
		{
			HandlePointerDrag(inData);
		}
	}
	public void OnPointerClick(PointerEventData inData)
	{
		if(HandlePointerClick != null)
		{
			HandlePointerClick(inData);
		}
		
		// The delayed click is only scheduled when someone is already listening at click time.
		if(HandlePointerClickDelay != null)
		{
			StartCoroutine(DelayClick(inData));
		}
	}
	public void OnPointerDown(PointerEventData inData)
	{
		if(HandlePointerDown != null)
		{
			HandlePointerDown(inData);
		}	
	}
	public void OnPointerUp(PointerEventData inData)
	{
		if(HandlePointerUp != null)
		{
			HandlePointerUp(inData);
		}	
	}
}
