/*
 * Gives the whole scene access to a pool of item objects, which is built in Awake and dropped from
 * the static field on destroy.
 */
using UnityEngine;

public class ItemPool : MonoBehaviour {

    public static ItemPool sInstance;

    NoPool mPool;

    void Awake() {
        sInstance = this;

        mPool = gameObject.AddComponent<NoPool>();
        mPool.Init( "Item" );
    }

    void OnDestroy() {
        sInstance = null;
    }

    public GameObject GetGameObject( string inName ) {
        return mPool.GetGameObject( inName, true );
    }
}
