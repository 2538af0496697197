/*
 * Popup that names a required vehicle and offers to select it. Show takes a DVehicle as its first
 * value, fills in the name and shows a loading placeholder, then starts loading the vehicle's
 * picture. The load callback swaps in the picture. Buy makes the vehicle the selected one, closes
 * the popup and opens the garage.
 */
using System.Collections;
using System.Collections.Generic;
using Brirario.Game.VehicleManaging;
using BrirarioBackendExtensions;
using UnityEngine;

public class GUI_NeedCarForCarSeriesPopup : GUI_Base
{
    public GameObject goAnim;
    public Transform btnClose;
    public Transform btnBuy;    
    public TextMesh lblVehicleName;    

    [Header("Vehicle Picture")]
    public GameObject goRestrictionCar;
    public MeshRenderer msh_car;
    public GameObject goLoading;

    private DVehicle dVehicle;

    public override IEnumerator Show(params object[] values)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
        // Routes the close button through OnClose.
        OnCloseAction = OnClose;
        // The first value must be a DVehicle, or this cast throws.
        dVehicle = (DVehicle)values[0];
        lblVehicleName.SetText(dVehicle.Data.Name());
        goRestrictionCar.SetActive(false);
        goLoading.SetActive(true);
        yield return base.Show(values);
        // Loads the picture with no parts at size 256 from the disk cache only. It starts after
        // the show animation and runs on GUI_2D.
        GUI_2D.Instance.StartCoroutine(VehicleImageLoader.Load(dVehicle.VehicleID, new List<DPart>(), 256, VehicleImageLoader.eVehicleSource.Player, OnVehicleImageLoaded, VehicleImageLoader.eCacheMode.OnlyDisk));

    }

    protected override void Update()
    {
        base.Update();
        if (inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject != null)
            {
                if (GUI_2D.Instance.tappedObject == btnClose)
                {
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
                    GUI_2D.Instance.StartCoroutine(OnCloseAction());
                }
                else if (GUI_2D.Instance.tappedObject == btnBuy)
                {
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                    GUI_2D.Instance.StartCoroutine(OnBuy());
                }
            }
        }
    }

    public override void PrepareShowAnim()
    {
        GUIAnimation.PrepareAnimation(goAnim);
    }
    public override IEnumerator PlayShowAnim()
    {
        yield return GUIAnimation.PlayShowAnim_TOP(goAnim);
    }
    public override IEnumerator PlayHideAnim()
    {
        yield return GUIAnimation.PlayHideAnim_BOTTOM(goAnim);
    }


    private void OnVehicleImageLoaded(Sprite sp)
    {
        // A null sprite leaves the loading indicator on and the car picture hidden.
        if (sp != null)
        {
            msh_car.material.shader = Shader.Find("DorleVio/GUI/cgTransparentAlphablended");
            msh_car.material.mainTexture = sp.GetTextureRGB();
            goLoading.SetActive(false);
            goRestrictionCar.SetActive(true);
        }
    }

    private IEnumerator OnClose()
    {
        yield return GUI_2D.Instance.CloseIE(this);
    }
        
    private IEnumerator OnBuy()
    {
        // Waits for the selection to finish before closing the popup and opening the garage.
        yield return User.Me.SetSelectedVehicle(dVehicle.VehicleID);
        GUI_Garage.isFirstVisit = false;

        yield return GUI_2D.Instance.CloseIE(this);
        yield return GUI_2D.Instance.OnGarage();
    }
}
