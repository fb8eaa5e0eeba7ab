/*
 * Keeps a small pool of colour particle systems. It plays one, tinted with the new colour,
 * whenever the Fx on this object reports a player colour change.
 */
using UnityEngine;

public class FxPlayerParticles : MonoBehaviour
{
    ParticleSystem[] mColorParticles;

    void Awake()
    {
        mColorParticles = BuildParticles("PlayerColor", 4);
        GetComponent<Fx>().HandlePlayerColorChange += OnColorChange;
    }

    ParticleSystem[] BuildParticles(string inPrefabName, int inCount)
    {
        GameObject lGo;
        // The prefab is loaded once. The instances are created unparented, at the prefab's own
        // transform.
        Object lPrefab = Resources.Load("Fx/" + inPrefabName);

        ParticleSystem[] lParticles = new ParticleSystem[inCount];

        for (int i = 0; i < inCount; i++)
        {
            lGo = Instantiate(lPrefab) as GameObject;
            lParticles[i] = lGo.GetComponent<ParticleSystem>();
        }

        return lParticles;
    }

    void OnColorChange(Color inT)
    {
        for (int i = 0; i < mColorParticles.Length; i++)
        {
            // Uses the first idle system. If all of them are still playing, the colour change
            // shows no burst.
            if (!mColorParticles[i].isPlaying)
            {
                mColorParticles[i].startColor = inT;
                mColorParticles[i].Play();
                break;
            }
        }
    }
}
