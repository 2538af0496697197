/*
 * Shows one recommended item as a name, an icon and a select button. Init accepts a vehicle, a
 * weapon or both, and a vehicle takes priority. The icon image loads asynchronously and is applied
 * in the matching callback. A tap on the button selects that item for the user and opens the
 * garage or weapons screen.
 */
using System.Collections;
using Brirario.Game.VehicleManaging;
using Brirario.Game.WeaponManaging;
using UnityEngine;

public class GUI_Recommendation_Component : MonoBehaviour
{
    public GameObject goIcon;

    public TextMesh lblName;

    public Transform btnSelect;

    WeaponDatas weaponData;
    VehicleDatas vehicleData;

    public void Init(VehicleDatas vd, WeaponDatas wd = null)
    {
        vehicleData = vd;
        weaponData = wd;

        if (vehicleData != null)
        {
            lblName.SetText(VehicleDatasExtensions.Name(vehicleData));
            // The vehicle image is rendered with the user's own installed parts at 256 and read
            // from the disk cache only.
            GUI_2D.Instance.StartCoroutine(VehicleImageLoader.Load(vehicleData.vehicleID, User.Me.Inventory.GetParts(vehicleData.vehicleID), 256, VehicleImageLoader.eVehicleSource.Player, OnVehicleImageLoaded, VehicleImageLoader.eCacheMode.OnlyDisk));
        }
        else if (weaponData != null)
        {
            lblName.SetText(weaponData.Name());
            GUI_2D.Instance.StartCoroutine(WeaponImageLoader.LoadImage(weaponData.partID, OnWeaponImageLoaded));
        }

    }

    void OnWeaponImageLoaded(Sprite sp)
    {
        // Colour and alpha come from separate textures, so the material gets both.
        goIcon.GetComponent<Renderer>().material.mainTexture = sp.GetTextureRGB();
        goIcon.GetComponent<Renderer>().material.SetTexture(ShProperties._Alpha, sp.GetTextureA());
    }

    void OnVehicleImageLoaded(Sprite sp)
    {
        float desiredWidth = 180;
        // Scales the icon to a width of 180 while keeping its aspect ratio. For example, a sprite
        // scale of (360, 240) gives factor 0.5 and a local scale of (180, 120, 1).
        float scale = desiredWidth / sp.scale.x;
        goIcon.GetComponent<Renderer>().material.mainTexture = sp.GetTextureRGB();
        goIcon.GetComponent<Renderer>().material.SetTexture(ShProperties._Alpha, sp.GetTextureA());
        goIcon.transform.localScale = new Vector3(sp.scale.x, sp.scale.y, 1) * scale;
    }

    void Update()
    {
        // Unlike the panels, this component has no inputEnabled check, so every tap on btnSelect
        // starts OnSelect.
        if (GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btnSelect)
            {
                GUI_2D.Instance.StartCoroutine(OnSelect());
            }
        }
    }

    IEnumerator OnSelect()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        // Weapon is handled only when no vehicle is set, matching the vehicle priority in Init, so
        // the label and the tap refer to the same item.
        if (weaponData != null && vehicleData == null)
        {
            GUI_Weapons.isFirstVisit = false;
            User.Me.SelectedWeapon = weaponData.partID;
            yield return GUI_2D.Instance.OnWeapons();
        }
        else if (vehicleData != null)
        {
            GUI_Garage.isFirstVisit = false;
            // Waits until the vehicle selection has finished before opening the garage.
            yield return User.Me.SetSelectedVehicle(vehicleData.vehicleID);

            yield return GUI_2D.Instance.OnGarage();
        }
    }
}
