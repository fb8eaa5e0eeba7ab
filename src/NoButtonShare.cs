/*
 * Builds a score-sharing message on click and hands it to the NoShare singleton. The text combines
 * the stored high score with a hashtag made from the game name, the link points to the store page
 * for mAndroidID, and a screenshot is requested.
 */
using UnityEngine;
using Prime31;
using UnityEngine.EventSystems;

public class NoButtonShare : MonoBehaviour 
{
    public string mAppleID = "AppleID";
    public string mAndroidID = "AndroidID";
    public string mGameName = "GameName";
    public string mScoreStatKey = "HighScore";

    /// <summary>
    /// Always true and not exposed in the inspector, so every share asks for a screenshot.
    /// </summary>
    bool mIsTakeScreenShot = true;

    void Awake()
    {
        NoButtonEvents btn = GetComponent<NoButtonEvents>();
        btn.HandlePointerClick += OnClick;
    }

    void OnClick(PointerEventData inT)
    {
        Debug.Log("ShareButton");

        string lExtraText  = "I scored " + NoStats.Instance().GetIntStat(mScoreStatKey).value + "! #" + mGameName.ToLower().Replace(" ", string.Empty);
        string lAppURL = "www.prisavio.com";
        // Used as the share subject, for example "Super Game!!!".
        string lAppTag = mGameName + "!!!";

        // The link sent is the store page built from mAndroidID.
        lAppURL = "https://play.google.com/store/apps/details?id=" + mAndroidID;

        if (NoShare.sInstance != null)
            NoShare.sInstance.Share(lExtraText, lAppURL, lAppTag, mIsTakeScreenShot);
    }
}
