/*
 * Event hub for one orbiting sphere. Other components raise init, color, forward and absorb events
 * here, and each Fire method calls its listeners only when some are subscribed. LevelBuilder fires
 * init with the paired orbit right after taking both from their pools.
 */
using UnityEngine;

public class Sphere : MonoBehaviour {

    public delegate void OnAction();
    public delegate void OnAction< T >( T inT );
    public delegate void OnAction< T, U >( T inT, U inU );

    public event OnAction HandleAbsorb;
    public event OnAction< GameColors.ColorMat > HandleSetColorMat;
    public event OnAction< Orbit > HandleInit;
    public event OnAction< Vector3 > HandleSetForward;

    public void FireAbsorb() {
        if ( HandleAbsorb != null ) {
            HandleAbsorb();
        }
    }

    public void FireSetColorMat( GameColors.ColorMat inColorMat ) {
        if ( HandleSetColorMat != null ) {
            HandleSetColorMat( inColorMat );
        }
    }

    public void FireSetForward( Vector3 inForward ) {
        if ( HandleSetForward != null ) {
            HandleSetForward( inForward );
        }
    }

    public void FireInit( Orbit inOrbit ) {
        if ( HandleInit != null ) {
            HandleInit( inOrbit );
        }
    }
}
