/*
 * Acts as the central message hub: other components subscribe to its events in Awake, then raise
 * them through its Fire methods or ask for values through its Request methods. Fire methods check
 * for subscribers first, so raising an event nobody handles does nothing. Request methods pass a
 * ref value through every subscriber, so the handler writes the answer into the caller's variable.
 * With several handlers the last to write wins, and with none the caller keeps its own value.
 * Because Unity runs the scene's Awake calls before any Start, events fired from Start reach every
 * subscriber.
 */
using UnityEngine;

public class Game : MonoBehaviour
{
  /// <summary>
  /// Static, so the chosen mode outlives scene reloads; it defaults to kZen, the enum's first
  /// value.
  /// </summary>
  public static Game.Mode sMode;
  public enum Mode
  {
    kZen,
    kInsanity,
  }

  /// <summary>
  /// Shared delegate shapes: OnAction for notifications with zero to two arguments, OnRequest for
  /// queries answered through a ref parameter.
  /// </summary>
  public delegate void OnAction();
  public delegate void OnAction<T>(T inT);
  public delegate void OnAction<T, U>(T inT, U inU);
  public delegate void OnRequest<T>(ref T inT);
  public delegate void OnRequest<T, U>(ref T inT, U inU);

  public event OnAction HandleChangePlayerColor;
  public event OnAction HandleGameOver;
  public event OnAction HandleGameStart;
  public event OnAction HandleReload;
  public event OnAction HandleStartCountdown;
  public event OnAction HandleSphereDestroyed;
  public event OnAction<Color> HandleRemoveSphereColor;
  public event OnAction<float> HandleSphereSpeedRelease;
  public event OnAction<GameColors.ColorMat> HandleColorChange;
  public event OnAction<int> HandleAddCoins;
  public event OnAction<int> HandleAddPoints;
  public event OnAction<int> HandleCoinsChanged;
  public event OnAction<int> HandleCountdown;
  public event OnAction<int> HandleMultiplierChanged;
  public event OnAction<int> HandleScoreChanged;
  public event OnAction<int> HandleTutorialStarted;
  public event OnAction<int, int> HandleGameOverScore;
  public event OnRequest<float> HandleSphereSpeedRequest;
  public event OnRequest<GameColors.ColorMat> HandleSphereColorMatRequest;
  public event OnRequest<int> HandleLevelRequest;
  public event OnRequest<int> HandleScoreRequest;
  public event OnRequest<Material, Color> HandleMaterialRequest;

  /// <summary>
  /// Set in Awake to the most recently woken Game, so it is only valid after that Awake has run.
  /// </summary>
  public static Game sInstance;

  public void FireAddCoins(int inCoins)
  {
    if (HandleAddCoins != null)
      HandleAddCoins(inCoins);
  }

  public void FireAddPoints(int inPoints)
  {
    if (HandleAddPoints != null)
      HandleAddPoints(inPoints);
  }
  public void FireChangeColor()
  {
    if (HandleChangePlayerColor != null)
      HandleChangePlayerColor();
  }
  public void FirePlayerColorChange(GameColors.ColorMat inColorMat)
  {
    if (HandleColorChange != null)
      HandleColorChange(inColorMat);
  }
  public void FireCoinsChanged(int inCoins)
  {
    if (HandleCoinsChanged != null)
      HandleCoinsChanged(inCoins);
  }
  public void FireCountdown(int inCount)
  {
    if (HandleCountdown != null)
      HandleCountdown(inCount);
  }
  public void FireGameOver()
  {
    if (HandleGameOver != null)
      HandleGameOver();
  }
  public void FireGameOverScore(int inScore, int inHighScore)
  {
    if (HandleGameOverScore != null)
      HandleGameOverScore(inScore, inHighScore);
  }
  public void FireGameStart()
  {
    if (HandleGameStart != null)
      HandleGameStart();
  }
  public void FireMultiplierChanged(int inMultiplier)
  {
    if (HandleMultiplierChanged != null)
      HandleMultiplierChanged(inMultiplier);
  }
  public void FireRemoveColor(Color inColor)
  {
    if (HandleRemoveSphereColor != null)
      HandleRemoveSphereColor(inColor);
  }
  public void FireReload()
  {
    if (HandleReload != null)
      HandleReload();
  }
  public void FireScoreChanged(int inScore)
  {
    if (HandleScoreChanged != null)
      HandleScoreChanged(inScore);
  }
  public void FireSphereDestroyed()
  {
    if (HandleSphereDestroyed != null)
      HandleSphereDestroyed();
  }
  public void FireSphereSpeedRelease(float inSpeed)
  {
    if (HandleSphereSpeedRelease != null)
      HandleSphereSpeedRelease(inSpeed);
  }
  public void FireStartCountdown()
  {
    if (HandleStartCountdown != null)
      HandleStartCountdown();
  }
  public void FireTutorialStarted(int inId)
  {
    if (HandleTutorialStarted != null)
      HandleTutorialStarted(inId);
  }
  /// <summary>
  /// GameColors answers this with the colour and material for a new sphere, and records that colour
  /// as active.
  /// </summary>
  public void RequestColorMat(ref GameColors.ColorMat inColorMat)
  {
    if (HandleSphereColorMatRequest != null)
      HandleSphereColorMatRequest(ref inColorMat);
  }
  public void RequestLevel(ref int inLevel)
  {
    if (HandleLevelRequest != null)
      HandleLevelRequest(ref inLevel);
  }
  /// <summary>
  /// When GameColors finds no entry for inColor it leaves inMat untouched.
  /// </summary>
  public void RequestMaterial(ref Material inMat, Color inColor)
  {
    if (HandleMaterialRequest != null)
      HandleMaterialRequest(ref inMat, inColor);
  }
  public void RequestScore(ref int inScore)
  {
    if (HandleScoreRequest != null)
      HandleScoreRequest(ref inScore);
  }
  /// <summary>
  /// GameSpeeds hands out a distinct speed here; the caller returns it by passing the same value to
  /// FireSphereSpeedRelease.
  /// </summary>
  public void RequestSphereSpeed(ref float inFloat)
  {
    if (HandleSphereSpeedRequest != null)
      HandleSphereSpeedRequest(ref inFloat);
  }

  private void Awake()
  {
    sInstance = this;
  }
}
