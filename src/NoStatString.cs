using UnityEngine;

public class NoStatString : MonoBehaviour 
{
	public delegate void OnStatChanged(string inString);

	public event OnStatChanged HandleStatChanged;
	public event OnStatChanged HandleSaveStat;

	public string mKey = "NoStatString";
	public string mInitialString = "";
	public bool mIsEncrypted = false;
	private string mString = "";

	public string value
	{
		get
		{
			return mString;
		}
	}

	void Awake()
	{
		if(mIsEncrypted)
		{
			mString = NoMathEncryption.GetString(mKey, mInitialString);
		}
		else
		{
			mString = PlayerPrefs.GetString(mKey, mInitialString);
		}
	}

	void Start()
	{
		if(HandleStatChanged != null)
		{
			HandleStatChanged(mString);
		}
	}
	
	void OnDestroy()
	{
		if(mIsEncrypted)
		{
			NoMathEncryption.SetString(mKey, mString);
		}
		else
		{
			PlayerPrefs.SetString(mKey, mString);
		}

		if(HandleSaveStat != null)
		{
			HandleSaveStat(mString);
		}

		PlayerPrefs.Save();
	}

#if (UNITY_IOS || UNITY_ANDROID)
	void OnApplicationQuit()
	{
		if(mIsEncrypted)
		{
			NoMathEncryption.SetString(mKey, mString);
		}
		else
		{
			PlayerPrefs.SetString(mKey, mString);
		}

		if(HandleSaveStat != null)
		{
			HandleSaveStat(mString);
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
			NoMathEncryption.SetString(mKey, mString);
		}
		else
		{
			PlayerPrefs.SetString(mKey, mString);
		}

		if(HandleSaveStat != null)
		{
			HandleSaveStat(mString);
		}

		PlayerPrefs.Save();
	}

	public void Init()
	{
		Awake();
	}

	public void Reset()
	{
		SetStat(mInitialString);
	}

	public void SetStat(string inString)
	{
		mString = inString;
		
		if(HandleStatChanged != null)
		{
			HandleStatChanged(mString);
		}
	}

	public void SetStat(string inString, bool inIsSave)
	{
		SetStat(inString);
		if(inIsSave)
		{
			if(HandleSaveStat != null)
			{
				HandleSaveStat(mString);
			}
			
			if(mIsEncrypted)
			{
				NoMathEncryption.SetString(mKey, mString);
			}
			else
			{
				PlayerPrefs.SetString(mKey, mString);
			}
			
			PlayerPrefs.Save();
		}
	}
}
