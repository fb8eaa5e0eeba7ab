/*
 * Replays baked particle frames as gizmo spheres, in the editor as well as in play mode. Step
 * reads the file Bake plus a counter under Assets plus mDir and decodes it with NoFileJSON into a
 * table. It then copies that table's Count X/Y pairs into mParticlePositions. Update calls Step
 * about every 0.1 seconds while mIsPlaying is set, and OnDrawGizmos draws each stored position.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class NoSphPlayer : MonoBehaviour 
{
    public string mDir = "/Bake/";
    public bool mIsPlaying = false;

    private float mT = 0f;
    private int mBakeIndex = 0;

    private Vector3[] mParticlePositions;


    private void OnDrawGizmos()
    {
        if (mParticlePositions == null)
        {
            return;
        }

        Gizmos.color = Color.white;

        for (int i = 0; i < mParticlePositions.Length; i++)
        {
            Gizmos.DrawWireSphere(mParticlePositions[i], 0.05f);
        }
    }

    //================================================================================
    // Open 
    //================================================================================

    public void Step()
    {
        // Example: with mDir "/Bake/" and index 3 the path is "Assets/Bake/Bake3". When that file
        // is missing, playback wraps to frame 0.
        if (!File.Exists("Assets" + mDir + "Bake" + mBakeIndex.ToString()))
        {
            mBakeIndex = 0;
        }

        Hashtable hashTable = NoFileJSON.JSONDecode(File.ReadAllText("Assets" + mDir + "Bake" + mBakeIndex.ToString())) as Hashtable;
        string key = "";

        int particleCount = int.Parse(hashTable["Count"].ToString());

        // Reallocates only when the particle count changes, so frames of equal size reuse the
        // array.
        if (mParticlePositions == null || mParticlePositions.Length != particleCount)
        {
            mParticlePositions = new Vector3[particleCount];
        }

        for (int i = 0; i < particleCount; i++)
        {
            key = i.ToString();
            mParticlePositions[i].x = float.Parse(hashTable[key + "X"].ToString());
            // Only x and y are read, so z keeps its previous value, which is 0 in a new array.
            mParticlePositions[i].y = float.Parse(hashTable[key + "Y"].ToString());
        }

        mBakeIndex++;
    }




    void Update()
    {
        if (!mIsPlaying)
        {
            return;
        }

        mT += Time.deltaTime;

        if (mT > 0.1f)
        {
            mT = 0f;
            Step();
        }
    }
}
