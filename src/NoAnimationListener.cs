/*
 * Receives animation callbacks and forwards each one to the C# event of the same argument type,
 * raising it only when that event has subscribers. For integer callbacks, mType can instead make
 * the integer an index into one of the value tables, and the value found there is raised on that
 * table's event.
 */
using System;
using UnityEngine;

public class NoAnimationListener : MonoBehaviour
{
	public enum OverrideType
	{
		kNone = 0,
		kInt = 1,
		kFloat = 2,
		kString = 3,
		kObject = 4
	}

	public delegate void OnAnimEvent();

	public delegate void OnAnimEventInt(int inInt);

	public delegate void OnAnimEventFloat(float inFloat);

	public delegate void OnAnimEventString(string inString);

	public delegate void OnAnimEventObject(UnityEngine.Object inObject);

	public OverrideType mType;

	public int[] mInt;

	public float[] mFloat;

	public string[] mString;

	public UnityEngine.Object[] mObject;

	public event OnAnimEvent HandleAnimEvent;

	public event OnAnimEventInt HandleAnimEventInt;

	public event OnAnimEventFloat HandleAnimEventFloat;

	public event OnAnimEventString HandleAnimEventString;

	public event OnAnimEventObject HandleAnimEventObject;

	private void OnAnimationEvent()
	{
		if (this.HandleAnimEvent != null)
		{
			this.HandleAnimEvent();
		}
	}

	private void OnAnimationEventInt(int inInt)
	{
		if (this.HandleAnimEventInt != null)
		{
			// The switch runs only when the int event has subscribers. With mType kInt and mInt
			// {5, 9}, an incoming 1 raises the int event with 9.
			switch (this.mType)
			{
			// An mType outside the declared values drops the event.
			default:
				return;
			case OverrideType.kNone:
				this.HandleAnimEventInt(inInt);
				return;
			case OverrideType.kInt:
				// inInt must be a valid index into the selected array.
				this.HandleAnimEventInt(this.mInt[inInt]);
				return;
			case OverrideType.kFloat:
				this.HandleAnimEventFloat?.Invoke(this.mFloat[inInt]);
				return;
			case OverrideType.kString:
				this.HandleAnimEventString?.Invoke(this.mString[inInt]);
				return;
			case OverrideType.kObject:
				this.HandleAnimEventObject?.Invoke(this.mObject[inInt]);
				return;
			}
		}
	}

	/// <summary>
	/// Float, string and object callbacks pass their argument through unchanged.
	/// </summary>
	private void OnAnimationEventFloat(float inFloat)
	{
		if (this.HandleAnimEventFloat != null)
		{
			this.HandleAnimEventFloat(inFloat);
		}
	}

	private void OnAnimationEventString(string inString)
	{
		if (this.HandleAnimEventString != null)
		{
			this.HandleAnimEventString(inString);
		}
	}

	private void OnAnimationEventObject(UnityEngine.Object inObject)
	{
		if (this.HandleAnimEventObject != null)
		{
			this.HandleAnimEventObject(inObject);
		}
	}
}
