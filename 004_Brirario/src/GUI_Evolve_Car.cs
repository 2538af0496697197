/*
 * Celebrates a vehicle evolution. It shows the vehicle name twice with before-and-after level
 * labels, plays the evolve animation, and textures the icon, the particles and both car meshes
 * with one asynchronously loaded image. Show starts the image load on GUI_2D and then calls Init
 * synchronously, so the labels are set before the image can arrive. OK closes the panel and
 * restores the top bar. Show me does the same, then clears the garage first-visit flag and opens
 * the garage. Show yields until the panel is hidden.
 */
using System.Collections;
using System.Collections.Generic;
using Brirario.Game.VehicleManaging;
using UnityEngine;

public class GUI_Evolve_Car : GUI_Base
{
    public TextMesh lblName1;
    public TextMesh lblName2;

    public MeshRenderer mshCar1;
    public MeshRenderer mshCar2;

    public TextMesh lblLvl1;
    public TextMesh lblLvl2;

    public Transform btn_ok;
    public Transform btn_show_me;

    public Animation animShow;
    public Animation animEvolve;

    public GameObject car_icon;
    public List<ParticleSystem> particles;
    /// <summary>
    /// Set by Show from values[0] and values[1]; Init reads both, so Show must assign them before
    /// calling Init.
    /// </summary>
    int vehicleID;
    int vehicleLevel;
    public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(true);
        inputEnabled = false;
        OnCloseAction = OnOk;

        vehicleID = (int)values[0];
        vehicleLevel = (int)values[1];

        // Loads the image from the player's current parts for this vehicle, at size 256, from the
        // disk cache only. OnVehicleImageLoaded may run after Init or even after base.Show.
        GUI_2D.Instance.StartCoroutine(Brirario.Game.VehicleManaging.VehicleImageLoader.Load(vehicleID, User.Me.Inventory.GetParts(vehicleID), 256, VehicleImageLoader.eVehicleSource.Player, OnVehicleImageLoaded, VehicleImageLoader.eCacheMode.OnlyDisk));
        Init();
        yield return base.Show();

        while (this.isShown) yield return 0;
    }

    protected override void Update()
    {
        base.Update();


        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_ok)
                GUI_2D.Instance.StartCoroutine(OnOk());
            else if (GUI_2D.Instance.tappedObject == btn_show_me)
                GUI_2D.Instance.StartCoroutine(OnShowMe());
        }
    }

    public void Init()
    {
        var vehicle = VehicleDatas.GetVehicleDatas(vehicleID);
        string vehicleName = vehicle.Name();

        lblName1.SetText(vehicleName, eFont.Font1);
        lblName2.SetText(vehicleName, eFont.Font1);

        // The labels show the stored level plus one and plus two. For example, vehicleLevel 4
        // gives labels for 5 and 6.
        var newLevel = vehicleLevel + 1;
        lblLvl1.SetText(RC4.LocalizeFormatted("UPGRADE_completed_level", newLevel), eFont.Font1);
        lblLvl2.SetText(RC4.LocalizeFormatted("UPGRADE_completed_level", (newLevel + 1)), eFont.Font1);

        animEvolve.Play("GUI_Evolve_Car");
    }

    private IEnumerator OnOk()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            yield return GUI_2D.Instance.CloseIE(this);
            GUI_2D.Instance.ShowTopBar(null, false);
        }
    }
    private IEnumerator OnShowMe()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            yield return GUI_2D.Instance.CloseIE(this);
            GUI_2D.Instance.ShowTopBar(null, false);

            // The flag is cleared before OnGarage starts, so the garage opens with it already
            // false.
            GUI_Garage.isFirstVisit = false;
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnGarage());
        }
    }

    /// <summary>
    /// Applies one loaded sprite to every visual that shows the car.
    /// </summary>
    private void OnVehicleImageLoaded(Sprite sp)
    {
        Renderer rend = car_icon.GetComponent<Renderer>();
        // The icon gets an alpha-blended shader with the RGB texture only, whereas the particles
        // below get a split-alpha shader with a separate "_Alpha" texture.
        rend.material.shader = Shader.Find("DorleVio/GUI/cgTransparentAlphablended");
        rend.material.mainTexture = sp.GetTextureRGB();

        // Only the first particle system is moved to the sprite offset, keeping its own z. The
        // check avoids an empty list or a null first entry.
        if (particles.Count > 0 && particles[0] != null)
            particles[0].transform.localPosition = new Vector3(sp.offset.x, sp.offset.y, particles[0].transform.localPosition.z);

        foreach (var item in particles)
        {
            if (item != null)
            {

                // Particle start size is taken from the sprite's horizontal scale.
                item.startSize = sp.scale.x;
                Renderer rend1 = item.GetComponent<Renderer>();
                rend1.material.shader = Shader.Find("DorleVio/GUI/cgTransparentAdditiveAlphaSplit");
                rend1.material.mainTexture = sp.GetTextureRGB();
                rend1.material.SetTexture("_Alpha", sp.GetTextureA());
            }
        }

        mshCar1.material.mainTexture = sp.GetTextureRGB();
        mshCar2.material.mainTexture = sp.GetTextureRGB();

    }
}
