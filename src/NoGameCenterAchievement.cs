/*
 * Represents one achievement on a GameObject, keeping two persisted booleans: whether it was
 * achieved and whether the platform confirmed the report. Awake creates and loads those stats, and
 * Start re-sends achievements that were earned but never confirmed, waiting for authentication
 * when needed. Reports go through NoGameCenter, whose success or failure events update the
 * reported flag for the matching id.
 */
using UnityEngine;

public class NoGameCenterAchievement : MonoBehaviour
{
	#region INTERFACE
	
	public string	mID = string.Empty;
	public string	mAndroidID = string.Empty;
	public bool		mIsProgressive;
	
	/// <summary>
	/// Finds the first loaded instance whose mID equals inId and reports on it. The Android id is
	/// not matched, and when nothing matches nothing happens.
	/// </summary>
	public static void ReportProgress(string inId, float inProgress = 100)
	{
		NoGameCenterAchievement[] lGameCenterAchievements = FindObjectsOfType(typeof(NoGameCenterAchievement)) as NoGameCenterAchievement[];
		for (int i = 0; i < lGameCenterAchievements.Length; i++)
		{
			if (lGameCenterAchievements[i].mID == inId)
			{
				lGameCenterAchievements[i].ReportAchieved(inProgress);
				return;
			}
		}
	}
	
	/// <summary>
	/// Valid only after Awake has created the stat.
	/// </summary>
	public bool isAchieved { get { return mIsAchievedStat.value; } }
	
	#endregion
	
	#region IMPLEMENTATION
	
	/// <summary>
	/// Tracks whether OnAuthentication is subscribed so it is removed exactly once.
	/// </summary>
	bool mIsListeningForAuthenticatoin;

	#region VARIABLES

	NoStatBool	mIsAchievedStat;
	NoStatBool	mIsReportedStat;

	#endregion
	
	#region UNITY CALLBACKS
	
	/// <summary>
	/// The stat keys are built from mID when Awake runs, so mID must be set before then. For an id
	/// "win10" the keys are "win10IsAchieved" and "win10IsReported".
	/// </summary>
	void Awake()
	{
		mIsAchievedStat = gameObject.AddComponent<NoStatBool>();
		mIsReportedStat = gameObject.AddComponent<NoStatBool>();
		
		mIsAchievedStat.mKey = mID + "IsAchieved";
		mIsReportedStat.mKey = mID + "IsReported";
		
		mIsAchievedStat.Init();
		mIsReportedStat.Init();
	}
	void Start()
	{
		if (NoGameCenter.sInstance != null)
		{
			// Only achievements earned earlier but never confirmed are re-sent at start.
			if (mIsAchievedStat.value == true && mIsReportedStat.value == false)
			{
				if (NoGameCenter.sInstance.isAuthenticated == true)
				{
					ReportAchieved(100);
				}
				else
				{
					mIsListeningForAuthenticatoin = true;
					NoGameCenter.sInstance.HandleAuthentication += OnAuthentication;
				}
			}
		}
		
		// Result listeners are attached for every instance, not only pending ones.
		if (NoGameCenter.sInstance != null)
		{
			NoGameCenter.sInstance.HandleAchievementReportFailed += OnReportFailed;
			NoGameCenter.sInstance.HandleAchievementReportSucceeded += OnReportSucceeded;
		}
	}
	
	/// <summary>
	/// Sends a full report and then detaches itself, so a later re-authentication does not report
	/// again.
	/// </summary>
	void OnAuthentication()
	{
		ReportAchieved(100);
		
		if (mIsListeningForAuthenticatoin == true && NoGameCenter.sInstance != null)
		{
			mIsListeningForAuthenticatoin = false;
			NoGameCenter.sInstance.HandleAuthentication -= OnAuthentication;
		}
	}
	
	/// <summary>
	/// Detaches from the singleton so it does not call into a destroyed component.
	/// </summary>
	void OnDestroy()
	{
		if (NoGameCenter.sInstance != null)
		{
			NoGameCenter.sInstance.HandleAchievementReportFailed-= OnReportFailed;
			NoGameCenter.sInstance.HandleAchievementReportSucceeded -= OnReportSucceeded;
			
			if (mIsListeningForAuthenticatoin == true)
			{
				NoGameCenter.sInstance.HandleAuthentication -= OnAuthentication;
			}
		}
	}
	
	#endregion
	
	/// <summary>
	/// Results arrive for every achievement, so each instance ignores ids that are neither its iOS
	/// nor its Android id.
	/// </summary>
	void OnReportSucceeded(string inString)
	{
		if (inString != mID && inString != mAndroidID)
			return;
		
		mIsReportedStat.SetStat(true, true);
	}
	
	void OnReportFailed(string inString)
	{
		if (inString != mID && inString != mAndroidID)
			return;
		
		mIsReportedStat.SetStat(false, true);
	}
	
	public void Report(double inProgress = 100)
	{
		ReportAchieved(inProgress);
	}
	
	/// <summary>
	/// Does nothing once the achievement is both achieved and confirmed. The reported flag is
	/// cleared before sending and set again only by the success callback, so an unconfirmed report
	/// is retried at the next start.
	/// </summary>
	void ReportAchieved(double inProgress)
	{
		if (mIsAchievedStat.value == true && mIsReportedStat.value == true)
			return;
		
		string lAchievementID = new string(mID.ToCharArray());
		
		// On Android the Android id is sent; elsewhere mID is used.
		if(Application.platform == RuntimePlatform.Android)
			lAchievementID = mAndroidID;
		
		// Only reports of 100 or more mark the achievement as achieved; partial progress is sent
		// without changing it.
		if (inProgress >= 100)
		{
			mIsAchievedStat.SetStat(true, true);
			Debug.Log("NoAchievement:" + mID + " Achieved!");
		}
		
		mIsReportedStat.SetStat(false, true);
		
		if(NoGameCenter.sInstance != null)
			NoGameCenter.sInstance.ReportAchievement(lAchievementID, inProgress);
	}
	
	#endregion
}
