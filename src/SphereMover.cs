/*
 * Moves a sphere around a looping line taken from its orbit, at a speed the game assigns, and
 * places it through a randomly scaled and rotated transform so each sphere follows its own skewed
 * copy of the path. Awake builds the line point and skew transform and subscribes to the sphere's
 * events; init picks the line and requests the speed, Update advances and wraps the point, and
 * absorption reports the speed back to the game.
 */
using UnityEngine;

public class SphereMover : MonoBehaviour
{
    // --- PUBLIC/PRIVATE FIELDS ---
    private float mSpeed;      
    private NoLine mLine;      
    private NoLinePoint mLinePoint;
    private Sphere mSphere;
    
    private Transform mSkewTransform;

    // --- PRIVATE METHODS ---
    void Awake() {
        // init line point
        GameObject lLinePoint = new GameObject("SphereLinePoint");
        mLinePoint = lLinePoint.AddComponent<NoLinePoint>();
        mLinePoint.mIsOrientSmoothed = true;
        mLinePoint.mIsOrientToLine = true;
        mLinePoint.mIsTransformTranslated = true;
        
        mSkewTransform = new GameObject("SkewTransform").transform;
        // Only x and y are shrunk, to between half and three quarters of the line's size; z keeps
        // the path's depth unchanged.
        float lScale = UnityEngine.Random.Range(0.5f, 0.75f);
        mSkewTransform.localScale = new Vector3(lScale, lScale, 1.0f);
        mSkewTransform.Rotate(UnityEngine.Random.Range(0,45), 0, UnityEngine.Random.Range(-90,90));
    
        // sphere
        mSphere = GetComponent<Sphere>();
        mSphere.HandleInit += OnInit;
        mSphere.HandleAbsorb += OnDeath;
    }
    
    void Start() {
        Game.sInstance.HandleGameOver += OnGameOver;
    }
    
    void OnDeath() {
        Game.sInstance.FireSphereSpeedRelease(mSpeed);
    }
    
    void OnGameOver() {
        enabled = false;
        mSpeed = 0.0f;
    }
    
    void OnInit(Orbit inT) {
        mLine = inT.transform.Find("Line").GetComponent<NoLine>();
        mLinePoint.line = mLine;
        
        // reset position
        transform.position = Vector3.zero;
    
        // req speed
        Game.sInstance.RequestSphereSpeed(ref mSpeed);
    }
    
    // === UPDATE ===========================
    void Update() {
        // move along line
        if(mLine == null) return; 
        // Distance per frame is speed times frame time, so a speed of 2 at 0.5 seconds per frame
        // moves one unit along the line.
        mLinePoint.TranslateAlongLine(mSpeed * Time.deltaTime);

        // set position
        transform.position = mSkewTransform.localToWorldMatrix.MultiplyPoint(mLinePoint.pos);
        // MultiplyVector applies the skew's rotation and scale without its translation, so the
        // facing matches the skewed path.
        mSphere.FireSetForward(mSkewTransform.localToWorldMatrix.MultiplyVector(mLinePoint.transform.forward));
        
        // keep movin
        if(mLinePoint.isAtEnd) {
            // Resetting at the end makes the path loop.
            mLinePoint.Reset();    
        }
    }
}
