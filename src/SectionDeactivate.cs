/*
 * While enabled, checks once a second whether the player has moved 50 units past this section in
 * z. When it has, the section announces deactivation and returns itself to its pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SectionDeactivate : MonoBehaviour {

    const float kOffset = 50.0f;
    Transform mPlayerTransform;
    Transform mTransform;

    void Awake() {
        mTransform = transform;
        // The leading slash finds a root object named Player.
        mPlayerTransform = transform.Find( "/Player" );
    }

    void OnEnable() {
        StartCoroutine( UpdateDeactivate() );
    }

    IEnumerator UpdateDeactivate() {

        WaitForSeconds wait = new WaitForSeconds( 1.0f );

        while ( enabled ) {
            yield return wait;

            if ( mPlayerTransform.position.z >= mTransform.position.z + kOffset ) {
                GetComponent<Section>().FireDeactivate();
                GetComponent<NoPoolInstance>().ReturnToPool();
            }
        }
    }
}
