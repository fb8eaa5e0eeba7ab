/*
 * Drives a sphere's visuals: on init it takes a colour and material from the game, applies them to
 * the mesh and trail and rebroadcasts the colour through the sphere. Each reported forward
 * direction turns the Vis child to face it, and the mesh spins every frame.
 */
using UnityEngine;

public class SphereVis : MonoBehaviour
{
    // --- PRIVATE FIELDS ---
    private MeshRenderer mMeshRenderer;
    private Sphere mSphere;

    private Transform mVisTransform;
    private Transform mVisMeshTransform;

    private TrailRenderer mTrailRenderer;

    // --- PRIVATE METHODS ---
    void Awake() {
        // The children Vis, Vis/Mesh and Trail must exist under this object.
        mVisTransform = transform.Find("Vis");
        mVisMeshTransform = mVisTransform.Find("Mesh");
        mMeshRenderer = transform.Find("Vis/Mesh").GetComponent<MeshRenderer>();
        mTrailRenderer = transform.Find("Trail").GetComponent<TrailRenderer>(); 

        // sphere
        mSphere = GetComponent<Sphere>();
        mSphere.HandleInit += OnSetOrbit;
        mSphere.HandleSetForward += OnSetForward;
    }
    
    // === EVENTS ===========================
    void OnSetForward(Vector3 inT) {
        // Vector3.forward is passed as the up direction, so the roll is fixed to world z.
        mVisTransform.LookAt(transform.position + inT, Vector3.forward);
    }
    
    void OnSetOrbit(Orbit inT) {



        // Get color
        GameColors.ColorMat lColor = null;
        // lColor starts null and is filled by the game through the ref parameter before any of its
        // fields are read.
        Game.sInstance.RequestColorMat(ref lColor);
        
        
        
        
        
        // set sphere mat
        mMeshRenderer.material = lColor.mMaterial;


        // broadcast
        mSphere.FireSetColorMat(lColor);

        // set trail color
        mTrailRenderer.material.SetColor("_TintColor", lColor.mColor);
    }
    
    // === UPDATE ===========================
    void Update() {
        // vis rotation
        mVisMeshTransform.Rotate(0.0f, 0.0f, 300.0f * Time.deltaTime, Space.Self);
    }
}
