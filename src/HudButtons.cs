/*
 * Runs the HUD buttons. Every end-screen button plays a click sound on click and runs its action
 * through the delayed click event, while the tap button, and the Up arrow in the editor, forward
 * presses to Hud. The end-screen buttons start hidden. On the first game over a coroutine hides
 * the banner ad, takes a screenshot, may show an interstitial ad and ask for a store rating, then
 * reveals them and hides the tap button. The mode buttons change Game.sMode, which the leaderboard
 * button and the next round's scoring read.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using EasyMobile;

public class HudButtons : MonoBehaviour
{

  /// <summary>
  /// Static, so the count of finished games survives scene reloads between rounds.
  /// </summary>
  private static int sAdCount = 0;

  public Image mInsanityWhiteButtonImage;
  public Image mInsanityBlackButtonImage;
  public Image mZenWhiteButtonImage;
  public Image mZenBlackButtonImage;

  private bool mIsGameOver;
  private Hud mHud;
  private int mScore;
  private string mScreenShotPath;

  private NoButtonEvents mLeaderboardButton;
  private NoButtonEvents mInsanityButton;
  private NoButtonEvents mMoreGamesButton;
  private NoButtonEvents mPlayButton;
  private NoButtonEvents mShareButton;
  private NoButtonEvents mTapButton;
  private NoButtonEvents mZenButton;

  private void Awake()
  {
    mHud = GetComponent<Hud>();
    mMoreGamesButton = GetButton("MoreGamesButton");
		mMoreGamesButton.HandlePointerClick += OnClick;
		mMoreGamesButton.HandlePointerClickDelay += OnMoreGamesButton;

		mLeaderboardButton = GetButton("LeaderboardButton");
		mLeaderboardButton.HandlePointerClick += OnClick;
		mLeaderboardButton.HandlePointerClickDelay += OnLeaderboardButton;

    mShareButton = GetButton("ShareButton");
		mShareButton.HandlePointerClick += OnClick;
		mShareButton.HandlePointerClickDelay += OnShareButton;

    mPlayButton = GetButton("PlayButton");
		mPlayButton.HandlePointerClick += OnClick;
		mPlayButton.HandlePointerClickDelay += OnPlayButton;

    mZenButton = GetButton("ZenButton");
    mZenButton.HandlePointerClick += OnClick;
    mZenButton.HandlePointerClickDelay += OnZenButton;

    mInsanityButton = GetButton("InsanityButton");
    mInsanityButton.HandlePointerClick += OnClick;
    mInsanityButton.HandlePointerClickDelay += OnInsanityButton;

    // Run before any mode click so the images reflect a mode kept from an earlier round.
    UpdateModeImages();

    mZenButton.gameObject.SetActive(false);
    mInsanityButton.gameObject.SetActive(false);

    mTapButton = GetButton("TapButton");
    mTapButton.HandlePointerDown += OnTapButton;
    mTapButton.HandlePointerUp += OnTapButtonUp;

    if (UnityEngine.Application.isEditor)
    {
      NoInputKey.Instance().AddEvent(KeyCode.UpArrow, NoInputKey.Type.kDown, OnTapKey);
      NoInputKey.Instance().AddEvent(KeyCode.UpArrow, NoInputKey.Type.kUp, OnTapKeyUp);
    }

    mMoreGamesButton.gameObject.SetActive(false);
    mLeaderboardButton.gameObject.SetActive(false);
    mShareButton.gameObject.SetActive(false);
    mPlayButton.gameObject.SetActive(false);

    Game lGame = FindObjectOfType<Game>();
    lGame.HandleGameOver += OnGameOver;
    lGame.HandleGameOverScore += OnGameOverScore;
  }

  private IEnumerator DelayDisplay()
  {
    Advertising.HideBannerAd();

    yield return new WaitForSeconds(0.5f);

    // Started as its own coroutine so the capture waits for the end of a frame without holding up
    // this one.
    StartCoroutine(DelayScreenShot());

    yield return new WaitForSeconds(1);

    sAdCount++;
    
    // Every fifth game over tries an interstitial. The counter resets only when one is shown, so
    // if no ad is ready each later game over tries again, and showing one adds a three-second
    // wait.
    if (sAdCount >= 5)
    {
      Debug.Log("Show Ad");

      if (Advertising.IsInterstitialAdReady())
      {
        sAdCount = 0;
        Advertising.ShowInterstitialAd();
        yield return new WaitForSeconds(3);
      }
    }

    NoStatInt lPlayCount = NoStats.Instance().GetIntStat("PlayCount");
    lPlayCount.SetStat(lPlayCount.value + 1);

    // The play count is saved before the check, so the rating request comes on the 20th, 40th and
    // so on finished game.
    if ((lPlayCount.value % 20) == 0)
      StoreReview.RequestRating();

    mMoreGamesButton.gameObject.SetActive(true);
    mLeaderboardButton.gameObject.SetActive(true);
    mShareButton.gameObject.SetActive(true);
    mPlayButton.gameObject.SetActive(true);
    mZenButton.gameObject.SetActive(true);
    mInsanityButton.gameObject.SetActive(true);
    mTapButton.gameObject.SetActive(false);
  }

  private IEnumerator DelayScreenShot()
  {
    // Waiting for end of frame lets the capture include the fully rendered frame.
    yield return new WaitForEndOfFrame();

    mScreenShotPath = Sharing.SaveScreenshot("screenshot");
  }

  private NoButtonEvents GetButton(string inName)
  {
    // Looks under the Canvas child; a missing name throws here during Awake.
    return transform.Find("Canvas/" + inName).GetComponent<NoButtonEvents>();
  }

  private void OnClick(PointerEventData inT)
  {
    NoSound.sInstance.Play("Button");
  }

  private void OnGameOver()
  {
    if (mIsGameOver)
      return;

    mIsGameOver = true;
    StartCoroutine(DelayDisplay());
  }

  private void OnGameOverScore(int inScore, int inHighScore)
  {
    // Kept only for the share text.
    mScore = inScore;
  }

  private void OnLeaderboardButton(PointerEventData inT)
  {
    Debug.Log("Leaderboard");
    // Services are initialised on demand here, then the leaderboard for the current mode is shown.
    if (!GameServices.IsInitialized())
      GameServices.Init();

    switch (Game.sMode)
    {
      case Game.Mode.kZen:
        GameServices.ShowLeaderboardUI("Zen");
        break;

      case Game.Mode.kInsanity:
        GameServices.ShowLeaderboardUI("High Score");
        break;
    }
  }

  private void OnMoreGamesButton(PointerEventData inT)
  {
    Debug.Log("MoreGames");
    Application.OpenURL("market://search?q=pub:ExampleStudio");
  }

  private void OnPlayButton(PointerEventData inT)
  {
    Advertising.ShowBannerAd(BannerAdPosition.Bottom);
    Debug.Log("Play");
    // GameReload answers this by loading the Loader scene.
    Game.sInstance.FireReload();
  }

  private void OnShareButton(PointerEventData inT)
  {
    Debug.Log("Share");

    // Uses the score stored by OnGameOverScore, so it reads 0 if that event has not come yet.
    string lText = "I scored " + mScore.ToString() + " in #destructSUN!!!";
    string lUrl = "www.examplestudio.example";

		const string PACKAGE_NAME = "com.examplestudio.converge";

    lUrl = "https://play.google.com/store/apps/details?id=" + PACKAGE_NAME;

    Sharing.ShareImage(System.IO.Path.Combine(Application.persistentDataPath, "screenshot.png"), lText + " " + lUrl, "");
  }

  private void OnTapButton(PointerEventData inT)
  {
    mHud.FireTap();
  }

  private void OnTapButtonUp(PointerEventData inT)
  {
    mHud.FireTapUp();
  }

  private void OnTapKey()
  {
    mHud.FireTap();
  }

  private void OnTapKeyUp()
  {
    mHud.FireTapUp();
  }

  private void OnInsanityButton(PointerEventData inT)
  {
    Game.sMode = Game.Mode.kInsanity;
    UpdateModeImages();
  }

  private void OnZenButton(PointerEventData inT)
  {
    Game.sMode = Game.Mode.kZen;
    UpdateModeImages();
  }

  /// <summary>
  /// The selected mode shows its white image and the other mode its black one.
  /// </summary>
  private void UpdateModeImages()
  {
    switch (Game.sMode)
    {
      case Game.Mode.kZen:
        mZenBlackButtonImage.gameObject.SetActive(false);
        mZenWhiteButtonImage.gameObject.SetActive(true);

        mInsanityBlackButtonImage.gameObject.SetActive(true);
        mInsanityWhiteButtonImage.gameObject.SetActive(false);
        break;

      case Game.Mode.kInsanity:
        mZenBlackButtonImage.gameObject.SetActive(true);
        mZenWhiteButtonImage.gameObject.SetActive(false);

        mInsanityBlackButtonImage.gameObject.SetActive(false);
        mInsanityWhiteButtonImage.gameObject.SetActive(true);
        break;
    }
  }
}
