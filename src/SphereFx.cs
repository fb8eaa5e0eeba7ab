/*
 * Plays the sphere's sound and particle feedback. A new color plays a birth effect and starts the
 * sphere's audio source, and absorption plays an absorb effect and stops that audio. On game over,
 * each active sphere waits a delay based on its distance from the origin, then emits a death
 * effect and hides itself.
 */
using UnityEngine;
using System.Collections;

public class SphereFx : MonoBehaviour {

    AudioSource mAudioSource;
    bool mIsGameOver;
    Color mColor;
    Fx mFx;
    ParticleSystem mSparkleParticle;
    Transform mAudioTransform;

    void Awake() {

        mFx = Object.FindObjectOfType<Fx>();

        mAudioSource = transform.Find( "AudioSource" ).GetComponent<AudioSource>(); 

        GameObject goParticle;
        goParticle = Instantiate( Resources.Load( "Fx/Sparkle" ) ) as GameObject;

        // The sparkle follows the sphere and sits a quarter unit back along the sphere's local z.
        NoUtil.Parent( transform, goParticle.transform );
        goParticle.transform.Translate( 0, 0, -0.25f );
        mSparkleParticle = goParticle.GetComponent<ParticleSystem>();

        Sphere sphere = GetComponent<Sphere>();
        sphere.HandleSetColorMat += OnSetColorMat;
        sphere.HandleAbsorb += OnAbsorb;

        Object.FindObjectOfType<Game>().HandleGameOver += OnGameOver;
    }

    IEnumerator DelayDeath() {
        
        // The distance to the origin is divided by 5 before being passed to NoMathFx.Lerp between
        // 0.5 and 1 second; a sphere 2.5 units away passes 0.5.
        float mag = Vector3.Distance( transform.position, Vector3.zero ) / 5f;
        float t = NoMathFx.Lerp( 0.5f, 1.0f, mag );

        yield return new WaitForSeconds( t );

        if ( Fx.sInstance != null ) {
            Fx.sInstance.FireSphereDeath( mColor, transform.position );
        }

        gameObject.SetActive( false );
    }

    void OnAbsorb() {
        mFx.FireSphereAbsorb( mColor );
        mAudioSource.Stop();
    }

    void OnGameOver() {

        // A coroutine cannot run on an inactive object, so inactive spheres are skipped, and the
        // flag stops repeated game-over events from starting a second delay.
        if ( mIsGameOver || !gameObject.activeInHierarchy ) {
            return;
        }
        mIsGameOver = true;

        StartCoroutine( DelayDeath() );
    }

    void OnSetColorMat( GameColors.ColorMat inT ) {
        mColor = inT.mColor;
        mFx.FireSphereBirth( mColor );
        NoSound.sInstance.Play( "SphereBirth" );
        mAudioSource.Play();
    }

    void Update() {
        if ( mAudioTransform != null ) {
            mAudioTransform.position = transform.position;
        }
    }

}
