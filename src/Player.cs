/*
 * Event hub for the player. FireIsActive broadcasts activation changes. RequestActiveInfo lets a
 * handler fill the caller's struct by reference and leaves the struct unchanged when nobody is
 * listening.
 */
using UnityEngine;

public class Player : MonoBehaviour {

    public struct ActiveInfo {
        public bool mIsActive;
        public Color mColor;
    };

    public delegate void OnAction< T >( T inT );
    public delegate void OnRequest< T >( ref T inT );

    public event OnAction< bool > HandleIsActive;
    public event OnRequest< ActiveInfo > HandleActiveInfoRequest;

    public void FireIsActive( bool inIsActive ) {
        if ( HandleIsActive != null ) {
            HandleIsActive( inIsActive );
        }
    }

    public void RequestActiveInfo( ref ActiveInfo inInfo ) {
        if ( HandleActiveInfoRequest != null ) {
            HandleActiveInfoRequest( ref inInfo );
        }
    }
}
