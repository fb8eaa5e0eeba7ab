using UnityEngine;

public class NoStatBool : MonoBehaviour 
{
	public delegate void OnStatChanged(bool inBool);

	public event OnStatChanged HandleStatChanged;
	public event OnStatChanged HandleSaveStat;

	public string mKey = "NoStatBool";
	public bool mIsEncrypted = false;
	public bool mInitialBool = false;
	private bool mBool = false;

	public static NoStatBool Find(string inKey)
	{
		NoStatBool[] stats = GameObject.FindObjectsOfType(typeof(NoStatBool)) as NoStatBool[];
		for(int stat = 0; stat < stats.Length; ++ stat)
		{
			if(stats[stat].mKey == inKey)
			{
				return stats[stat];
			}
		}
		return null;
	}

	public bool value
	{
		get
		{
			return mBool;
		}
		set
		{
			SetStat(value);
		}
	}

	void Awake()
	{
		int initialInt = mInitialBool ? 1 : 0;
		if(mIsEncrypted)
		{
			mBool = NoMathEncryption.GetInt(mKey, initialInt) ==1 ? true : false;
		}
		else
		{
			mBool = PlayerPrefs.GetInt(mKey, initialInt) == 1 ? true : false;
		}
	}

	void Start()
	{
		if(HandleStatChanged != null)
		{
			HandleStatChanged(mBool);
		}
	}
	
	void OnDestroy()
	{
		int initialInt = mBool ? 1 : 0;
		if(mIsEncrypted)
		{
			NoMathEncryption.SetInt(mKey, initialInt);
		}
		else
		{
			PlayerPrefs.SetInt(mKey, initialInt);
		}

		if(HandleSaveStat != null)
		{
			HandleSaveStat(mBool);
		}

		PlayerPrefs.Save();
	}

#if (UNITY_IOS || UNITY_ANDROID)
	void OnApplicationQuit()
	{
		int initialInt = mBool ? 1 : 0;
		if(mIsEncrypted)
		{
			NoMathEncryption.SetInt(mKey, initialInt);
		}
		else
		{
			PlayerPrefs.SetInt(mKey, initialInt);
		}

		if(HandleSaveStat != null)
		{
			HandleSaveStat(mBool);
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

		int initialInt = mBool ? 1 : 0;
		if(mIsEncrypted)
		{
			NoMathEncryption.SetInt(mKey, initialInt);
		}
		else
		{
			PlayerPrefs.SetInt(mKey, initialInt);
		}

		if(HandleSaveStat != null)
		{
			HandleSaveStat(mBool);
		}

		PlayerPrefs.Save();
	}

	public void Init()
	{
		Awake();
	}

	public void Reset()
	{
		SetStat(mInitialBool);
	}

	public void SetStat(bool inBool)
	{
		mBool = inBool;
		
		if(HandleStatChanged != null)
		{
			HandleStatChanged(mBool);
		}
	}

	public void SetStat(bool inBool, bool inIsSave)
	{
		SetStat(inBool);
		if(inIsSave)
		{
			if(HandleSaveStat != null)
			{
				HandleSaveStat(mBool);
			}

			if(mIsEncrypted)
			{
				NoMathEncryption.SetInt(mKey, mBool ? 1 : 0);
			}
			else
			{
				PlayerPrefs.SetInt(mKey, mBool ? 1 : 0);
			}
			PlayerPrefs.Save();
		}
	}	
}
