/*
 * Just before the main camera renders, a hidden helper camera draws the "OultinedObjects" layer
 * into a one-channel mask. After rendering, the finished image is copied out and the mask is drawn
 * over it with the Post_Outline material.
 */
using UnityEngine;

public class PostEffectMainCam : MonoBehaviour
{
    Camera AttachedCamera;

    public Shader Post_Outline;
    public Shader DrawSimple;

    Camera tempcam;
    Material PostMat;
    RenderTexture tempRenderText;
    int text = 0;

    void Start()
    {
        AttachedCamera = GetComponent<Camera>();

        tempcam = new GameObject("PostEffectMainCam").AddComponent<Camera>();
        tempcam.transform.SetParent(AttachedCamera.transform.parent);
        // Disabled so it only draws through RenderWithShader.
        tempcam.enabled = false;

        PostMat = new Material(Post_Outline);		
    }

    void OnPreRender()
    {
        tempcam.CopyFrom(AttachedCamera);

        tempcam.clearFlags = CameraClearFlags.SolidColor;
        tempcam.backgroundColor = Color.black;

        tempcam.cullingMask = LayerMask.GetMask(new string[]{ "OultinedObjects" });

        // Sized to the main camera's pixel rect, single red channel, no depth buffer; a new one is
        // taken each frame and released after compositing.
        tempRenderText = RenderTexture.GetTemporary((int)AttachedCamera.pixelRect.width, (int)AttachedCamera.pixelRect.height,0, RenderTextureFormat.R8);
        tempRenderText.Create();
        tempcam.targetTexture = tempRenderText;

        // Flips the helper's projection vertically.
        tempcam.projectionMatrix = tempcam.projectionMatrix * Matrix4x4.Scale(new Vector3(1, -1, 1));
        tempcam.RenderWithShader(DrawSimple, string.Empty);
        text++;

    }
    void OnRenderImage (RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination);
        Graphics.Blit(tempRenderText, destination, PostMat);
        RenderTexture.ReleaseTemporary(tempRenderText);
    }
}
