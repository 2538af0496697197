/*
 * Camera image effect that builds each frame from optional layers: blur, radial blur, LUT colour
 * correction with an optional second-LUT blend, a Beast LUT, simple and screen overlays, and
 * bloom. OnRenderImage switches a shader keyword for each layer and renders blur, radial blur and
 * bloom into temporary textures with their own passes. It then builds the output in pass 3, or
 * copies the source unchanged when no layer is active or the OnEnable check failed. Awake
 * snapshots the inspector values so ResetToDefault can restore them, and the public methods change
 * fields and material values that the next OnRenderImage reads.
 */
using System.Collections;

using UnityEngine;

using UnityStandardAssets.ImageEffects;

/// <summary>
/// ExecuteInEditMode lets OnEnable and OnRenderImage run in the editor as well. The camera
/// requirement means a Camera exists for Awake to read.
/// </summary>
[ExecuteInEditMode]
[RequireComponent (typeof (Camera))]
[AddComponentMenu ("Image Effects/ALNOVIK Post Effect")]
public class ZZPostEffect : PostEffectsBase
{
	/// <summary>
	/// Chooses which of the two bloom shader keywords OnRenderImage enables.
	/// </summary>
	public enum eBloom_Type
	{
		Additive = 0,
		Screen = 1
	}

	/// <summary>
	/// Set by the first instance that runs Awake; later instances leave it unchanged.
	/// </summary>
	public static ZZPostEffect instance;

	public Camera camera;



	

	/// <summary>
	/// Permit_ flags are hidden from the inspector and act as a second switch beside Enable_.
	/// OnRenderImage needs both to be true, and ResetToDefault does not touch them.
	/// </summary>
	[HideInInspector]
	public bool	  Permit_Blur	  = true;
	public bool   Enable_Blur	  = true;
	[Range(0, 0.01f)]
	public float  Blur_Intensity  = 0;                     //default: 0
	/// <summary>
	/// Blur target size is source / (3 - Quality*0.5): quality 0 gives a third, 2 gives half, and 4
	/// gives full size.
	/// </summary>
	[Range(0, 4)]
	public int    Blur_Quality	  = 2;

	/// <summary>
	/// Def_ fields hold the values that SaveDefaultValues captures in Awake, for ResetToDefault to
	/// copy back.
	/// </summary>
	private bool  Def_Enable_Blur = true;
	private float Def_Blur_Intensity;
	private int   Def_Blur_Quality = 2;



	

	[HideInInspector]
	public bool	  Permit_RadialBlur	               = true;
	public bool	  Enable_RadialBlur	               = true;
	[Range (-2.0f, 2.0f)]
	public float  RadialBlur_CenterX               = 0.0f; //default: 0
	[Range (-2.0f, 2.0f)]
	public float  RadialBlur_CenterY               = 0.0f; //default: 0
	[Range (0.0f, 0.2f)]
	public float  RadialBlur_Intensity             = 1.0f; //default: 1
	[Range (0.0f, 1.0f)]
	public float  RadialBlur_Exposure              = 1.0f; //default: 1
	/// <summary>
	/// Runtime multiplier set by SetRadialBlurIntensity. It scales RadialBlur_Intensity, turns the
	/// radial layer off at 0, and is not part of the default snapshot.
	/// </summary>
	private float RadialBlur_Intensity_Gameplay    = 1.0f; //default: 1
	/// <summary>
	/// Radial blur target size is source / (4 - Quality): quality 1 gives a third and 3 gives full
	/// size.
	/// </summary>
	[Range (1, 3)]
	public int    RadialBlur_Quality               = 1;    //default: 1
	public bool	  RadialBlur_Use_Complex_Shader    = true; //default: true
	public Texture2D RadialBlur_Mask               = null;

	private bool  Def_Enable_RadialBlur = true;
	private float Def_RadialBlur_CenterX;
	private float Def_RadialBlur_CenterY;
	private float Def_RadialBlur_Intensity = 1.0f;
	private float Def_RadialBlur_Exposure = 1.0f;
    private int   Def_RadialBlur_Quality = 1;
    private bool  Def_RadialBlur_Use_Complex_Shader = true;
    



	[HideInInspector]
	public bool	   Permit_ColorCorrection	   = true;
	public bool	   Enable_ColorCorrection	   = true;
    public Texture2D ColorCorrection_LUT           = null;
    [Range(0, 1)]
    public float    ColorCorrection_Contribution   = 0;

    /// <summary>
    /// The Beast layer has no Permit_ switch; it runs whenever it is enabled and Beast_LUT is set.
    /// </summary>
    public bool		Enable_Beast			= true;
    public Texture2D	Beast_LUT			= null;
    [Range(0,1)]
    public float	Beast_Blend			= 0;

    /// <summary>
    /// Second LUT that ChangeLUTTextureCo fades toward; the blend factor below tracks that fade's
    /// progress from 0 to 1.
    /// </summary>
    public Texture2D ColorCorrection_LUT_Blend    = null;
    [Range(0, 1)]
    public float    ColorCorrection_Blend_Factor   = 0;

    private bool    Def_Enable_ColorCorrection = true;
    private float   Def_ColorCorrection_Contribution;
    private float   Def_ColorCorrection_Blend_Factor;
    private bool	Def_Enable_Beast = true;
    private float	Def_Beast_Blend;


    [HideInInspector]
	public bool	  Permit_SimpleOverlay	  = true;
	public bool	  Enable_SimpleOverlay	  = true;
    public Texture2D SimpleOverlay		  = null;
    [Range(0, 1)]
    public float SimpleOverlay_Intensity	  = 0;
    [Range(0, 1)]
    public float SimpleOverlay_Opacity	  = 0;

    private bool    Def_Enable_SimpleOverlay = true;
    private float   Def_SimpleOverlay_Intensity;
    private float   Def_SimpleOverlay_Opacity;

    [HideInInspector]
	public bool	  Permit_ScreenOverlay	  = true;
	public bool	  Enable_ScreenOverlay	  = true;
    public Texture2D ScreenOverlay        = null;

    private bool    Def_Enable_ScreenOverlay = true;



	

	[HideInInspector]
	public bool	  Permit_Bloom	           = true;
	public bool	  Enable_Bloom	           = false;
	public eBloom_Type Bloom_Type			   = eBloom_Type.Additive;
	[Range (0, 1.5f)]
	public float  Bloom_Threshold            = 0.25f;
	[Range (0, 2.5f)]
	public float  Bloom_Intensity            = 0.75f;
	[Range (0.25f, 5.5f)]
	public float  Bloom_BlurSize             = 1.0f;
	[Range (1, 4)]
	public int    Bloom_BlurIterations       = 1;

	private bool  Def_Enable_Bloom;
	private float Def_Bloom_Threshold = 0.25f;
	private float Def_Bloom_Intensity = 0.75f;
	private float Def_Bloom_BlurSize = 1.0f;
    private int   Def_Bloom_BlurIterations = 1;
    
    public Shader shader;
    [HideInInspector]
	public Material material;
    private bool canDisplayEffect;
    #region Private properties
    bool  isChangingLUT             = true;  //current LUT is interpolating;	
	bool  interruptChangeLUT        = false; //to interrupt previously started LUT change, since new opertion was triggered     
    bool isShow;                                    //is show simpleOverlay?	
    #endregion
















    private void Awake() {
        if (instance == null) {
            instance = this;
        }
        // SaveDefaultValues runs here, before any public method changes the fields, so the
        // snapshot holds the inspector setup.
        camera = instance.GetComponent<Camera>();
        SaveDefaultValues();
    }

    //-------------------------------------------------------------
    public override bool CheckResources()
	{
		// CheckSupport(false) checks image effect support without asking for a depth texture.
		// CheckShaderAndCreateMaterial gives back a material for shader, or null if it can't make
		// one. The overlay, mask and LUT textures are bound here once; later changes are pushed by
		// ShowOverlay and the LUT methods.
		CheckSupport(false);

		material = CheckShaderAndCreateMaterial(shader, material);

		if (material != null)
		{
			 material.SetTexture("_SimpleOverlay_Tex", SimpleOverlay);
			 material.SetTexture("_ScreenOverlay_Tex", ScreenOverlay);
             material.SetTexture("_RadialBlur_Mask", RadialBlur_Mask);
             material.SetTexture("_ColorCorrection_LUT", ColorCorrection_LUT);
             material.SetTexture("_ColorCorrection_LUT_Blend", ColorCorrection_LUT_Blend);
		}

		// A false result turns into canDisplayEffect in OnEnable.
		if (!isSupported)
			ReportAutoDisable ();
		return isSupported;
	}


    void OnEnable(){
        // Cached once per enable, so after a failed check OnRenderImage only copies frames until
        // the component is enabled again.
        canDisplayEffect = CheckResources();
    }





    //-------------------------------------------------------------
    void OnDisable ()
	{
		// The material is destroyed on disable and rebuilt by CheckResources on the next enable.
		if (material)
			DestroyImmediate (material);
	}
    #region Save and reset
    //-------------------------------------------------------------
    private void SaveDefaultValues()
    {
        Def_Enable_Blur = Enable_Blur;
        Def_Blur_Intensity = Blur_Intensity;
        Def_Blur_Quality = Blur_Quality;

        Def_Enable_RadialBlur = Enable_RadialBlur;
        Def_RadialBlur_CenterX = RadialBlur_CenterX;
        Def_RadialBlur_CenterY = RadialBlur_CenterY;
        Def_RadialBlur_Intensity = RadialBlur_Intensity;
        Def_RadialBlur_Exposure = RadialBlur_Exposure;
        Def_RadialBlur_Quality = RadialBlur_Quality;
        Def_RadialBlur_Use_Complex_Shader = RadialBlur_Use_Complex_Shader;


        Def_Enable_ColorCorrection = Enable_ColorCorrection;
        Def_ColorCorrection_Contribution = ColorCorrection_Contribution;
        Def_ColorCorrection_Blend_Factor = ColorCorrection_Blend_Factor;

        Def_Enable_Beast = Enable_Beast;
        Def_Beast_Blend = Beast_Blend;

        Def_Enable_SimpleOverlay = Enable_SimpleOverlay;
        Def_SimpleOverlay_Intensity = SimpleOverlay_Intensity;
        Def_SimpleOverlay_Opacity = SimpleOverlay_Opacity;

        Def_Enable_ScreenOverlay = Enable_ScreenOverlay;
 
        Def_Enable_Bloom = Enable_Bloom;
        Def_Bloom_Threshold = Bloom_Threshold;
        Def_Bloom_Intensity = Bloom_Intensity;
        Def_Bloom_BlurSize = Bloom_BlurSize;
        Def_Bloom_BlurIterations = Bloom_BlurIterations;
    }

    //-------------------------------------------------------------
    /// <summary>
    /// Resets Parameters to what they were when the component was ZZ_Post_Effect was created
    /// </summary>
    public void ResetToDefault()
    {
        // Copies back only what SaveDefaultValues captured. Textures, Permit_ flags and
        // RadialBlur_Intensity_Gameplay keep their current values.
        Enable_Blur = Def_Enable_Blur;
        Blur_Intensity = Def_Blur_Intensity;
        Blur_Quality = Def_Blur_Quality;


        Enable_RadialBlur = Def_Enable_RadialBlur;
        RadialBlur_CenterX = Def_RadialBlur_CenterX;
        RadialBlur_CenterY = Def_RadialBlur_CenterY;
        RadialBlur_Intensity = Def_RadialBlur_Intensity;
        RadialBlur_Exposure = Def_RadialBlur_Exposure;
        RadialBlur_Quality = Def_RadialBlur_Quality;
        RadialBlur_Use_Complex_Shader = Def_RadialBlur_Use_Complex_Shader;

        Enable_ColorCorrection = Def_Enable_ColorCorrection;
        ColorCorrection_Contribution = Def_ColorCorrection_Contribution;
        ColorCorrection_Blend_Factor = Def_ColorCorrection_Blend_Factor;

        Enable_Beast = Def_Enable_Beast;
        Beast_Blend = Def_Beast_Blend;


        Enable_SimpleOverlay = Def_Enable_SimpleOverlay;
        SimpleOverlay_Intensity = Def_SimpleOverlay_Intensity;
        SimpleOverlay_Opacity = Def_SimpleOverlay_Opacity;

        Enable_ScreenOverlay = Def_Enable_ScreenOverlay;

        Enable_Bloom = Def_Enable_Bloom;
        Bloom_Threshold = Def_Bloom_Threshold;
        Bloom_Intensity = Def_Bloom_Intensity;
        Bloom_BlurSize = Def_Bloom_BlurSize;
        Bloom_BlurIterations = Def_Bloom_BlurIterations;
    }
    #endregion


    //-------------------------------------------------------------
    void OnRenderImage (RenderTexture source, RenderTexture destination) {
        if (!canDisplayEffect) {
            Graphics.Blit (source, destination);
            return;
        }
        // Stays true until some layer turns on; if it is still true at the end, pass 3 is skipped
        // for a plain copy.
        bool isPostEffectNotNeeded = true;
        material.mainTexture = source;
        RenderTexture RT_Blur = null;

        //Blur---------------------------------------------------
        if (Permit_Blur && Enable_Blur && Blur_Intensity != 0) {
            isPostEffectNotNeeded = false;
            material.EnableKeyword("ZZ_BLUR");
            // Example: a 1920x1080 source at Blur_Quality 2 divides by 2 for 960x540, and at
            // quality 0 it divides by 3 for 640x360.
            RT_Blur = RenderTexture.GetTemporary((int)(source.width/(3- Blur_Quality*0.5f)), (int)(source.height/(3- Blur_Quality * 0.5f)), source.depth);
            RT_Blur.filterMode = FilterMode.Bilinear;
            material.SetFloat("_Blur_Intensity", Blur_Intensity);
            Graphics.Blit (source, RT_Blur, material, 0);      //Required: Pass_0: Render Blur to temporary
            material.SetTexture("_Blur_Tex", RT_Blur); //Set Blur temporary to shader

        } else
            material.DisableKeyword("ZZ_BLUR");

        //RadialBlur---------------------------------------------
        if (Permit_RadialBlur && Enable_RadialBlur && RadialBlur_Intensity != 0 && RadialBlur_Intensity_Gameplay != 0) {
            isPostEffectNotNeeded = false;
            material.EnableKeyword("ZZ_RADIAL_BLUR");
            // Integer division: at RadialBlur_Quality 1 a 1920x1080 source gives 640x360, and at
            // quality 3 it stays full size.
            RenderTexture RT_RadialBlur = RenderTexture.GetTemporary(source.width / (4 - RadialBlur_Quality), source.height / (4 - RadialBlur_Quality), source.depth);
            RT_RadialBlur.filterMode = FilterMode.Bilinear;
            material.SetFloat("_RadialBlur_CenterX", RadialBlur_CenterX);
            material.SetFloat("_RadialBlur_CenterY", RadialBlur_CenterY);
            // The shader gets the inspector strength times the gameplay multiplier, e.g. 0.1 * 0.5
            // = 0.05.
            material.SetFloat("_RadialBlur_Intensity", RadialBlur_Intensity* RadialBlur_Intensity_Gameplay);
            material.SetFloat("_RadialBlur_Exposure", RadialBlur_Exposure);
            if (RadialBlur_Use_Complex_Shader) {
                Graphics.Blit(source, RT_RadialBlur, material, 2);//Required:	Pass_2:	Render radial blur to temporary
            }
            else {
                Graphics.Blit(source, RT_RadialBlur, material, 1);//Required:	Pass_1:	Render radial blur to temporary, Simple
            }
            material.SetTexture("_RadialBlur_Tex", RT_RadialBlur);       //Set radialBlur temporary to shader
            RenderTexture.ReleaseTemporary(RT_RadialBlur);
        }
        else
            material.DisableKeyword("ZZ_RADIAL_BLUR");

        //ColorCorrection----------------------------------------
        if (Permit_ColorCorrection && Enable_ColorCorrection && ColorCorrection_Contribution != 0) {
            isPostEffectNotNeeded = false;
            material.EnableKeyword("ZZ_COLOR_CORRECTION");
            material.SetFloat("_ColorCorrection_Contribution", ColorCorrection_Contribution);
            // The blend keyword is on only while a second, different LUT is set and the blend
            // factor is non-zero, which is the state ChangeLUTTextureCo keeps during a fade.
            if (ColorCorrection_Blend_Factor != 0 && ColorCorrection_LUT_Blend != null && ColorCorrection_LUT != ColorCorrection_LUT_Blend) {
                material.EnableKeyword("ZZ_COLOR_CORRECTION_BLEND");
                material.SetFloat("_ColorCorrection_Blend_Factor", ColorCorrection_Blend_Factor);
            } else
                material.DisableKeyword("ZZ_COLOR_CORRECTION_BLEND");
        } else
            material.DisableKeyword("ZZ_COLOR_CORRECTION");

        //SimpleOverlay-----------------------------------------
        if (Permit_SimpleOverlay && Enable_SimpleOverlay && SimpleOverlay_Intensity != 0 && SimpleOverlay != null) {

            // Needs both a non-zero intensity and a texture; ShowOverlay and DoOverlayFade drive
            // the intensity.
            isPostEffectNotNeeded = false;
            material.EnableKeyword("ZZ_SIMPLE_OVERLAY");
            material.SetFloat("_SimpleOverlay_Intensity", SimpleOverlay_Intensity);
            material.SetFloat("_SimpleOverlay_Opacity", SimpleOverlay_Opacity);
        } else
            material.DisableKeyword("ZZ_SIMPLE_OVERLAY");

        //ScreenOverlay-----------------------------------------
        if (Permit_ScreenOverlay && Enable_ScreenOverlay && ScreenOverlay != null) {
            // The screen overlay has no strength value, so the flags and a texture are enough to
            // turn it on.
            isPostEffectNotNeeded = false;
            material.EnableKeyword("ZZ_SCREEN_OVERLAY");
        } else
            material.DisableKeyword("ZZ_SCREEN_OVERLAY");

        //Beast-----------------------------------------
        if (Enable_Beast && Beast_LUT != null) {
            isPostEffectNotNeeded = false;
            material.EnableKeyword("ZZ_COLOR");

            // The Beast LUT and blend are sent every frame here, while the correction LUTs are
            // bound only when they change.
            material.SetTexture("_Beast_LUT", Beast_LUT);
            material.SetFloat("_Beast_Blend", Beast_Blend);
        }
        else
            material.DisableKeyword("ZZ_COLOR");






        RenderTexture bloomResult = null;
        //Bloom--------------------------------------------------
        if (Permit_Bloom && Enable_Bloom) {
            isPostEffectNotNeeded = false;
            // Bloom works at a quarter of the source size, so 1920x1080 gives 480x270. blurRatio
            // halves Bloom_BlurSize for the spread.
            int downscale = 4;
            float blurRatio = 0.5f;
            if (Bloom_Type == eBloom_Type.Additive) {
                material.DisableKeyword("ZZ_BLOOM_SCREEN");
                material.EnableKeyword("ZZ_BLOOM_ADDITIVE");
            } else if (Bloom_Type == eBloom_Type.Screen) {
                material.DisableKeyword("ZZ_BLOOM_ADDITIVE");
                material.EnableKeyword("ZZ_BLOOM_SCREEN");
            }

            material.SetVector("_Bloom_Parameter", new Vector4(Bloom_BlurSize * blurRatio, 0, Bloom_Threshold, Bloom_Intensity));
            source.filterMode = FilterMode.Bilinear;
            var rtW = source.width / downscale;
            var rtH = source.height / downscale;
            bloomResult = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
            bloomResult.filterMode = FilterMode.Bilinear;
            // Pass 4 fills the quarter-size bloom texture from the source, with _Bloom_Parameter
            // carrying the threshold and intensity.
            Graphics.Blit(source, bloomResult, material, 4);

            // blur
            for (int i = 0; i < Bloom_BlurIterations; i++) {
                // Each iteration widens the spread by one: BlurSize 1 with 2 iterations uses 0.5,
                // then 1.5. Vertical pass 5 and horizontal pass 6 each write to a new temporary
                // and release the one they read, so one bloom texture is alive between steps.
                material.SetVector("_Bloom_Parameter", new Vector4(Bloom_BlurSize * blurRatio + i * 1.0f, 0, Bloom_Threshold, Bloom_Intensity));
                var temp1 = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
                temp1.filterMode = FilterMode.Bilinear;
                // vertical blur
                Graphics.Blit(bloomResult, temp1, material, 5);
                RenderTexture.ReleaseTemporary(bloomResult);
                bloomResult = temp1;
                // horizontal blur
                var temp2 = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
                temp2.filterMode = FilterMode.Bilinear;
                Graphics.Blit(bloomResult, temp2, material, 6);
                RenderTexture.ReleaseTemporary(bloomResult);
                bloomResult = temp2;
            }

            material.SetTexture("_Bloom_Tex", bloomResult);
        } else {
            material.DisableKeyword("ZZ_BLOOM_ADDITIVE");
            material.DisableKeyword("ZZ_BLOOM_SCREEN");
        }



        // Pass 3 reads the blur and bloom textures bound above, so those temporaries are released
        // only after it.
        if (!isPostEffectNotNeeded) {
            //Make composite  (PASS_3  using all textures render above)
            Graphics.Blit (source, destination, material, 3);
        } else {
            Graphics.Blit(source, destination);
        }

        if (RT_Blur != null) {
            RenderTexture.ReleaseTemporary(RT_Blur);
        }

        if (bloomResult != null) {
            // Clears the active render target before the bloom texture goes back to the pool, so
            // the released texture is not left bound.
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(bloomResult);
        }
    }



    //-------------------------------------------------------------
    public void ShowOverlay (bool show, bool fade, float speed, float opacity = 0.5f, Texture2D overlayTex = null) {

        // Does nothing until CheckResources has made a material. opacity applies at once, and
        // overlayTex replaces the current overlay only when one is given.
        if (material == null) {
            return;
        }

        SimpleOverlay_Opacity = opacity;

        if (overlayTex != null) {
            SimpleOverlay = overlayTex;
        }

        material.SetTexture("_SimpleOverlay_Tex", SimpleOverlay); 
        // Without fade, the overlay switches at once to full or zero intensity. With fade,
        // DoOverlayFade moves it at speed per second.
        if (!fade) {
            isShow = show;
            Enable_SimpleOverlay = show;
            SimpleOverlay_Intensity = show ? 1f : 0f;
        } else {
            StartCoroutine (DoOverlayFade (show, speed));
        }
    }

    //-------------------------------------------------------------
    public IEnumerator DoOverlayFade (bool show, float speed) {	
		// isShow is shared by all running fades: a newer call flips it, and an older loop whose
		// condition then fails stops. Intensity moves by deltaTime*speed per frame, so speed 2
		// goes from 0 to 1 in about 0.5 s.
		isShow = show;
		
		Enable_SimpleOverlay = true;
		if (isShow){
			while(isShow && SimpleOverlay_Intensity<1f){
				// If an older hide fade stops after this one has begun, its last step turns the
				// overlay off; this check turns it back on.
				if (!Enable_SimpleOverlay) {
					Enable_SimpleOverlay = true;
				}
				
				SimpleOverlay_Intensity = Mathf.Clamp01 (SimpleOverlay_Intensity+Time.deltaTime*speed);
				yield return null;
			}
		}else{
			while(!isShow && SimpleOverlay_Intensity>0){
				SimpleOverlay_Intensity = Mathf.Clamp01 (SimpleOverlay_Intensity-Time.deltaTime*speed);
				yield return null;    
			}
			// Turned off only after the hide loop ends, including when a newer show call ends it
			// early.
			Enable_SimpleOverlay = false;
		}
	}

    //-------------------------------------------------------------
    public void ChangeLUTTexture (Texture2D newTex, float newContribution, float duration) {
        if (material == null) {
            return;
        }
        // A zero duration swaps the LUT at once and raises interruptChangeLUT, so a running fade
        // stops on its next frame. A blend factor of 0 makes OnRenderImage drop the blend keyword.
        if (duration == 0) {
            //Instant change
            interruptChangeLUT = true;
            ColorCorrection_Blend_Factor = 0;
            ColorCorrection_LUT = newTex;
            material.SetTexture("_ColorCorrection_LUT", newTex);
            ColorCorrection_Contribution = newContribution;
        }
        else {
            StartCoroutine(ChangeLUTTextureCo(newTex, newContribution, duration));
        }
    }

    /// <summary>
    /// Acts only while no material exists: it creates one and puts newTex in both LUT slots, so no
    /// blend shows. If a material already exists, it returns with no change.
    /// </summary>
    public void ChangeLUT_Zalvevio (Texture2D newTex, float newContribution) {
        if (material == null) {
            material = CheckShaderAndCreateMaterial(shader, material);
        } else {
            return;
        }

        ColorCorrection_LUT = newTex;
        material.SetTexture("_ColorCorrection_LUT", newTex);
        material.SetTexture("_ColorCorrection_LUT_Blend", newTex);
        ColorCorrection_Contribution = newContribution;
    }

    //-------------------------------------------------------------
    IEnumerator ChangeLUTTextureCo (Texture2D newTex, float newContribution, float duration) {
        // Raising interruptChangeLUT and waiting one frame lets an earlier fade see the flag and
        // stop before the flag is cleared for this one.
        if (isChangingLUT) {
            interruptChangeLUT = true;
            yield return null;
        }
        interruptChangeLUT = false;
        isChangingLUT = true;

        material.EnableKeyword("ZZ_COLOR_CORRECTION_BLEND");
        float oContrib = ColorCorrection_Contribution;
        ColorCorrection_LUT_Blend = newTex;
        material.SetTexture("_ColorCorrection_LUT_Blend", newTex);

        float t = 0;
        // Example: with duration 2 at t = 1, the contribution is halfway from oContrib and the
        // blend factor is 0.5. The interrupt check sits after the yield, so a newer call or an
        // instant change can stop this fade between frames.
        while (t < duration) {
            ColorCorrection_Contribution = Mathf.Lerp(oContrib, newContribution, t / duration);
            ColorCorrection_Blend_Factor = (t/duration);
            material.SetFloat("_ColorCorrection_Blend_Factor", ColorCorrection_Blend_Factor);
            
            yield return null;
            if (interruptChangeLUT) {
                material.DisableKeyword("ZZ_COLOR_CORRECTION_BLEND");
                yield break;
            }
            t += Time.deltaTime;
        }

        // When the fade ends, newTex becomes the main LUT and the blend goes back to 0, so the end
        // state holds without the blend keyword.
        ColorCorrection_LUT = newTex;
        material.SetTexture("_ColorCorrection_LUT", ColorCorrection_LUT);
        ColorCorrection_Contribution = newContribution;
        ColorCorrection_Blend_Factor = 0;
        material.SetFloat("_ColorCorrection_Blend_Factor", ColorCorrection_Blend_Factor);
        material.DisableKeyword("ZZ_COLOR_CORRECTION_BLEND");
    }

    //-------------------------------------------------------------
    public void SetRadialBlurIntensity(float intensity)
    {
        RadialBlur_Intensity_Gameplay = intensity;
    }

    //-------------------------------------------------------------
    public void SetRadialBlurCenter(Vector3 worldPos)
    {
        // Converts the world point to viewport coordinates and clamps each axis to 0..1, so points
        // off screen pin to the edge. With no camera, the centre stays as it was. The inspector
        // allows -2..2, which is wider than what this sets.
        if (camera != null)
        {
            Vector3 scrPos = camera.WorldToViewportPoint(worldPos);
            RadialBlur_CenterX = Mathf.Clamp01 (scrPos.x);
            RadialBlur_CenterY = Mathf.Clamp01(scrPos.y);
        }
    }	
} //End-of-class
