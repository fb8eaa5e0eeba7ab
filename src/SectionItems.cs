/*
 * Spawns pooled items at the section's ItemLocator children when the section activates, and
 * returns them when it deactivates. Only direct children are scanned, and only once, in Awake. A
 * section without locators never subscribes.
 */
using UnityEngine;
using System.Collections.Generic;

public class SectionItems : MonoBehaviour {

    /// <summary>
    /// Holds every item spawned since the last deactivation, so each is returned once before the
    /// list is cleared.
    /// </summary>
    List< NoPoolInstance > mGameObjects;
    List< ItemLocator > mLocators;

    void Awake() {

        mGameObjects = new List< NoPoolInstance >();
        mLocators = new List< ItemLocator >();

        ItemLocator locator;

        for ( int i = 0; i < transform.childCount; ++i ) {
            locator = transform.GetChild( i ).GetComponent< ItemLocator >();
            if ( locator != null ) {
                mLocators.Add( locator );
            }
       }

        if ( mLocators.Count == 0 ) {
            return;
        }

        Section section = GetComponent<Section>();
        section.HandleActivate += OnActivate;
        section.HandleDeactivate += OnDeactivate;
    }

    void Build( ItemLocator inLocator ) {
        GameObject instance = null;
        string name = inLocator.GetPrefabName();
        // Locator types without a prefab name give an empty string and are skipped.
        if ( name == "" ) {
            return;
        }

        instance = ItemPool.sInstance.GetGameObject( name );
        // If the pool returns null, nothing is placed and nothing is added to the list.
        if ( instance != null ) {
            instance.transform.position = inLocator.transform.position;
            instance.transform.rotation = inLocator.transform.rotation;

            instance.SetActive( true );
            mGameObjects.Add( instance.GetComponent< NoPoolInstance >() );
        }
   }

    void OnActivate() {
        for ( int i = 0; i < mLocators.Count; ++i ) {
            Build( mLocators[ i ] );
        }
    }

    void OnDeactivate() {

        for ( int i = 0; i < mGameObjects.Count; ++i ) {
            mGameObjects[ i ].ReturnToPool();
        }
        mGameObjects.Clear();
    }
}
