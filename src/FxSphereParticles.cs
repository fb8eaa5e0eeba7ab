/*
 * Keeps small pools of particle effects for sphere birth, absorb and death, and plays them when
 * the Fx component on the same object raises those events. Awake fills each pool from a prefab
 * under the Fx resources folder and subscribes the handlers. Each handler takes the first system
 * that is not playing, colours it and starts it, so an event that finds its whole pool busy shows
 * no effect.
 */
using UnityEngine;

public class FxSphereParticles : MonoBehaviour
{
  private Game mGame;

  private ParticleSystem[] mAbsorbParticles;
  private ParticleSystem[] mBirthParticles;
  private ParticleSystem[] mDeathChunkParticles;
  private ParticleSystem[] mRingParticles;

  private void Awake()
  {
    mBirthParticles = BuildParticles("SphereBirth", 4);
    mAbsorbParticles = BuildParticles("SphereAbsorb", 4);
    mRingParticles = BuildParticles("SphereRing", 4);
    mDeathChunkParticles = BuildParticles("SphereDeathChunk", 16);

    mGame = FindObjectOfType<Game>();

    Fx lFx = GetComponent<Fx>();
    lFx.HandleSphereAbsorb += OnSphereAbsorb;
    lFx.HandleSphereBirth += OnSphereBirth;
    lFx.HandleSphereDeath += OnSphereDeath;
  }

  /// <summary>
  /// Instantiates inCount copies of the prefab and keeps their ParticleSystem components; the
  /// prefab is loaded once and shared by every copy.
  /// </summary>
  private ParticleSystem[] BuildParticles(string inPrefabName, int inCount)
  {
    GameObject lGo;

    Object lPrefab = Resources.Load("Fx/" + inPrefabName);
    ParticleSystem[] lParticles = new ParticleSystem[inCount];

    for (int lCount = 0; lCount < inCount; lCount++)
    {
      lGo = Instantiate(lPrefab) as GameObject;
      lParticles[lCount] = lGo.GetComponent<ParticleSystem>();
    }

    return lParticles;
  }

  private void OnSphereAbsorb(Color inColor)
  {
    // Ring and absorb pools are searched separately, so one absorb can start one system from each.
    for (int lCount = 0; lCount < mRingParticles.Length; lCount++)
    {
      if (!mRingParticles[lCount].isPlaying)
      {
        mRingParticles[lCount].startColor = inColor;
        mRingParticles[lCount].Play();
        break;
      }
    }

    for (int lCount = 0; lCount < mAbsorbParticles.Length; lCount++)
    {
      if (!mAbsorbParticles[lCount].isPlaying)
      {
        mAbsorbParticles[lCount].startColor = inColor;
        mAbsorbParticles[lCount].Play();
        return;
      }
    }
  }

  private void OnSphereBirth(Color inColor)
  {
    for (int lCount = 0; lCount < mBirthParticles.Length; lCount++)
    {
      if (!mBirthParticles[lCount].isPlaying)
      {
        mBirthParticles[lCount].startColor = inColor;
        mBirthParticles[lCount].Play();
        return;
      }
    }
  }

  private void OnSphereDeath(Color inColor, Vector3 inPos)
  {
    Material lMat = null;
    // Starts as null and relies on a Game subscriber to fill in the material; with no subscriber
    // or no matching colour the renderer gets null.
    mGame.RequestMaterial(ref lMat, inColor);

    for (int lCount = 0; lCount < mDeathChunkParticles.Length; lCount++)
    {
      if (!mDeathChunkParticles[lCount].isPlaying)
      {
        mDeathChunkParticles[lCount].GetComponent<ParticleSystemRenderer>().material = lMat;
        mDeathChunkParticles[lCount].transform.position = inPos;
        // Simulate restarts the system by default, so the reused system begins afresh at the new
        // position before Play.
        mDeathChunkParticles[lCount].Simulate(0.001f);
        mDeathChunkParticles[lCount].Play();
        return;
      }
    }
  }

}
