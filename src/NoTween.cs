/*
 * Runs timed 0-to-1 tweens for registered float callbacks from a single lazily created component.
 * Each frame, Update advances every tween by Time.deltaTime and passes its progress through the
 * easing function chosen by its Type. It then removes finished tweens and disables the component
 * when none remain, and AddTween enables it again.
 */
using UnityEngine;
using System.Collections.Generic;

public class NoTween : MonoBehaviour
{
	public delegate void OnAction<T>(T inT);

	public enum Type
	{
		kLinear = 0,
		kHermite,
		kEaseIn,
		kEaseOut,
		kBounce,
		kBounceFlat,
		kSmooth
	}

	/// <summary>
	/// mT is the elapsed time in seconds, clamped to mTime, the duration in seconds.
	/// </summary>
	private class Tween
	{
		public Tween(Type inType, float inTime, OnAction<float> inCallback)
		{
			mType = inType;
			mTime = inTime;
			mT = 0.0f;
			mCallback = inCallback;
		}

		public Type mType;
		public float mTime;
		public float mT;
		public OnAction<float> mCallback;
	}

	private static NoTween sInstance = null;

	private List<Tween> mTweens;

	public static NoTween Instance()
	{
		if(sInstance == null)
		{
			GameObject wo = new GameObject("NoTween");
			sInstance = wo.AddComponent<NoTween>();
		}
		return sInstance;
	}

	void Awake()
	{
		mTweens = new List<Tween>();
	}

	/// <summary>
	/// A callback already registered, matched by delegate equality, restarts with the new type and
	/// time and is not called with 0. A new callback is called with 0 at once.
	/// </summary>
	public void AddTween(Type inType, float inTime, OnAction<float> inCallback)
	{
		for(int t=0; t<mTweens.Count; t++)
		{
			if(mTweens[t].mCallback == inCallback)
			{
				mTweens[t].mType = inType;
				mTweens[t].mTime = inTime;
				mTweens[t].mT = 0.0f;
				return;
			}
		}

		mTweens.Add(new Tween(inType, inTime, inCallback));
		inCallback(0.0f);
		enabled = true;
	}

	public void RemoveTween(OnAction<float> inCallback)
	{
		for(int t=mTweens.Count-1; t>=0; t--)
		{
			if(mTweens[t].mCallback == inCallback)
			{
				mTweens.RemoveAt(t);
				return;
			}
		}
	}
	
	void OnDestroy()
	{
		// Clearing the static lets Instance() build a fresh object after this one is destroyed.
		sInstance = null;
	}

	void Update()
	{
		for(int t=0; t<mTweens.Count; t++)
		{
			// Progress is mT/mTime, so a tween that reaches its end on this frame still receives
			// progress 1 before the removal pass below.
			mTweens[t].mT = Mathf.Clamp(mTweens[t].mT += Time.deltaTime, 0.0f, mTweens[t].mTime);
			switch(mTweens[t].mType)
			{
				case NoTween.Type.kLinear:
				{
					mTweens[t].mCallback(NoMathFx.Lerp(0, 1, mTweens[t].mT/mTweens[t].mTime));
				}
				break;
				
				case NoTween.Type.kHermite:
				{
					mTweens[t].mCallback(NoMathFx.Hermite(0, 1, mTweens[t].mT/mTweens[t].mTime));
				}
				break;
				
				case NoTween.Type.kEaseIn:
				{
					mTweens[t].mCallback(NoMathFx.Sinerp(0, 1, mTweens[t].mT/mTweens[t].mTime));
				}
				break;
				
				case NoTween.Type.kEaseOut:
				{
					mTweens[t].mCallback(NoMathFx.Coserp(0, 1, mTweens[t].mT/mTweens[t].mTime));
				}
				break;
				
				case NoTween.Type.kBounce:
				{
					mTweens[t].mCallback(NoMathFx.Berp(0, 1, mTweens[t].mT/mTweens[t].mTime));
				}
				break;
				
				case NoTween.Type.kBounceFlat:
				{
					mTweens[t].mCallback(NoMathFx.Bounce(mTweens[t].mT/mTweens[t].mTime));
				}
				break;
				
				case NoTween.Type.kSmooth:
				{
					mTweens[t].mCallback(NoMathFx.SmoothStep(mTweens[t].mT/mTweens[t].mTime, 0, 1));
				}
				break;
			}
		}

		// Removal runs backward so that RemoveAt does not shift entries that have not yet been
		// checked.
		for(int t=mTweens.Count-1; t>=0; t--)
		{
			if(mTweens[t].mT >= mTweens[t].mTime)
			{
				mTweens.RemoveAt(t);
			}
		}

		if(mTweens.Count == 0)
		{
			enabled = false;
		}
	}
}
