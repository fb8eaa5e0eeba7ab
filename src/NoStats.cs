/*
 * Keeps one persistent NoStats object. On Awake it instantiates, as its children, every asset
 * under a Resources folder named Stats, and records the NoStatBool, NoStatFloat, NoStatInt and
 * NoStatString components found on them. Callers reach it through Instance(), look stats up by
 * key, or reset them all at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoStats : MonoBehaviour 
{
	private static NoStats sInstance = null;

	private List<NoStatBool> mBoolStats;
	private List<NoStatFloat> mFloatStats;
	private List<NoStatInt> mIntStats;
	private List<NoStatString> mStringStats;

	/// <summary>
	/// Creates the object on first use; AddComponent runs Awake before returning, and Awake already
	/// sets sInstance.
	/// </summary>
	public static NoStats Instance()
	{
		if(sInstance == null)
		{
			GameObject g = new GameObject("NoStats");
			sInstance = g.AddComponent<NoStats>();
		}
		return sInstance;
	}

	void Awake()
	{
		// A second copy, such as one placed in a scene after Instance() ran, destroys itself so
		// that only the first keeps the stats.
		if(sInstance != null)
		{
			DestroyImmediate(gameObject);
			return;
		}
		sInstance = this;
		DontDestroyOnLoad(gameObject);

		mBoolStats = new List<NoStatBool>();
		mFloatStats = new List<NoStatFloat>();
		mIntStats = new List<NoStatInt>();
		mStringStats = new List<NoStatString>();

		Object[] loads = Resources.LoadAll("Stats");
		foreach(Object l in loads)
		{
			GameObject stat = Instantiate(l) as GameObject;
			// Parenting under this object lets the stats survive scene loads with it, since
			// DontDestroyOnLoad keeps the object's children as well.
			stat.transform.parent = transform;
			// An object carrying several stat types is listed once per type.
			if(stat.GetComponent<NoStatBool>() != null)
			{
				mBoolStats.Add(stat.GetComponent<NoStatBool>());
			}
			if(stat.GetComponent<NoStatFloat>() != null)
			{
				mFloatStats.Add(stat.GetComponent<NoStatFloat>());
			}
			if(stat.GetComponent<NoStatInt>() != null)
			{
				mIntStats.Add(stat.GetComponent<NoStatInt>());
			}
			if(stat.GetComponent<NoStatString>() != null)
			{
				mStringStats.Add(stat.GetComponent<NoStatString>());
			}
		}
	}

	/// <summary>
	/// Returns the first stat whose mKey matches, or logs and returns null; the other three getters
	/// work the same way for their own type.
	/// </summary>
	public NoStatBool GetBoolStat(string inKey)
	{
		for(int b = 0; b < mBoolStats.Count; ++ b)
		{
			if(mBoolStats[b].mKey == inKey)
			{
				return mBoolStats[b];
			}
		}
		Debug.Log("NoStats: GetBoolStat: " + inKey + " Not Found");
		return null;
	}

	public NoStatFloat GetFloatStat(string inKey)
	{
		for(int f = 0; f < mFloatStats.Count; ++ f)
		{
			if(mFloatStats[f].mKey == inKey)
			{
				return mFloatStats[f];
			}
		}
		Debug.Log("NoStats: GetFloatStat: " + inKey + " Not Found");
		return null;
	}

	public NoStatInt GetIntStat(string inKey)
	{
		for(int i = 0; i < mIntStats.Count; ++ i)
		{
			if(mIntStats[i].mKey == inKey)
			{
				return mIntStats[i];
			}
		}
		Debug.Log("NoStats: GetIntStat: " + inKey + " Not Found");
		return null;
	}

	public NoStatString GetStringStat(string inKey)
	{
		for(int s = 0; s < mStringStats.Count; ++ s)
		{
			if(mStringStats[s].mKey == inKey)
			{
				return mStringStats[s];
			}
		}
		Debug.Log("NoStats: GetStringStat: " + inKey + " Not Found");
		return null;
	}

	/// <summary>
	/// Each Reset sets the value back to its initial value and fires its change event without
	/// storing it. The stats store their values in their own pause and destroy handlers, so the
	/// PlayerPrefs.Save here flushes only what is already stored.
	/// </summary>
	public void ResetAllStats()
	{
		for(int b = 0; b < mBoolStats.Count; ++ b)
		{
			mBoolStats[b].Reset();
		}
		for(int f = 0; f < mFloatStats.Count; ++ f)
		{
			mFloatStats[f].Reset();
		}
		for(int i = 0; i < mIntStats.Count; ++ i)
		{
			mIntStats[i].Reset();
		}
		for(int s = 0; s < mStringStats.Count; ++ s)
		{
			mStringStats[s].Reset();
		}
		PlayerPrefs.Save();
	}
}
