/*
 * Shows the running score during play. On game over it hides that score and, after a short delay,
 * reveals the high score and a shareable score line. Awake subscribes to the scene's Game for
 * score changes and the game-over score, and the coroutine handles the delayed reveal.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class HudScore : MonoBehaviour {

    Text mHighScoreText;
    Text mScoreShareText;
    Text mScoreText;


    void Awake() {

        mHighScoreText = transform.Find( "Canvas/HighScoreText" ).GetComponent<Text>();
        mHighScoreText.gameObject.SetActive( false );

        mScoreShareText = transform.Find( "Canvas/ScoreShareText" ).GetComponent<Text>();
        mScoreShareText.gameObject.SetActive( false );

        mScoreText = transform.Find( "Canvas/ScoreText" ).GetComponent<Text>();
        mScoreText.text = "0";

        // Looked up rather than read from Game.sInstance, which is only set once Game has awakened.
        Game game = Object.FindObjectOfType<Game>();
        game.HandleScoreChanged += OnScoreChanged;
        game.HandleGameOverScore += OnGameOverScore;
    }

    /// <summary>
    /// Waits 0.4 seconds, so the final-score texts appear shortly after the running score has been
    /// hidden.
    /// </summary>
    IEnumerator DelayDisplay() {
        yield return new WaitForSeconds( 0.4f );

        mHighScoreText.gameObject.SetActive( true );
        mScoreShareText.gameObject.SetActive( true );
    }

    void OnGameOverScore( int inScore, int inHighScore ) {
        mHighScoreText.text = inHighScore.ToString() + "\n high";
        mScoreShareText.text = inScore.ToString() + " destroyed!\n#destructsun";

        mScoreText.gameObject.SetActive( false );

        StartCoroutine( DelayDisplay() );
    }

    /// <summary>
    /// inT is the new score total and is shown as-is.
    /// </summary>
    void OnScoreChanged( int inT ) {
        mScoreText.text = inT.ToString();
    }

}
