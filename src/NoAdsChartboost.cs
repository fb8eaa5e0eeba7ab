/*
 * Wraps the Prime31 Chartboost Android plugin in one persistent singleton that serves
 * interstitials, rewarded videos and the more-apps page at a single location string. Awake
 * initialises the plugin, subscribes to its manager events and optionally pre-caches or shows ads.
 * The static methods act through sInstance, so Awake must have run first. Interstitial display is
 * throttled by CanShowAd, which keeps a stored request counter. Plugin callbacks are logged and
 * re-raised as this class's own events for game code to subscribe to.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31;

public class NoAdsChartboost : MonoBehaviour {
	
	/// <summary>
	/// Set by the first instance to run Awake; every static method except ShowMore dereferences it
	/// without a check.
	/// </summary>
	public static NoAdsChartboost sInstance;

	#region INTERFACE

	#region EVENTS

	public delegate void	OnAction();
	public delegate void	OnAction<T>(T inT);
	public delegate void	OnAction<T,U>(T inT, U inU);

	/// <summary>
	/// The interstitial events carry no arguments; the location and error strings from the plugin
	/// are only logged.
	/// </summary>
	public event OnAction HandleInterstitialFinished;
	public event OnAction HandleInterstitialCached;
	public event OnAction HandleInterstitialCacheFailed;

	/// <summary>
	/// Carries the reward amount reported by the plugin on completion.
	/// </summary>
	public event OnAction<int> HandleRewardVideoCompleted;
	public event OnAction<string, string> HandleRewardVideoFinished;
	public event OnAction<string, string> HandleRewardVideoFailed;

	#endregion

	#region INSPECTOR VARIABLES

	public bool			mIsMoreAppsCached = false;
	public bool			mIsInterstitialCached = false;
	public bool			mIsRewardVideoCached = false;
	/// <summary>
	/// When set, Awake calls ShowInterstitial, so this start-up show also counts toward
	/// mRequestCount.
	/// </summary>
	public bool			mIsInterstitialShownOnStart = false;
	/// <summary>
	/// Read only by CanShowAd, so it gates interstitials; rewarded videos and the more-apps page
	/// ignore it.
	/// </summary>
	public bool			mIsAdsOn = true;

	/// <summary>
	/// Number of interstitial requests per actual show; 1 or less lets every request through.
	/// </summary>
	public int 			mRequestCount = 1;
	public string		mLocation = "Results";
	/// <summary>
	/// The iOS id and signature are only checked for the warning below; the plugin is initialised
	/// with the Android pair.
	/// </summary>
	public string		mAppId = string.Empty;
	public string		mAppIdAndroid = string.Empty;
	public string		mAppSignature = string.Empty;
	public string		mAppSignatureAndroid = string.Empty;

	#endregion

	#endregion

	#region IMPLEMENTATION

	#region UNITY CALLBACKS

	/// <summary>
	/// Keeps the first instance across scene loads and destroys any later copy before it can
	/// subscribe to the plugin events a second time.
	/// </summary>
	private void Awake()
	{
		if (sInstance == null)
		{
			sInstance = this;
			DontDestroyOnLoad(gameObject);
			
			if (mAppId == string.Empty || mAppSignature == string.Empty)
				Debug.LogWarning("NoChartboost: iOS AppId and AppSignature Not Setup");
			
			if (mAppIdAndroid == string.Empty || mAppSignatureAndroid == string.Empty)
				Debug.LogWarning("NoChartboost: Android AppId and AppSignature Not Setup");

			// Initialisation comes before the event hooks and the cache calls below, which need a
			// running plugin.
			ChartboostAndroid.init(mAppIdAndroid, mAppSignatureAndroid, true);
			ChartboostAndroid.setImpressionsUseActivities(true);
			
			ChartboostAndroidManager.didFinishInterstitialEvent += OnInterstitialFinished;
			ChartboostAndroidManager.didCacheInterstitialEvent += OnInterstitialCached;
			ChartboostAndroidManager.didFailToCacheInterstitialEvent += OnInterstitialCacheFailed;
			ChartboostAndroidManager.didCompleteRewardedVideoEvent += OnRewardVideoCompleted;
			ChartboostAndroidManager.didFinishRewardedVideoEvent += OnRewardVideoFinished;
			ChartboostAndroidManager.didFailToLoadRewardedVideoEvent += OnRewardVideoFailed;

			// Each cache flag pre-loads its ad type at mLocation so a later show can appear
			// without a load delay.
			if (mIsInterstitialCached)
				ChartboostAndroid.cacheInterstitial(mLocation);

			if (mIsRewardVideoCached)
				ChartboostAndroid.cacheRewardedVideo(mLocation);

			if (mIsMoreAppsCached)
				ChartboostAndroid.cacheMoreApps(mLocation);

			if (mIsInterstitialShownOnStart)
				ShowInterstitial();
		}
		else
		{
			// The duplicate is removed at once rather than at end of frame.
			DestroyImmediate(gameObject);
		}
	}

	#endregion

	#region UTILITIES

	/// <summary>
	/// Counts interstitial requests in a stored counter and allows one show every mRequestCount
	/// requests. With mRequestCount 3 and the stored value 0, the first call stores 1 and returns
	/// false, the second stores 2 and returns false, and the third reaches 3, resets to 0 and
	/// returns true. While ads are off the counter is left untouched.
	/// </summary>
	bool CanShowAd()
	{
		if (mIsAdsOn)
		{
			int requestCount = NoMathEncryption.GetInt("NoChartboostRequests", 0);
			requestCount++;

			// Below the threshold the incremented count is saved so the next call continues from
			// it.
			if (requestCount < mRequestCount)
			{
				Debug.Log("NoChartboost:CanShowAd:False");
				NoMathEncryption.SetInt("NoChartboostRequests", requestCount);
				return false;
			}
			else
			{
				Debug.Log("NoChartboost:CanShowAd:True");
				// Resetting to 0 starts the next cycle of mRequestCount requests.
				requestCount = 0;
				NoMathEncryption.SetInt("NoChartboostRequests", requestCount);
				return true;
			}
		}
		else
		{
			Debug.Log("NoChartboost:CanShowAd:False");
			return false;
		}
	}

	#region INTERSTITIAL

	/// <summary>
	/// Requests a fresh interstitial at the configured location, for example after one has been
	/// shown.
	/// </summary>
	public static void CacheInterstitial()
	{
		ChartboostAndroid.cacheInterstitial(sInstance.mLocation);
	}

	/// <summary>
	/// Returns silently when the throttle or the ads-off flag refuses, so a caller cannot tell a
	/// skipped show from a shown one.
	/// </summary>
	public static void ShowInterstitial()
	{
		if (!sInstance.CanShowAd())
			return;

		Debug.Log("NoChartboost: ShowInterstitial: " + sInstance.mLocation);
		ChartboostAndroid.showInterstitial(sInstance.mLocation);
	}

	void OnInterstitialCached(string inLocation)
	{
		Debug.Log("NoChartboost: OnInterstitialCached: " + inLocation);
		if (HandleInterstitialCached != null)
			HandleInterstitialCached(); 
	}

	void OnInterstitialCacheFailed(string inLocation, string inError)
	{
		Debug.Log("NoChartboost: OnInterstitialCacheFailed: " + inLocation + " : " + inError);
		if (HandleInterstitialCacheFailed != null)
			HandleInterstitialCacheFailed(); 
	}

	void OnInterstitialFinished(string inString0, string inString1)
	{
		Debug.Log("NoChartboost: OnInterstitialFinished: " + inString0 + " : " + inString1);
		if (HandleInterstitialFinished != null)
			HandleInterstitialFinished();
	}

	#endregion

	#region MORE APPS

	/// <summary>
	/// Does nothing when no instance exists yet.
	/// </summary>
	public static void ShowMore()
	{
		if (sInstance == null)
			return;

		ChartboostAndroid.showMoreApps(sInstance.mLocation);
	}
	#endregion

	#region REWARDED VIDEOS

	public static void CacheRewardedVideo()
	{
		ChartboostAndroid.cacheRewardedVideo(sInstance.mLocation);
	}

	/// <summary>
	/// Not throttled by CanShowAd; it shows regardless of mIsAdsOn or the request counter.
	/// </summary>
	public static void ShowRewardVideo()
	{
		Debug.Log("NoChartboost: ShowRewardVideo: " + sInstance.mLocation);
		ChartboostAndroid.showRewardedVideo(sInstance.mLocation);
	}

	/// <summary>
	/// Asks the plugin whether a rewarded video is ready at the configured location, so callers can
	/// check before calling ShowRewardVideo.
	/// </summary>
	public static bool IsRewardVideoCached() { return ChartboostAndroid.hasCachedRewardedVideo(sInstance.mLocation); }

	/// <summary>
	/// Forwards the reward amount unchanged to HandleRewardVideoCompleted subscribers.
	/// </summary>
	void OnRewardVideoCompleted(int inAmount)
	{
		Debug.Log("NoChartboost: OnRewardVideoCompleted: " + inAmount);
		if (HandleRewardVideoCompleted != null)
			HandleRewardVideoCompleted(inAmount);
	}

	/// <summary>
	/// Both the location and the error text are passed on, unlike the interstitial failure event.
	/// </summary>
	void OnRewardVideoFailed(string inLocation, string inError)
	{
		Debug.Log("NoChartboost: OnRewardVideoFailed: " + inLocation + " " + inError);
		if (HandleRewardVideoFailed != null)
			HandleRewardVideoFailed(inLocation, inError);
	}

	void OnRewardVideoFinished(string inLocation, string inMessage)
	{
		Debug.Log("NoChartboost: OnRewardVideoFinished: " + inLocation + " " + inMessage );
		if (HandleRewardVideoFinished != null)
			HandleRewardVideoFinished(inLocation, inMessage);
	}

	#endregion

	#endregion

	#endregion
}
