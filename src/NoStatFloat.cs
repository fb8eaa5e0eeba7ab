using UnityEngine;

public class NoStatFloat : MonoBehaviour 
{
	public delegate void OnStatChanged(float inFloat);

	public event OnStatChanged HandleStatChanged;
	public event OnStatChanged HandleSaveStat;

	public string mKey = "NoStatFloat";
	public bool mIsEncrypted = false;
	public float mInitialFloat = 0.0f;
	private float mFloat = 0;

	public float value
	{
		get
		{
			return mFloat;
		}
	}

	void Awake()
	{
		if(mIsEncrypted)
		{
			mFloat = NoMathEncryption.GetFloat(mKey, mInitialFloat);
		}
		else
		{
			mFloat = PlayerPrefs.GetFloat(mKey, mInitialFloat);
		}
	}

	void Start()
	{
		if(HandleStatChanged != null)
		{
			HandleStatChanged(mFloat);
		}
	}
	
	void OnDestroy()
	{
		Save();
	}

#if (UNITY_IOS || UNITY_ANDROID)
	void OnApplicationQuit()
	{
		Save();
	}
#endif

	void OnApplicationPause(bool inIsPaused)
	{
		if(! inIsPaused)
		{
			return;
		}
		Save();
	}

	public void Init()
	{
		Awake();
	}

	public void Reset()
	{
		SetStat(mInitialFloat);
	}
	
	private void Save()
	{
		if(mIsEncrypted)
		{
			NoMathEncryption.SetFloat(mKey, mFloat);
		}
		else
		{
			PlayerPrefs.SetFloat(mKey, mFloat);
		}

		if(HandleSaveStat != null)
		{
			HandleSaveStat(mFloat);
		}

		PlayerPrefs.Save();
	}

	public void SetStat(float inFloat)
	{
		mFloat = inFloat;
		if(HandleStatChanged != null)
		{
			HandleStatChanged(mFloat);
		}
	}
	
	public void SetStat(float inFloat, bool inIsSave)
	{
		SetStat(inFloat);
		if(inIsSave)
		{
			Save();
		}
	}
}
