/*
 * Mode selection menu. The two buttons slide in over 0.2 seconds from 500 units below and above
 * their placed positions. A click plays a sound and briefly shrinks the button, and the delayed
 * click handler stores the chosen mode in Game.sMode and loads the game scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class Mode : MonoBehaviour {

    RectTransform mInsanityTransform;
    RectTransform mZenTransform;
    Vector3 mInsanityStartPos, mInsanityEndPos;
    Vector3 mZenStartPos, mZenEndPos;

    void Awake() {

        mInsanityTransform = transform.Find( "Canvas/InsanityButton" ).GetComponent<RectTransform>();
        // The position set in the scene is the slide's end point, so it must be read before the
        // tween first moves the button.
        mInsanityEndPos = mInsanityTransform.localPosition;
        mInsanityStartPos = mInsanityEndPos + new Vector3( 0, -500, 0 );

        mZenTransform = transform.Find( "Canvas/ZenButton" ).GetComponent<RectTransform>();
        mZenEndPos = mZenTransform.localPosition;
        mZenStartPos = mZenEndPos + new Vector3( 0, 500, 0 );

        NoTween.Instance().AddTween( NoTween.Type.kLinear, 0.2f, SlideButtons );

        NoButtonEvents zenButton = transform.Find( "Canvas/ZenButton" ).GetComponent<NoButtonEvents>();
        zenButton.HandlePointerClick += OnClickZen;
        zenButton.HandlePointerClickDelay += OnZenButton;

        NoButtonEvents insButton = transform.Find( "Canvas/InsanityButton" ).GetComponent<NoButtonEvents>();
        insButton.HandlePointerClick += OnClickInsanity;
        insButton.HandlePointerClickDelay += OnInsanityButton;
    }

    void Start() {
        NoUtil.LoadScene( "Game" );
    }

    /// <summary>
    /// Gives immediate click feedback only; the mode switch itself happens in OnZenButton, which is
    /// wired to the delayed click event.
    /// </summary>
    void OnClickZen( PointerEventData inT ) {
        NoSound.sInstance.Play( "Button" );
        StartCoroutine( ScaleButton( mZenTransform ) );
    }

    void OnClickInsanity( PointerEventData inT ) {
        NoSound.sInstance.Play( "Button" );
        StartCoroutine( ScaleButton( mInsanityTransform ) );
    }

    void OnInsanityButton( PointerEventData inT ) {
        Debug.Log( "Insanity" );

        Game.sMode = Game.Mode.kInsanity;
        NoUtil.LoadScene( "Game" );
    }

    void OnZenButton( PointerEventData inT ) {
        Debug.Log( "Zen" );
        Game.sMode = Game.Mode.kZen;
        NoUtil.LoadScene( "Game" );
    }

    /// <summary>
    /// Shrinks the button to 90 percent for 0.2 seconds and then restores full scale; z stays at 1.
    /// </summary>
    IEnumerator ScaleButton( RectTransform inTransform ) {
        inTransform.localScale = new Vector3( 0.9f, 0.9f, 1.0f );
        yield return new WaitForSeconds( 0.2f );
        inTransform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
    }

    /// <summary>
    /// inT blends each button from its offset start to its placed end. At 0.5 the insanity button
    /// sits 250 units below its final spot.
    /// </summary>
    void SlideButtons( float inT ) {
        mInsanityTransform.localPosition = Vector3.Lerp( mInsanityStartPos, mInsanityEndPos, inT );
        mZenTransform.localPosition = Vector3.Lerp( mZenStartPos, mZenEndPos, inT );
    }

}
