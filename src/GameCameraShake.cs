/*
 * Shakes this object's first child for 0.35 seconds the first time Game raises game over; later
 * game-over events are ignored.
 */
using System.Collections;

using UnityEngine;

public class GameCameraShake : MonoBehaviour
{
  private bool mIsGameOver;
  private Transform mCamTransform;

  private void Awake()
  {
    mCamTransform = transform.GetChild(0);
    FindObjectOfType<Game>().HandleGameOver += OnGameOver;
  }

  private void OnGameOver()
  {
    if (mIsGameOver)
      return;

    mIsGameOver = true;
    StartCoroutine(Shake());
  }

  private IEnumerator Shake()
  {
    float lTime = 0;
    float lTotalTime = 0.35f;

    Vector3 lStartPos = mCamTransform.localPosition;
    while (lTime < lTotalTime)
    {
      lTime += Time.deltaTime;
      // Fraction of the shake elapsed, rising from near 0 to at least 1 on the last frame, e.g.
      // 0.175 s gives 0.5.
      float lT = (lTime / lTotalTime);

      NoUtil.Shake(0.5f, 0.5f, 0, lT, mCamTransform, lStartPos, Space.Self);

      yield return null;
    }
  }
}
