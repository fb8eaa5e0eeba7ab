/*
 * Event hub for a level section. FireActivate and FireDeactivate notify listeners such as item
 * spawning, and do nothing when no one has subscribed.
 */
using UnityEngine;

public class Section : MonoBehaviour {

    public delegate void OnAction();
    public event OnAction HandleActivate;
    public event OnAction HandleDeactivate;

    public void FireActivate() {
        if ( HandleActivate != null ) {
            HandleActivate();
        }
    }

    public void FireDeactivate() {
        if ( HandleDeactivate != null ) {
            HandleDeactivate();
        }
    }
}
