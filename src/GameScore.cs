/*
 * Keeps the score and a multiplier that grows with each point event and resets whenever the
 * player's colour changes, sending both out through Game. On the first game over it saves a new
 * high score for the current mode, reports it to game services and sends score and high score back
 * through Game.
 */
using EasyMobile;

using UnityEngine;

public class GameScore : MonoBehaviour
{
 
  private bool mIsGameOver;
  private Game mGame;
  private int mScore;
  private int mMultiplier;

  private void Awake()
  {
    mMultiplier = 1;

    mGame = GetComponent<Game>();
    mGame.HandleAddPoints += OnAddPoints;
    mGame.HandleScoreRequest += OnScoreRequest;
    mGame.HandleGameOver += OnGameOver;
    mGame.HandleColorChange += OnColorChange;
  }

  private void Start()
  {
    mGame.FireMultiplierChanged(mMultiplier);
  }

  private void OnColorChange(GameColors.ColorMat inT)
  {
    mMultiplier = 1;
    mGame.FireMultiplierChanged(mMultiplier);
  }

  private void OnGameOver()
  {
    if (mIsGameOver)
      return;

    mIsGameOver = true;

    NoStatInt lHighScore = null;

    switch (Game.sMode)
    {
      case Game.Mode.kZen:
        lHighScore = NoStats.Instance().GetIntStat("HighScoreZen");
        break;

      case Game.Mode.kInsanity:
        lHighScore = NoStats.Instance().GetIntStat("HighScoreInsanity");
        break;
    }

    if (mScore > lHighScore.value)
      lHighScore.SetStat(mScore, true);

    switch (Game.sMode)
    {
      case Game.Mode.kZen:
        GameServices.ReportScore(lHighScore.value, "Zen");
        break;

      case Game.Mode.kInsanity:
        GameServices.ReportScore(lHighScore.value, "High Score");
        break;
    }


    // Only the highest tier passed is unlocked, and the limits are strict, e.g. 350 unlocks 3 and
    // exactly 500 unlocks 4.
    if (lHighScore.value > 500)
      GameServices.UnlockAchievement("5");
    else if (lHighScore.value > 400)
      GameServices.UnlockAchievement("4");
    else if (lHighScore.value > 300)
      GameServices.UnlockAchievement("3");
    else if (lHighScore.value > 200)
      GameServices.UnlockAchievement("2");
    else if (lHighScore.value > 100)
      GameServices.UnlockAchievement("1");

    mGame.FireGameOverScore(mScore, lHighScore.value);
  }

  private void OnAddPoints(int inT)
  {
    // Points are scaled before the multiplier rises, e.g. 10 points at x1 then 10 at x2 give a
    // score of 10 then 30.
    mScore += inT * mMultiplier;
    mGame.FireScoreChanged(mScore);

    // Pitch climbs 0.1 per multiplier step from 1.6 at x1 and caps at 2.0 from x5 on.
    float lPitch = Mathf.Clamp(1.5f + (mMultiplier * 0.1f), 1.5f, 2);
    NoSound.sInstance.Play("Point", lPitch);

    mMultiplier++;
    mGame.FireMultiplierChanged(mMultiplier);
  }

  private void OnScoreRequest(ref int inT)
  {
    inT = mScore;
  }
}
