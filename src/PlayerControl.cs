/*
 * Turns HUD taps into player activation. Touching activates the player and starts its sound;
 * releasing deactivates it and asks the Game for a color change. It remembers the latest game
 * color to answer active-info requests, and ignores taps after game over.
 */
using UnityEngine;

public class PlayerControl : MonoBehaviour {

    bool mIsActive;
    bool mIsGameOver;
    Color mColor;
    Player mPlayer;

    void Awake() {
        mPlayer = GetComponent<Player>();
        mPlayer.HandleActiveInfoRequest += OnActiveInfoRequest;

        Hud hud = Object.FindObjectOfType<Hud>();
        hud.HandleTap += OnHudTap;
        hud.HandleTapUp += OnTapUp;

        Game game = Object.FindObjectOfType<Game>();
        game.HandleColorChange += OnColorChanged;
        game.HandleGameOver += OnGameOver;
    }

    void OnColorChanged( GameColors.ColorMat inT ) {
        mColor = inT.mColor;
    }

    void OnGameOver() {

        if ( mIsGameOver ) {
            return;
        }
        mIsGameOver = true;

        // Stops the sound only when a tap was still held at game over.
        if ( mIsActive ) {
            NoSound.sInstance.Stop( "PlayerActive" );            
        }

    }

    void OnHudTap() {
        if ( mIsGameOver ) {
            return;
        }
        mIsActive = true;
        mPlayer.FireIsActive( mIsActive );
        NoSound.sInstance.Play( "PlayerActive" );
    }

    void OnTapUp() {
        if ( mIsGameOver ) {
            return;
        }
        mIsActive = false;
        mPlayer.FireIsActive( mIsActive );
        Game.sInstance.FireChangeColor();

        NoSound.sInstance.Stop( "PlayerActive" );
        NoSound.sInstance.Play( "PlayerDeactivate" );
    }

    /// <summary>
    /// Fills the caller's struct in place, which is how SphereCollision reads the player's color
    /// and whether it is active.
    /// </summary>
    void OnActiveInfoRequest( ref Player.ActiveInfo inT ) {
        inT.mColor = mColor;
        inT.mIsActive = mIsActive;
    }
}
