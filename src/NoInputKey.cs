/*
 * A keyboard callback registry. A lazily created singleton component keeps a list of key, phase
 * and delegate entries, and each Update polls Unity input and invokes the delegates whose key went
 * down, is held or was released this frame. RemoveEvent only marks entries dead and raises a flag.
 * The next Update purges those entries before polling, so a removal during a callback never shifts
 * the list being iterated.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
class NoInputKeyEvent
	{
	public bool				mIsDead;
	public KeyCode			mKeyCode;
	public NoInputKey.Type 	mType;

	public NoInputKey.OnKey mDelegate;

	public NoInputKeyEvent(KeyCode inKeyCode, NoInputKey.Type inType, NoInputKey.OnKey inDelegate)
		{
		mKeyCode	= inKeyCode;
		mType		= inType;
		mDelegate	= inDelegate;
		}
	}


public class NoInputKey : MonoBehaviour 
	{
	public delegate void OnKey();

	public enum Type
		{
		kDown,
		kHold,
		kUp,
		}

	private static NoInputKey				sInstance;

	private bool							mIsEventMarkedDead;
	private List<NoInputKeyEvent>			mEvents;
	

	public static NoInputKey Instance()
		{
		if(sInstance == null)
			{
			GameObject aGameObject = new GameObject("NoInputKey");
			// AddComponent runs Awake at once on the new object, so sInstance and the event list
			// exist before this assignment and before any AddEvent call.
			sInstance = aGameObject.AddComponent<NoInputKey>();
			}

		return sInstance;
		}

	private void Awake() 
		{
		sInstance	= this;
		mEvents		= new List<NoInputKeyEvent>();
		}


	/// <summary>
	/// Duplicates are allowed: registering the same key, phase and delegate twice fires it twice
	/// per frame, and a single RemoveEvent marks every copy.
	/// </summary>
	public void AddEvent(KeyCode inKeyCode, Type inType, OnKey inDelegate)
		{
		mEvents.Add(new NoInputKeyEvent(inKeyCode, inType, inDelegate));
		}


	private void OnDestroy()
		{
		RemoveAllEvents();

		if(sInstance == this){sInstance = null;}
		}


	public void RemoveAllEvents()
		{
		mEvents.Clear();
		}


	public void RemoveEvent(KeyCode inKeyCode, Type inType, OnKey inDelegate)
		{
		for (int i = mEvents.Count - 1; i >= 0; i--)
			{
			if(	mEvents[i].mKeyCode	== inKeyCode &&
				mEvents[i].mType	== inType &&
				mEvents[i].mDelegate == inDelegate)
				{
				mIsEventMarkedDead			= true;
				mEvents[i].mIsDead			= true;

				}
			}
		}


	private void Update()
		{
		if(mIsEventMarkedDead == true)
			{
			for (int i = mEvents.Count - 1; i >= 0; i--)
				{
				if(mEvents[i].mIsDead == true)
					{
					mEvents.RemoveAt(i);
					}
				}

			mIsEventMarkedDead		= false;
			}



		// Count is re-read on each pass, so entries added from inside a callback are polled in the
		// same frame.
		for(int i = 0; i < mEvents.Count; i++)
			{
			if(mEvents[i].mIsDead == false)
				{
				switch(mEvents[i].mType)
					{
					case Type.kDown:
						{
						if(Input.GetKeyDown(mEvents[i].mKeyCode) == true)
							{
							mEvents[i].mDelegate();
							}
						}
						break;

					case Type.kHold:
						{
						if(Input.GetKey(mEvents[i].mKeyCode) == true)
							{
							mEvents[i].mDelegate();
							}
						}
						break;

					case Type.kUp:
						{
						if(Input.GetKeyUp(mEvents[i].mKeyCode) == true)
							{
							mEvents[i].mDelegate();
							}
						}
						break;
					}
				}
			}
		}
	}
