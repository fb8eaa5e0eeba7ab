/*
 * Chooses colours for the player and the spheres from the serialized mColorMats list and tracks
 * the colour of every sphere still alive. Each sphere request through Game adds its colour to the
 * active list, and each removal event takes one entry out again. A player colour change draws from
 * those active colours and is announced through FirePlayerColorChange. Until the tutorial stat is
 * set, sphere colours follow a fixed script instead of random picks.
 */
using System;

using System.Collections.Generic;
using UnityEngine;

public class GameColors : MonoBehaviour
{
  [Serializable]
  public class ColorMat
  {
    public Color mColor;
    public Material mMaterial;
  }
  public ColorMat[] mColorMats;

  private bool mIsFirstColor;
  private bool mIsGameOver;
  private Color mActivePlayerColor;
  private Game mGame;
  private int mFirstColorMatId;
  private int mLastColorMatId;

  private int mTutorialSphereCount;
  private NoStatBool mIsTutorialFinishedStat;

  private List<Color> mActiveSphereColors;

  private void Awake()
  {
    mIsFirstColor = true;

    mIsTutorialFinishedStat = NoStats.Instance().GetBoolStat("IsTutorialFinished");

    if (!mIsTutorialFinishedStat.value)
      mFirstColorMatId = 0;
    else
      mFirstColorMatId = UnityEngine.Random.Range(0, mColorMats.Length);

    mActiveSphereColors = new List<Color>();

    mGame = GetComponent<Game>();
    mGame.HandleSphereColorMatRequest += OnSphereColorMatRequest;
    mGame.HandleRemoveSphereColor += OnRemoveSphereColor;
    mGame.HandleChangePlayerColor += OnChangePlayerColor;
    mGame.HandleGameOver += OnGameOver;
    mGame.HandleMaterialRequest += OnMaterialRequest;
  }

  private void Start()
  {
    // The first colour is the player's, so the first switch picks a different one.
    mActivePlayerColor = mColorMats[mFirstColorMatId].mColor;
    mGame.FirePlayerColorChange(mColorMats[mFirstColorMatId]);
  }

  private void OnChangePlayerColor()
  {
    if (mIsGameOver)
      return;

    int lIndex;
    Color lColor;

    List<int> lIndexes = new List<int>();

    // Collects indexes of active sphere colours that differ from the player's; duplicates count
    // separately, e.g. active red, blue, blue, green with a red player gives indexes 1, 2, 3 and a
    // two-in-three chance of blue.
    for (int lCount = 0; lCount < mActiveSphereColors.Count; lCount++)
    {
      if (mActiveSphereColors[lCount] != mActivePlayerColor)
        lIndexes.Add(lCount);
    }

    // With no other colour in play the player keeps the current colour, yet the change is still
    // announced.
    if (lIndexes.Count == 0)
    {
      lColor = mActivePlayerColor;
    }
    else
    {
      lIndex = lIndexes[UnityEngine.Random.Range(0, lIndexes.Count)];
      lColor = mActiveSphereColors[lIndex];
    }

    for (int lCount = 0; lCount < mColorMats.Length; lCount++)
    {
      if (mColorMats[lCount].mColor == lColor)
      {
        mActivePlayerColor = mColorMats[lCount].mColor;
        mGame.FirePlayerColorChange(mColorMats[lCount]);
        break;
      }
    }
  }

  private void OnGameOver()
  {
    mIsGameOver = true;
  }

  /// <summary>
  /// Fills inT with the material of the first entry whose colour matches inU; otherwise inT is left
  /// as it was.
  /// </summary>
  private void OnMaterialRequest(ref Material inT, Color inU)
  {
    for (int lCount = 0; lCount < mColorMats.Length; lCount++)
    {
      if (mColorMats[lCount].mColor == inU)
      {
        inT = mColorMats[lCount].mMaterial;
        return;
      }
    }
  }

  /// <summary>
  /// Removes only the first matching entry, so each removal event cancels one earlier request of
  /// that colour.
  /// </summary>
  private void OnRemoveSphereColor(Color inT)
  {
    for (int lCount = 0; lCount < mActiveSphereColors.Count; lCount++)
    {
      if (mActiveSphereColors[lCount] == inT)
      {
        mActiveSphereColors.RemoveAt(lCount);
        break;
      }
    }
  }

  private void OnSphereColorMatRequest(ref ColorMat inT)
  {
    int lId = 0;

    if (!mIsTutorialFinishedStat.value)
    {
      mTutorialSphereCount++;

      // Tutorial script by request count: spheres one to three use the first colour, four uses
      // entry 1, five entry 2, and the sixth sets the stat and uses entry 0. Tutorial steps 0 to 3
      // fire on spheres 1, 2, 4 and 6, and later requests take the random branch.
      switch (mTutorialSphereCount)
      {
        case 1:
          lId = mFirstColorMatId;
          mGame.FireTutorialStarted(0);
          break;

        case 2:
          lId = mFirstColorMatId;
          mGame.FireTutorialStarted(1);
          break;

        case 3:
          lId = mFirstColorMatId;
          break;

        case 4:
          mGame.FireTutorialStarted(2);
          lId = 1;
          break;

        case 5:
          lId = 2;
          break;

        case 6:
          mIsTutorialFinishedStat.SetStat(true);
          mGame.FireTutorialStarted(3);
          break;
      }
    }
    else
    {
      if (mIsFirstColor)
      {
        mIsFirstColor = false;
        lId = mFirstColorMatId;
      }
      else
      {
        lId = UnityEngine.Random.Range(0, mColorMats.Length);
      }
    }

    inT = mColorMats[lId];
    mActiveSphereColors.Add(mColorMats[lId].mColor);
  }
}
