/*
 * Reads the tutorial flag, waits half a second, cleans up, and then opens the mode menu if the
 * tutorial is finished or the game scene if it is not.
 */
using UnityEngine;
using System.Collections;

public class Loader : MonoBehaviour {

	// Use this for initialization
	IEnumerator Start () {

        NoStatBool tutStat = NoStats.Instance().GetBoolStat( "IsTutorialFinished" );

        yield return new WaitForSeconds( 0.5f );

        NoUtil.Cleanup();
        
        if ( tutStat.value ) {
            NoUtil.LoadScene( "Mode" );
        }
        else {
            NoUtil.LoadScene( "Game" );
        }
    }
}
