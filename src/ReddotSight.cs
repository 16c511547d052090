using UnityEngine;
[ExecuteInEditMode]
public class ReddotSight : MonoBehaviour {
	[SerializeField]
	GameObject ShaderObject;
	Material ShaderMaterial;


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
		// The source is copied into a fixed 2000 by 2000 texture whatever the screen size is.
		RenderTexture temp = RenderTexture.GetTemporary (2000, 2000);
		Graphics.Blit (source, temp);
		ShaderMaterial.SetTexture("_MainTex", temp);
		RenderTexture.ReleaseTemporary (temp);
	}
}
