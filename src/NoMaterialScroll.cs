/*
 * Scrolls a texture on this renderer's material by adding acceleration to velocity and velocity to
 * the offset each frame.
 */
using UnityEngine;


public class NoMaterialScroll : MonoBehaviour {

	/// <summary>
	/// Renderer.material gives this renderer its own material instance, so other renderers sharing
	/// the material do not scroll.
	/// </summary>
	private void Awake() {
		Renderer rend = GetComponent<Renderer>();
		if ( rend != null ) {
			mMaterial = rend.material;
		}
	}

	private void Update() {
		mVel += mAccel * Time.deltaTime;
		mOffset += mVel * Time.deltaTime;
		mMaterial.SetTextureOffset( mPropertyName, mOffset );
	}


	private Material mMaterial;
	public Vector2 mAccel;
	public Vector2 mVel;
	private Vector2 mOffset;

	public string mPropertyName = "_MainTex";
}
