using UnityEngine;
[ExecuteInEditMode]
public class ReddotSight : MonoBehaviour {
	[SerializeField]
	GameObject ShaderObject;
	Material ShaderMaterial;
	// Kept until the next render, so the lens never samples a texture given back to the pool.
	RenderTexture temp;


	/// <summary>
	/// Takes the material once; calling .material makes a per-object copy.
	/// </summary>
	void GetMaterial() {
		if (ShaderMaterial == null) {
			ShaderMaterial = ShaderObject.GetComponent<Renderer> ().material;
		}
	}


	/// Post processing time
	void OnRenderImage (RenderTexture source, RenderTexture destination) {
		GetMaterial ();
		if (temp != null)
			RenderTexture.ReleaseTemporary (temp);
		// The source is copied into a fixed 2000 by 2000 texture whatever the screen size is.
		temp = RenderTexture.GetTemporary (2000, 2000);
		Graphics.Blit (source, temp);
		ShaderMaterial.SetTexture("_MainTex", temp);
		// The camera's image goes on unchanged.
		Graphics.Blit (source, destination);
	}

	void OnDestroy () {
		if (temp != null)
			RenderTexture.ReleaseTemporary (temp);
	}
}
