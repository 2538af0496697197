/*
 * Shows one item in a user info list as an icon and a name label. For a vehicle the caller
 * supplies the sprite. For a weapon the image loads asynchronously and is applied in
 * OnWeaponImageLoaded.
 */
using UnityEngine;

using Brirario.Game.WeaponManaging;

public class GUI_UserInfoItem : MonoBehaviour
{
    public MeshRenderer mshIcon;
    public TextMesh lblName;

    public void InitVehicle(int vehicleID, Sprite sprite)
    {
        mshIcon.gameObject.SetActive(true);
        // Multiplying by 1 leaves the icon scale unchanged.
        mshIcon.transform.localScale *= 1f;
        mshIcon.material.shader = Shader.Find("DorleVio/GUI/cgTransparentAlphablended");
        mshIcon.material.mainTexture = sprite.GetTexture();
        mshIcon.material.color = Color.white;

        VehicleDatas vehicle = VehicleDatas.GetVehicleDatas(vehicleID);
        lblName.SetText(vehicle != null ? vehicle.Name() : "Unknown vehicle");
    }

    public void InitWeapon(DWeapon dWeapon)
    {
        // When dWeapon equals its default, neither the label nor the icon is touched.
        if (dWeapon != default(DWeapon))
        {
            lblName.SetText(dWeapon.Data != null ? dWeapon.Data.Name() : "Unknown weapon");
            GUI_2D.Instance.StartCoroutine(WeaponImageLoader.LoadImage(dWeapon.PartID, OnWeaponImageLoaded));
        }
    }

    public void OnWeaponImageLoaded(Sprite sprite)
    {
        mshIcon.gameObject.SetActive(true);
        // Each call shrinks the current scale by 0.8, so repeated loads on the same item compound.
        // The weapon icon uses separate colour and alpha textures.
        mshIcon.transform.localScale *= 0.8f;
        mshIcon.material.shader = Shader.Find("DorleVio/GUI/cgTransparentAlphablendedAlphaSplit");
        mshIcon.material.mainTexture = sprite.GetTextureRGB();
        mshIcon.material.SetTexture(ShProperties._Alpha, sprite.GetTextureA());
        mshIcon.material.color = Color.white;
    }
}
