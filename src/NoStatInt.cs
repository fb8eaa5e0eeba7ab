using UnityEngine;

public class NoStatInt : MonoBehaviour 
{
	public delegate void OnStatChanged(int inInt);

	public event OnStatChanged HandleStatChanged;
	public event OnStatChanged HandleSaveStat;

	public string mKey = "NoStatInt";
	public bool mIsDebugLog = false;
	public bool mIsEncrypted = false;

	public bool mIsConstant = false;
	public int mInitialInt = 0;
	
	private bool mIsInitial = false;
	private int mInt = 0;

	public static NoStatInt Find(string inKey)
	{
		NoStatInt[] stats = GameObject.FindObjectsOfType(typeof(NoStatInt)) as NoStatInt[];
		for(int stat = 0; stat < stats.Length; ++ stat)
		{
			if(inKey == stats[stat].mKey)
			{
				return stats[stat];
			}
		}
		return null;
	}

	public int value
	{
		get
		{
			return mInt;
		}
	}

	void Awake()
	{
		mIsInitial = ! PlayerPrefs.HasKey(mKey);
		if(mIsConstant)
		{
			mInt = mInitialInt;
		}
		else if(mIsEncrypted)
		{
			mInt = NoMathEncryption.GetInt(mKey, mInitialInt);
			
		}
		else
		{
			mInt = PlayerPrefs.GetInt(mKey, mInitialInt);
			
		}

		if(mIsDebugLog)
		{
			Debug.Log(mInt);
		}
	}

	void Start()
	{
		if(HandleStatChanged != null)
		{
			HandleStatChanged(mInt);
		}
		if(mIsDebugLog)
		{
			Debug.Log("NoStatInt:" +mKey + ": "+ mInt);
		}
	}

	public void OverrideInitial(int inInitial)
	{
		if(mIsInitial && mInt == mInitialInt)
		{
			SetStat(inInitial, false);
		}
		mIsInitial = false;
	}
	
	void OnDestroy()
	{
		if(mIsEncrypted)
		{
			NoMathEncryption.SetInt(mKey, mInt);
		}
		else
		{
			PlayerPrefs.SetInt(mKey, mInt);
		}

		if(HandleSaveStat != null)
		{
			HandleSaveStat(mInt);
		}

		PlayerPrefs.Save();
	}

#if (UNITY_IOS || UNITY_ANDROID)
	void OnApplicationQuit()
	{
		if(mIsEncrypted)
		{
			NoMathEncryption.SetInt(mKey, mInt);
		}
		else
		{
			PlayerPrefs.SetInt(mKey, mInt);
		}

		if(HandleSaveStat != null)
		{
			HandleSaveStat(mInt);
		}

		PlayerPrefs.Save();
	}
#endif

	void OnApplicationPause(bool inIsPaused)
	{
		if(! inIsPaused)
		{
			return;
		}
		
		if(mIsEncrypted)
		{
			NoMathEncryption.SetInt(mKey, mInt);
		}
		else
		{
			PlayerPrefs.SetInt(mKey, mInt);
		}

		if(HandleSaveStat != null)
		{
			HandleSaveStat(mInt);
		}

		PlayerPrefs.Save();
	}

	public void Init()
	{
		Awake();
	}

	public void Reset()
	{
		SetStat(mInitialInt);
	}

	public void SetStat(int inInt)
	{
		if(mIsConstant)
		{
			return;
		}
		if(mIsDebugLog)
		{
			Debug.Log("NoStatInt:SetStat:" + mKey + ":"+ inInt);
		}
		mInt = inInt;
		if(HandleStatChanged != null)
		{
			HandleStatChanged(mInt);
		}
	}

	public void SetStat(int inInt, bool inIsSave)
	{
		if(mIsConstant)
		{
			return;
		}

		SetStat(inInt);
		if(inIsSave)
		{
			if(mIsEncrypted)
			{
				NoMathEncryption.SetInt(mKey, mInt);
			}
			else
			{
				PlayerPrefs.SetInt(mKey, mInt);
			}

			if(HandleSaveStat != null)
			{
				HandleSaveStat(mInt);
			}

			PlayerPrefs.Save();
		}
	}
}
