/*
 * Renders particles from a compute buffer as a screen-space fluid through a chain of passes on one
 * material. Awake creates screen-sized depth, two blur, diffuse and thickness textures and binds
 * them to the material. Init then supplies the particle buffer and count, and nothing is drawn
 * until the count is non-zero. Each render draws particles as points into depth and diffuse, then
 * into thickness, blurs the depth in two steps, and writes a final pass into the diffuse texture
 * that OnGUI stretches over the whole screen.
 */
using UnityEngine;


public class NoWaterParticleRenderer : MonoBehaviour {
	

	public void Init( ComputeBuffer inBuffer, int inParticleCount ) {
		mParticleCount = inParticleCount;
		mMaterial.SetBuffer( "_ParticlePos", inBuffer );
	}

	private void Awake() {
		// The size is read from the screen once at Awake, so these textures do not follow later
		// resolution changes.
		mDepthRT = new RenderTexture( Screen.width, Screen.height, 24, RenderTextureFormat.Depth );
		mDepthRT.enableRandomWrite = true;
		mDepthRT.Create();

		mDepthBlurXRT = new RenderTexture( Screen.width, Screen.height, 24, RenderTextureFormat.Depth );
		mDepthBlurXRT.enableRandomWrite = true;
		mDepthBlurXRT.Create();

		mDepthBlurYRT = new RenderTexture( Screen.width, Screen.height, 24, RenderTextureFormat.Depth );
		mDepthBlurYRT.enableRandomWrite = true;
		mDepthBlurYRT.Create();

		mDiffuseRT = new RenderTexture( Screen.width, Screen.height, 0 );
		mDiffuseRT.enableRandomWrite = true;
		mDiffuseRT.Create();

		mThicknessRT = new RenderTexture( Screen.width, Screen.height, 0 );
		mThicknessRT.enableRandomWrite = true;
		mThicknessRT.Create();

		mMaterial.SetTexture( "_DepthRT", mDepthRT );
		mMaterial.SetTexture( "_DepthBlurRT", mDepthBlurXRT );
		mMaterial.SetTexture( "_DiffuseRT", mDiffuseRT );
		mMaterial.SetTexture( "_ThicknessRT", mThicknessRT );
	}

	/// <summary>
	/// Frees the GPU memory of the textures created in Awake.
	/// </summary>
	private void OnDestroy() {
		mDepthRT.Release();
		mDepthBlurXRT.Release();
		mDepthBlurYRT.Release();

		mDiffuseRT.Release();
		mThicknessRT.Release();
	}

	private void OnGUI() {
		int w = Screen.width;
		int h = Screen.height;
		GUI.DrawTexture( new Rect( 0, 0, w, h ), mDiffuseRT );
	}

	private void OnRenderObject() {
		if ( mParticleCount == 0 )
			return;

		// The active target is saved here and restored at the end, because this method switches
		// render targets several times.
		RenderTexture rt = RenderTexture.active;

		// Pass 0 draws one point per particle, as mParticleCount vertices in one instance, writing
		// color into the diffuse texture and depth into the depth texture.
		Graphics.SetRenderTarget( mDiffuseRT.colorBuffer, mDepthRT.depthBuffer );
		GL.Clear( true, true, Color.clear );	
		mMaterial.SetPass( 0 );
		Graphics.DrawProceduralNow( MeshTopology.Points, mParticleCount, 1 );


		Graphics.SetRenderTarget( mThicknessRT );
		GL.Clear( true, true, Color.clear );
		mMaterial.SetPass( 1 );
		Graphics.DrawProceduralNow( MeshTopology.Points, mParticleCount, 1 );


		Graphics.SetRenderTarget( mDiffuseRT.colorBuffer, mDepthBlurXRT.depthBuffer );
		GL.Clear( true, true, Color.clear );
		// Pass 2 reads the raw depth into the first blur target, pass 3 reads that into the
		// second, and pass 4 composes from the second into the diffuse texture, so each pass
		// depends on the one before it.
		Graphics.Blit( mDepthRT, mDepthBlurXRT, mMaterial, 2 );

		Graphics.SetRenderTarget( mDiffuseRT.colorBuffer, mDepthBlurYRT.depthBuffer );
		GL.Clear( true, true, Color.clear );
		Graphics.Blit( mDepthBlurXRT, mDepthBlurYRT, mMaterial, 3 );

		Graphics.Blit( mDepthBlurYRT, mDiffuseRT, mMaterial, 4 ); 

		RenderTexture.active = rt;
	}

	public Material mMaterial;


	private int mParticleCount;

	private RenderTexture mDiffuseRT;
	private RenderTexture mThicknessRT;

	private RenderTexture mDepthRT;
	private RenderTexture mDepthBlurXRT;
	private RenderTexture mDepthBlurYRT;


}
