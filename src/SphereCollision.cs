/*
 * Decides what happens when the player touches this sphere. After each color assignment, the
 * sphere is re-enabled and ignores contact for 1.5 seconds. After that, on enter or stay, an
 * active player of the same color absorbs the sphere, scoring one point and returning it to the
 * pool. An active player of any other color ends the game.
 */
using UnityEngine;
using System.Collections;

public class SphereCollision : MonoBehaviour {

    bool mIsActive;
    Color mColor = Color.clear;
    /// <summary>
    /// Reused for every check; the player's request handler overwrites both fields.
    /// </summary>
    Player.ActiveInfo mPlayerInfo;
    Sphere mSphere;

    void Awake() {
        mPlayerInfo = new Player.ActiveInfo();

        mSphere = GetComponent<Sphere>();
        mSphere.HandleSetColorMat += OnSetColorMat;
    }

    IEnumerator DelayActive() {
        mIsActive = false;
        yield return new WaitForSeconds( 1.5f );
        mIsActive = true;
    }

    void OnSetColorMat( GameColors.ColorMat inColorMat ) {
        mColor = inColorMat.mColor;
        gameObject.SetActive( true );

        StartCoroutine( DelayActive() );
    }

    void OnTriggerCheck( Collider inCol ) {

        if ( !mIsActive ) {
            return;
        }

        Player player = inCol.transform.root.GetComponent<Player>();

        if ( player == null ) {
            return;
        }

        player.RequestActiveInfo( ref mPlayerInfo );

        if ( mPlayerInfo.mIsActive ) {

            // player success
            if ( mPlayerInfo.mColor == mColor ) {

                // Cleared first, so further trigger calls during the same contact cannot absorb
                // the sphere a second time.
                mIsActive = false;

                mSphere.FireAbsorb();
                Game.sInstance.FireRemoveColor( mColor );

                gameObject.GetComponent<NoPoolInstance>().ReturnToPool();
                Game.sInstance.FireAddPoints( 1 );
                Game.sInstance.FireSphereDestroyed();
            }
            // player fail
            else {
                Game.sInstance.FireGameOver();
            }
        }
    }

    void OnTriggerEnter( Collider inCol ) {
        OnTriggerCheck( inCol );
    }

    void OnTriggerStay( Collider inCol ) {
        OnTriggerCheck( inCol );
    }
}
