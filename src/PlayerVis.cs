/*
 * Drives the player's look: a spinning sphere, a pulsing halo and a color ring, all following the
 * Game's current color. Activation swaps the sphere between its original material and the current
 * color's material. Game over runs a staged death effect, and Update rotates the sphere and
 * ping-pongs the halo alpha.
 */
using UnityEngine;
using System.Collections;

public class PlayerVis : MonoBehaviour {

    enum Dir {
        kUp, kDown
    }

    const float kHaloAlphaSpeed = 0.5f;
    const float kRotationSpeed = -45.0f;

    bool mIsActive;
    bool mIsGameOver;
    Color mHaloColor;
    Dir mHaloAlphaDir;
    float mHaloAlpha;
    float mHaloT;
    Fx mFx;
    /// <summary>
    /// Captured from the sphere's renderer in Awake, so this is the material restored whenever the
    /// player deactivates.
    /// </summary>
    Material mInactiveSphereMat;
    /// <summary>
    /// Replaced on each color change and applied to the sphere only while the player is active.
    /// </summary>
    Material mActiveSphereMat;
    Material mHaloMaterial;
    MeshRenderer mSphereRenderer;
    MeshRenderer mRingRenderer;
    ParticleSystem mHaloParticles;
    ParticleSystem mDeathChunkParticles;
    ParticleSystem mDeathRingParticles;
    ParticleSystem mDeathSparkParticles;
    Transform mSphereTransform;

    void Awake() {

        mInactiveSphereMat = transform.Find( "Vis/Sphere" ).GetComponent<MeshRenderer>().material;
        mRingRenderer = transform.Find( "Vis/ColorRing" ).GetComponent<MeshRenderer>();
        mSphereRenderer = transform.Find( "Vis/Sphere" ).GetComponent<MeshRenderer>();
        mSphereTransform = transform.Find( "Vis/Sphere" );
        mHaloMaterial = transform.Find( "Vis/Halo" ).GetComponent<MeshRenderer>().material;
        mHaloParticles = transform.Find( "Vis/HaloParticle" ).GetComponent<ParticleSystem>();

        GameObject goParticles;
        // The death effects are created once in Awake and only played later, in Death.
        goParticles = Instantiate( Resources.Load( "Fx/PlayerDeathChunk" ) ) as GameObject;
        mDeathChunkParticles = goParticles.GetComponent<ParticleSystem>();

        goParticles = Instantiate( Resources.Load( "Fx/PlayerDeathRing" ) ) as GameObject;
        mDeathRingParticles = goParticles.GetComponent<ParticleSystem>();

        goParticles = Instantiate( Resources.Load( "Fx/PlayerDeathSparks" ) ) as GameObject;
        mDeathSparkParticles = goParticles.GetComponent<ParticleSystem>();

        mFx = Object.FindObjectOfType<Fx>();

        Game game = Object.FindObjectOfType<Game>();
        game.HandleColorChange += OnGameColorChange; 
        game.HandleGameOver += OnGameOver;

        GetComponent<Player>().HandleIsActive += OnIsActive;
    }

    IEnumerator Death() {

        yield return new WaitForSeconds( 0.2f );

        mSphereRenderer.gameObject.SetActive( false );
        mHaloParticles.gameObject.SetActive( false );

        // The chunks reuse the sphere's current material, so they look like the sphere did just
        // before it was hidden.
        mDeathChunkParticles.GetComponent<ParticleSystemRenderer>().material = mSphereRenderer.material;
        mDeathChunkParticles.Play();

        mDeathRingParticles.startColor = mHaloColor;
        mDeathRingParticles.Play();

        mDeathSparkParticles.startColor = mHaloColor;
        mDeathSparkParticles.Play();

        NoSound.sInstance.Play( "PlayerDeath" );

        yield return new WaitForSeconds( 0.5f );

        transform.Find( "Vis/Halo" ).gameObject.SetActive( false );
        mRingRenderer.gameObject.SetActive( false );
    }

    void OnGameOver() {

        if ( mIsGameOver ) {
            return;
        }
        mIsGameOver = true;

        StartCoroutine( Death() );
        // Unsubscribing stops later activation events from swapping materials on the hidden
        // sphere.
        GetComponent<Player>().HandleIsActive -= OnIsActive;
    }

    void OnIsActive( bool inT ) {

        mIsActive = inT;

        if ( inT ) {
            mSphereRenderer.material = mActiveSphereMat;
            // The Fx is told the halo color only on activation, not on every color change.
            mFx.FirePlayerColorChange( mHaloColor );

        }
        else {
            mSphereRenderer.material = mInactiveSphereMat;
        }
    }

    void OnGameColorChange( GameColors.ColorMat inT ) {
        mHaloColor = inT.mColor;
        mActiveSphereMat = inT.mMaterial;

        // While the player is inactive, the new material is only stored; it is applied at the next
        // activation.
        if ( mIsActive ) {
            mSphereRenderer.material = inT.mMaterial;
        }
        mRingRenderer.material = inT.mMaterial;
        mHaloParticles.startColor = inT.mColor;
    }

    void Update() {

        mSphereTransform.Rotate( 0.0f, kRotationSpeed * Time.deltaTime, 0.0f );

        switch ( mHaloAlphaDir ) {

        case Dir.kUp:

            // At 0.5 per second, mHaloT takes about two seconds each way, and it can overshoot 1
            // or 0 by one frame's step before the direction flips.
            mHaloT += kHaloAlphaSpeed * Time.deltaTime;
            if ( mHaloT >= 1.0f ) {
                mHaloAlphaDir = Dir.kDown;
            }
            break;

        case Dir.kDown:
            mHaloT -= kHaloAlphaSpeed * Time.deltaTime;
            if ( mHaloT <= 0.0f ) {
                mHaloAlphaDir = Dir.kUp;
            }
            break;
        }

        // The alpha comes from mHaloT through NoMathFx.Hermite with bounds 0.4 and 0.6, and is
        // then pushed to the halo shader's _TintColor.
        mHaloColor.a = NoMathFx.Hermite( 0.4f, 0.6f, mHaloT );
        mHaloMaterial.SetColor( "_TintColor", mHaloColor );
    }

}
