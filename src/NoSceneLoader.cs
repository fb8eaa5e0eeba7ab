/*
 * Loads scenes through static calls, optionally by way of a loader scene. The two-argument Load
 * stores the target in sLevelName and opens the loader scene. The NoSceneLoader there, in Start
 * and if the static flags allow, unloads unused assets, forces a garbage collection, then loads
 * sLevelName.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NoSceneLoader : MonoBehaviour 
{
    public static string sLevelName = "";
    public static bool sIsLoadOnStart = true;
    public static bool sIsCleanupRequired = true;

	public static void Load()
    {
        Debug.Log( sLevelName );
        Load( sLevelName );
    }

    public static void Load( string inLevelName )
    {
        sLevelName = inLevelName;
        SceneManager.LoadScene(sLevelName);
    }

    public static void Load(string inLevelName, string inLoaderName)
    {
		sLevelName = inLevelName;
		SceneManager.LoadScene(inLoaderName);
    }

    void Start()
    {
        if( sIsCleanupRequired )
        {
            Cleanup();
        }

        if( sIsLoadOnStart )
        {
            SceneManager.LoadScene(sLevelName);
        }
    }

    private void Cleanup()
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
}
