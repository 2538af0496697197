/*
 * Keeps a shadow quad under a vehicle, pinned just above the ground, tilted to match it and faded.
 * On high quality it renders one snapshot from the assigned camera into a texture for the
 * material. Start records each renderer's starting alpha and the default local pose. Set relies on
 * those lists, since it reads rendererDefaultAlphas by renderer index.
 */
using UnityEngine;

public class VehicleSoftShadow : MonoBehaviour
{
    public Camera camera;
    public Material material;

    [Range(32, 1024)]
    public int res = 128;

    /// <summary>
    /// Scratch vector that Set reuses for both position and rotation.
    /// </summary>
    Vector3 p;

    Vector3 pDefault;
    Vector3 rDefault;

    System.Collections.Generic.List<MeshRenderer> renderers = new System.Collections.Generic.List<MeshRenderer>();
    System.Collections.Generic.List<float> rendererDefaultAlphas = new System.Collections.Generic.List<float>();

    public void Awake()
    {


		// In the scene at build index 1 the shadow turns itself off at once, so Start does not run
		// until something activates it again.
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 1) 
		{
			gameObject.SetActive (false);
			return;
		}

	}

    public void Start()
    {
        if (User.Quality >= eQuality.high) {
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex > 1)
                InitTexture();
        }


        // Only the enabled flag changes here; the renderer is still added to the list below and
        // still faded by Set.
        if(User.Quality == eQuality.ultra && SystemInfo.supportsShadows)
		{
			this.gameObject.GetComponent<MeshRenderer> ().enabled = false;
		}
		else
		{
			this.gameObject.GetComponent<MeshRenderer> ().enabled = true;
		}
        
        renderers.Add(GetComponent<MeshRenderer>());

        renderers.AddRange(transform.GetComponentsInChildren<MeshRenderer>());

        for (int i = 0; i < renderers.Count; i++)
        {
            // Reading .material gives each renderer its own material instance, so alpha changes in
            // Set touch only these renderers.
            rendererDefaultAlphas.Add(renderers[i].material.color.a);
        }

        pDefault = transform.localPosition;
        rDefault = transform.localEulerAngles;
    }

    public void Set(float groundY, float distFromGround, float groundAngleX, bool resetAll = false)
    {
        // Reset path: restores the starting alphas, lays the quad flat 0.02 above the parent's
        // origin and ignores the other arguments.
        if (resetAll == true)
        {
            gameObject.SetActive(true);
            for (int i = 0; i < renderers.Count; i++)
            {
                Color c = renderers[i].material.color;
                c.a = rendererDefaultAlphas[i];
                renderers[i].material.color = c;
            }

            p = transform.localPosition;
            p.y = 0.02f;
            transform.localPosition = p;

            transform.localEulerAngles = new Vector3(-90, 0, 0);

            return;
        }

        // A groundY of exactly -10 matches neither test and falls through to positioning.
        if (groundY < -10 && gameObject.activeSelf)
        {
            gameObject.SetActive(false);
            return;
        }

        if (groundY > -10 && gameObject.activeSelf == false)
            gameObject.SetActive(true);        

        // A tilt over 3 degrees keeps the parent-derived pitch; otherwise the pitch is forced to
        // 90 so the quad lies flat.
        bool angleLimit = Mathf.Abs(groundAngleX) > 3;
        
        p = transform.localPosition;
        p.y = groundY + 0.02f;
        transform.localPosition = p;

        p = transform.parent.eulerAngles + rDefault;
        if (!angleLimit) p.x = 90;
        p.z = 0;
        transform.eulerAngles = p;


        // Example: groundAngleX 2.5 gives 0.5 and distFromGround 0.4 gives 0.6, so alpha is 0.3. A
        // tilt of 5 or more, or a distance of 1 or more, gives 0.
        float alpha = 1 - Mathf.Min(Mathf.Abs(groundAngleX) / 5f, 1);
        alpha *= (1 - Mathf.Min(distFromGround, 1));


        for (int i = 0; i < renderers.Count; i++)
        {
            Color c = renderers[i].material.color;
            c.a = rendererDefaultAlphas[i] * alpha;
            renderers[i].material.color = c;
        }

    }

    [ContextMenu("Render")]
    public void InitTexture()
    {
        if (camera == null || material == null) return;

        camera.gameObject.SetActive(true);

        // The texture is res wide and twice as tall, for example 128 by 256.
        RenderTexture rt = new RenderTexture(res, 2 * res, 32, RenderTextureFormat.ARGB32);
        camera.targetTexture = rt;
        camera.Render();

        RenderTexture.active = rt;

        // Mipmaps are on so that trilinear filtering has levels to blend.
        Texture2D tex = new Texture2D(res, 2 * res, TextureFormat.ARGB32, true);
        tex.filterMode = FilterMode.Trilinear;
        tex.anisoLevel = 4;

        RenderTexture.active = rt;

        // ReadPixels copies from RenderTexture.active, so rt must be active here. Apply uploads
        // the pixels to the GPU.
        tex.ReadPixels(new Rect(0, 0, res, 2 * res), 0, 0);
        tex.Apply();

        camera.targetTexture = null;
        RenderTexture.active = null;

        camera.gameObject.SetActive(false);
        material.mainTexture = tex;

        // The camera is used once; later calls stop at the null check.
        Destroy(camera.gameObject);
    }
}
