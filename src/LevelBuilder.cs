/*
 * Keeps orbit and sphere pairs spawning in waves. Each destroyed sphere the Game reports spawns
 * two new pairs while the level is growing and none while it is shrinking. The cap on live pairs
 * rises by one after each wave.
 */
using UnityEngine;

public class LevelBuilder: MonoBehaviour {

    enum GrowthDir {
        kUp,
        kDown,
    }

    const int kMaxGrowth = 16;

    GrowthDir mGrowthDir;
    int mCount;
    int mMinGrowth;
    int mMaxGrowth;
    int mStepCount;
    NoPool mOrbitPool;
    NoPool mSpherePool;

    void Awake() {

        mStepCount = 0;
        mMinGrowth = 1;

        mOrbitPool = gameObject.AddComponent<NoPool>();
        mOrbitPool.Init( "Orbit" );

        mSpherePool = gameObject.AddComponent<NoPool>();
        mSpherePool.Init( "Sphere" );

        switch ( Game.sMode ) {

        case Game.Mode.kZen:
            mMaxGrowth = 2;
            break;

        case Game.Mode.kInsanity:
            mMaxGrowth = kMaxGrowth;
            break;
        }

        Object.FindObjectOfType<Game>().HandleSphereDestroyed += OnSphereDestroyed;
    }

    void Start() {
        BuildOrbitSphere();
    }

    void BuildOrbitSphere() {

        mCount++;

        GameObject sphere = mSpherePool.GetGameObject( "Default", true );
        GameObject orbit = mOrbitPool.GetGameObject( "Infinity", true );

        Sphere sphereCmp = sphere.GetComponent<Sphere>();
        Orbit orbitCmp = orbit.GetComponent<Orbit>();

        sphereCmp.FireInit( orbitCmp );
    }

    void OnSphereDestroyed() {

        mCount--;

        switch ( mGrowthDir ) {

        case GrowthDir.kUp:

            BuildOrbitSphere();
            BuildOrbitSphere();

            // Example in Zen mode: the count starts at 1. The first kill drops it to 0, and two
            // builds bring it to 2, which meets the cap of 2, so the direction turns down.
            if ( mCount >= mMaxGrowth ) {
                mGrowthDir = GrowthDir.kDown;
            }
            break;

        case GrowthDir.kDown:

            // While shrinking, no pairs are built, so the count falls until it equals one. Growth
            // then resumes with the cap raised by one, clamped between 2 and 16.
            if ( mCount == mMinGrowth ) {
                mGrowthDir = GrowthDir.kUp;
                mMaxGrowth = Mathf.Clamp( mMaxGrowth + 1, 2, kMaxGrowth );
            }
            break;
        }
    }

}
