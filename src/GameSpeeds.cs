/*
 * Hands each sphere a distinct speed from a fixed pool of 32 values and takes it back when
 * released.
 */
using System.Collections.Generic;

using UnityEngine;

public class GameSpeeds : MonoBehaviour
{

  private const float kMinSpeed = 3;
  private const float kMaxSpeed = 10;
  private const int kSpeedCount = 32;

  private List<float> mActiveSpeeds;
  private List<float> mAvailableSpeeds;

  private void Awake()
  {
    mActiveSpeeds = new List<float>();
    mAvailableSpeeds = new List<float>();

    // A step of (10 - 3) / 32 = 0.21875, so 32 speeds run from 3 up to 9.78125, never reaching
    // kMaxSpeed.
    float lAdd = (kMaxSpeed - kMinSpeed) / kSpeedCount;

    for (int lCount = 0; lCount < kSpeedCount; lCount++)
      mAvailableSpeeds.Add(kMinSpeed + (lAdd * lCount));

    Game lGame = GetComponent<Game>();
    lGame.HandleSphereSpeedRequest += OnSphereSpeedRequest;
    lGame.HandleSphereSpeedRelease += OnSphereSpeedRelease;
  }

  private void OnSphereSpeedRelease(float inT)
  {
    // Matches by exact float equality, so a release must pass the value handed out; unknown values
    // are ignored.
    for(int lCount = 0; lCount < mActiveSpeeds.Count; lCount++)
    {
      if(mActiveSpeeds[lCount] == inT)
      {
        mActiveSpeeds.RemoveAt(lCount);
        mAvailableSpeeds.Add(inT);
        break;
      }
    }
  }

  private void OnSphereSpeedRequest(ref float inT)
  {
    // Needs at least one available speed, so no more than 32 may be held at once; the pick is
    // random, so list order after releases does not matter.
    int lIndex = Random.Range(0, mAvailableSpeeds.Count);
    float lSpeed = mAvailableSpeeds[lIndex];
    mAvailableSpeeds.RemoveAt(lIndex);

    mActiveSpeeds.Add(lSpeed);

    inT = lSpeed;
  }
}
