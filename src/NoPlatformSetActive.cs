/*
 * Sets its own GameObject active or inactive once in Awake. The choice depends on whether the
 * running platform matches mPlatform, and mType decides whether a match or a mismatch gets
 * mIsActive.
 */
using UnityEngine;

public class NoPlatformSetActive : MonoBehaviour
{
	public enum Type
	{
		kPlatform,
		kNotPlatform
	};
	public Type mType;
	public bool mIsActive = true;
	public RuntimePlatform mPlatform = RuntimePlatform.Android;

	// Use this for initialization
	void Awake ()
	{
		switch( mType )
		{
		case Type.kPlatform:
			if( Application.platform == mPlatform )
			{
				gameObject.SetActive (mIsActive);
			}
			else
			{
				gameObject.SetActive (!mIsActive);
			}
			break;
		case Type.kNotPlatform:
			if( Application.platform != mPlatform )
			{
				gameObject.SetActive (mIsActive);
			}
			else
			{
				gameObject.SetActive (!mIsActive);
			}
			break;
		}
	}
}
