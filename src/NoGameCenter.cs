/*
 * Wraps Prime31's Play Game Services plugin in a persistent singleton for sign-in, achievements
 * and leaderboards. Awake hooks the plugin's events and starts authentication; the results set
 * mIsAuthenticated and raise this class's events. Reporting and leaderboard calls query the
 * plugin's sign-in state directly, while ShowAchievementsBoard and the sign-out logic rely on the
 * cached flag. Achievement results are re-raised with only the achievement id, which
 * NoGameCenterAchievement instances filter on.
 */
using System.Collections.Generic;
using UnityEngine;
using Prime31;

/// <summary>
/// Only passed through to OpenLeaderboard, where it is logged.
/// </summary>
public enum LeaderboardTimeScope
{
	Today = 0,
	Week = 1,
	AllTime = 2
}


public class NoGameCenter : MonoBehaviour
{
	#region INTERFACE
	
	public delegate void 	OnString (string inString);
	public delegate void 	OnAction();
	public event OnAction 	HandleAuthentication;
	public event OnAction 	HandleSignOut;
	public event OnString 	HandleAchievementReportFailed;
	public event OnString 	HandleAchievementReportSucceeded;
	
	/// <summary>
	/// Reflects the last authentication result seen by this class, which can lag the plugin's own
	/// sign-in state until the app resumes from pause.
	/// </summary>
	public bool isAuthenticated { get { return mIsAuthenticated; } }

	public static	NoGameCenter	sInstance;
	
	#endregion
	
	#region IMPLEMENTATION
	
	bool	mIsAuthenticated = false;
	
	/// <summary>
	/// The first instance subscribes to the plugin events and persists; later copies destroy
	/// themselves without subscribing.
	/// </summary>
	void Awake()
	{
		if(sInstance == null)
		{
			sInstance = this;
            // Places achievement pop-ups at the top of the screen.
            PlayGameServices.setAchievementToastSettings(GPGToastPlacement.Top, 0);
			GPGManager.incrementAchievementFailedEvent += OnAchievementReportFailedAndroid;
			GPGManager.incrementAchievementSucceededEvent += OnAchievementReportSuccededAndroid;
			GPGManager.unlockAchievementFailedEvent += OnAchievementReportFailedAndroid;
			GPGManager.unlockAchievementSucceededEvent += OnAchievementReportSuccededAndroid;
			GPGManager.authenticationSucceededEvent += OnAuthenticatedAndroid;
			GPGManager.authenticationFailedEvent += OnAuthenticatedFailedAndroid;
			GPGManager.submitScoreFailedEvent += OnScoreSubmitFailedAndroid;
			GPGManager.submitScoreSucceededEvent += OnScoreSubmitSucceededAndroid;
			
			DontDestroyOnLoad(gameObject);
			Authenticate();
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// On resume, a player the class still thinks is authenticated but whom the plugin reports as
	/// signed out is treated as signed out.
	/// </summary>
	void OnApplicationPause( bool inIsPaused )
	{
		if(inIsPaused == false && mIsAuthenticated == true && PlayGameServices.isSignedIn() == false )
		{
			OnSignedOut();
		}
	}

	/// <summary>
	/// Re-runs authentication whenever the component is enabled without a signed-in player.
	/// </summary>
	void OnEnable()
	{
		if(PlayGameServices.isSignedIn() == false)
		{
			Authenticate();
		}
	}
	
	public void Authenticate()
	{
		NoDebug.Log("NoGameCenter: Authenticate");

		// In the editor authentication is marked as done at once so listeners run, and the plugin
		// call still follows.
		if(Application.isEditor)
		{
			OnAuthenticated();
		}
		
		PlayGameServices.authenticate();
	}
	
	void OnAuthenticated()
	{
		NoDebug.Log("NoGameCenter: Authenticated");
		mIsAuthenticated = true;
		
		if(HandleAuthentication != null)
			HandleAuthentication();
	}
	
	/// <summary>
	/// The plugin's payload string is discarded; success is handled the same as in the editor.
	/// </summary>
	void OnAuthenticatedAndroid(string inString)
	{
		OnAuthenticated();
	}
	
	void OnAuthenticatedFailedAndroid(string inString)
	{
		mIsAuthenticated = false;
		Debug.Log("NoGameCenter: OnAuthenticatedFailedAndroid: " + inString);
	}
	
	void OnAchievementReportSucceded(string inString)
	{
		NoDebug.Log("NoGameCenter: OnAchievementReportSucceded: " + inString);
		if(HandleAchievementReportSucceeded != null)
			HandleAchievementReportSucceeded(inString);
	}
	
	void OnAchievementReportFailed(string inString)
	{
		NoDebug.Log("NoGameCenter: OnAchievementReportFailed: " + inString);
		if(HandleAchievementReportFailed != null)
			HandleAchievementReportFailed(inString);
	}
	
	/// <summary>
	/// Only the achievement id is forwarded so listeners can match it against their ids; the bool
	/// is logged.
	/// </summary>
	void OnAchievementReportSuccededAndroid(string inString1, bool inString2)
	{
		NoDebug.Log("NoGameCenter: OnAchievementReportSuccededAndroid: " + inString1 + " : " + inString2);
		if(HandleAchievementReportSucceeded != null)
			HandleAchievementReportSucceeded(inString1);
	}
	
	void OnAchievementReportFailedAndroid(string inString1, string inString2)
	{
		NoDebug.Log("NoGameCenter: OnAchievementReportFailedAndroid: " + inString1 + " : " + inString2);
		if(HandleAchievementReportFailed != null)
			HandleAchievementReportFailed(inString1);
	}
	
	void OnScoreSubmitFailedAndroid(string inString1, string inString2)
	{
		Debug.Log("NoGameCenter: OnScoreSubmitFailedAndroid: " + inString1);
	}
	
	void OnScoreSubmitSucceededAndroid(string inString, Dictionary<string, object> inDictionary)
	{
		Debug.Log("NoGameCenter: OnScoreSubmitSucceededAndroid: " + inString);
	}
	
	/// <summary>
	/// Returns early if not authenticated, so HandleSignOut fires only once per signed-in period.
	/// </summary>
	void OnSignedOut()
	{
		if(mIsAuthenticated == false)
			return;
		
		mIsAuthenticated = false;

		if(HandleSignOut != null)
			HandleSignOut();
	}
	
	/// <summary>
	/// An empty name opens the list of all leaderboards; otherwise that single board is shown. When
	/// not signed in, the call starts authentication instead, and the board is not opened
	/// afterwards.
	/// </summary>
	public void OpenLeaderboard(string inLeaderboardName, LeaderboardTimeScope inTimeScope)
	{	
		if(PlayGameServices.isSignedIn() == true)
		{
			if(inLeaderboardName == string.Empty)
			{
				Debug.Log("NoGameCenter: OpenLeaderboards: ShowLeaderboards");
                PlayGameServices.showLeaderboards();
			}
			else
			{
				Debug.Log("NoGameCenter: OpenLeaderboard: " + inLeaderboardName + " : " + inTimeScope);
                PlayGameServices.showLeaderboard( inLeaderboardName );
			}
		}
		else
		{
			Debug.Log("OpenLeaderboardFailed: Trying to Authenticate");

            Authenticate();
		}
	}
	
	/// <summary>
	/// Skips reporting when Unity can detect a non-genuine build. Progress of 100 or more unlocks
	/// the achievement; lower values increment it by the truncated amount, so 42.7 adds 42 steps.
	/// </summary>
	public void ReportAchievement(string inId, double inProgress)
	{
		if(Application.genuineCheckAvailable && !Application.genuine)
		{
			Debug.Log("NoGameCenter: Genuine Check Failed");
			return;
		}

		if (PlayGameServices.isSignedIn() == true)
		{
			Debug.Log("NoGameCenter:ReportAchievement:" + inId + " | " + inProgress);
            if (inProgress >= 100f)
            {
                PlayGameServices.unlockAchievement(inId, true);
            }
            else
            {
                PlayGameServices.incrementAchievement(inId, (int)inProgress);
            }
		}
		else
		{
			Debug.Log("NoGameCenter: ReportAchievement: Player Not Authenticated");
		}
	}
	
	public void ResetAchievements()
	{
	}
	
	/// <summary>
	/// Submits to the leaderboard only when signed in; otherwise the score is logged and dropped.
	/// </summary>
	public void ReportScore(int inScore, string inLeaderboard)
	{
		if(Application.genuineCheckAvailable && !Application.genuine)
		{
			Debug.Log("NoGameCenter: Genuine Check Failed");
			return;
		}

		if (PlayGameServices.isSignedIn() == true)
		{
			Debug.Log("NoGameCenter:ReportScore:" + inScore + " | " + inLeaderboard);
            PlayGameServices.submitScore(inLeaderboard, inScore, string.Empty);
		}
		else
		{
			Debug.Log("NoGameCenter: ReportScore: Player Not Authenticated");
		}
	}
	
	public void ReportScore(float inScore, string inLeaderboard)
	{
		if(Application.genuineCheckAvailable && !Application.genuine)
		{
			Debug.Log("NoGameCenter: Genuine Check Failed");
			return;
		}

		if (PlayGameServices.isSignedIn() == true)
		{
			Debug.Log("NoGameCenter:ReportScore:" + inScore + " | " + inLeaderboard);

            // The float score is truncated toward zero, so 12.9 is submitted as 12.
            PlayGameServices.submitScore(inLeaderboard, (long)inScore, string.Empty);
		}
		else
		{
			Debug.Log("NoGameCenter: ReportScore: Player Not Authenticated");
		}
	}

    /// <summary>
    /// Signs out in the plugin first, then clears the flag and notifies listeners.
    /// </summary>
    public void SignOut()
    {
        PlayGameServices.signOut();
        OnSignedOut();
    }

	/// <summary>
	/// Decides by the cached flag: if it is false this only starts authentication, and the board is
	/// not shown in the same call.
	/// </summary>
	public void ShowAchievementsBoard()
	{
		if (mIsAuthenticated == false)
		{
			Authenticate();
		}
		else
		{
			Debug.Log("NoGameCenter:ShowAchievementsBoard");
			PlayGameServices.showAchievements();
		}
	}
	
	#endregion
}
