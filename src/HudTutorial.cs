/*
 * Shows a two-line tutorial hint for each tutorial step the Game announces, and hides both lines
 * on game over. Steps 0 to 2 set the hint texts and step 3 hides them. Any other step value only
 * shows both lines with whatever text they already held.
 */
using UnityEngine;
using UnityEngine.UI;

public class HudTutorial : MonoBehaviour {

    bool mIsGameOver;
    bool mIsLastTutorialShown;
    Text mText0;
    Text mText1;

    void Awake() {

        mText0 = transform.Find( "Canvas/Tutorial/Text0" ).GetComponent<Text>();
        mText1 = transform.Find( "Canvas/Tutorial/Text1" ).GetComponent<Text>();

        mText0.gameObject.SetActive( false );
        mText1.gameObject.SetActive( false );

        Game game = Object.FindObjectOfType<Game>();
        game.HandleTutorialStarted += OnTutorialStarted;
        game.HandleGameOver += OnGameOver;
    }

    void OnGameOver() {

        // Repeated game-over events hide the texts only once.
        if ( mIsGameOver ) {
            return;
        }
        mIsGameOver = true;

        mText0.gameObject.SetActive( false );
        mText1.gameObject.SetActive( false );
    }

    void OnTutorialStarted( int inT ) {

        // Both lines are shown before the switch, so step 3 turns them on only to turn them off
        // again in the same call.
        mText0.gameObject.SetActive( true );
        mText1.gameObject.SetActive( true );

        switch ( inT ) {

        case 0:
            mText0.text = "the sun will\n destroy orbs!";
            mText1.text = "touch anywhere\nto activate the sun";
            break;

        case 1:
            mText0.text = "for bonus points!"; 
            mText1.text = "destory both orbs\nwithout lifting touch";
            break;

        case 2:

            mText0.text = "sun & orb color \nmust match!";
            mText1.text = "tap to cycle colors";

            mIsLastTutorialShown = true;
            break;

        case 3:
            mText0.gameObject.SetActive( false );
            mText1.gameObject.SetActive( false );
            break;
        }
    }
}
