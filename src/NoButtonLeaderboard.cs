/*
 * Opens the platform's leaderboard when the button on this GameObject is clicked, choosing the iOS
 * or Android leaderboard id from the inspector fields and passing it to the NoGameCenter
 * singleton.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class NoButtonLeaderboard : MonoBehaviour {

    public string mAppleLeaderboardID = "AppleLeaderboardID";
    public string mAndroidLeaderboardID = "AndroidLeaderboardID";

    /// <summary>
    /// Expects a NoButtonEvents component on the same GameObject; its click event drives OnClick.
    /// </summary>
    void Awake()
    {
        NoButtonEvents btn = GetComponent<NoButtonEvents>();
        btn.HandlePointerClick += OnClick;
    }

    void OnClick(PointerEventData inT)
    {
        Debug.Log("LeaderboardButton");

        string leaderboardId = string.Empty;

        // On any other platform, such as the editor, the id stays empty, which OpenLeaderboard
        // treats as a request to show the list of all leaderboards.
        if(Application.platform == RuntimePlatform.IPhonePlayer)
            leaderboardId = mAppleLeaderboardID;
        else if(Application.platform == RuntimePlatform.Android)
            leaderboardId = mAndroidLeaderboardID;

        // The time scope is fixed to all time; OpenLeaderboard only logs it.
        if(NoGameCenter.sInstance != null)
            NoGameCenter.sInstance.OpenLeaderboard(leaderboardId, LeaderboardTimeScope.AllTime);
    }
}
