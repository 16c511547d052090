/*
 * Once isDead is set, swaps the mesh's material to dissolveshader and lowers _DissolveSize by 0.02
 * per frame; below -4 it calls DestroyObj and removes this component. From 0 that takes about 200
 * frames, so the speed follows the frame rate.
 */
using UnityEngine;

public class RobotDisappearShaderManager : MonoBehaviour {

    [SerializeField]
    Shader dissolveshader;
    [SerializeField]
    Texture emissTex;

    Material shader;
    public bool isDead;
    public delegate void Delete();
    public Delete DestroyObj;


	// Use this for initialization
	void Start () {

        shader = GetComponent<SkinnedMeshRenderer>().material;

        isDead = false;
	}
	
	// Update is called once per frame
	void Update ()
    {
        if(isDead)
            Disappear();	
	}

    void Disappear()
    {
        GetComponent<SkinnedMeshRenderer>().material.shader = dissolveshader;

        float f = shader.GetFloat("_DissolveSize") - 0.02f;
        shader.SetFloat("_DissolveSize", f);
        shader.SetTexture("_EmissionTex", emissTex);

        if (f < -4)
        {
            isDead = false;
            if (DestroyObj != null)
                DestroyObj();
            Destroy(this);
        }
    }




}
