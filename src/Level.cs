/*
 * Broadcasts a z position to HandleChangeVis listeners; firing with no listeners does nothing.
 */
using UnityEngine;

public class Level : MonoBehaviour {

    public delegate void OnAction< T >( T inT );
    public event OnAction< float > HandleChangeVis;
    public void FireChangeVis( float inVisStartZ ) {
        if ( HandleChangeVis != null ) {
            HandleChangeVis( inVisStartZ ); 
        }
    }
}
