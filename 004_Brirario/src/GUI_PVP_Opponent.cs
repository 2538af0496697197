/*
 * Fills one opponent row from a PvPPlayer. Refresh sets the name, reward text, avatar material,
 * rank sprite and coloured sub-rank straight away. The vehicle picture arrives later: a loader
 * coroutine on GUI_2D hands it to OnVehicleImageLoaded when it finishes. SetSelected only toggles
 * the highlight object.
 */
using System;
using Brirario;
using Brirario.Game.PVP;
using Brirario.Game.VehicleManaging;
using Brirario.GardeMex.GameMode;
using Brirario.GardeMex.Parts;
using UnityEngine;

public class GUI_PVP_Opponent : MonoBehaviour
{
  public Transform btnBgr;
  public Renderer r_carPic;
  public Renderer r_avatarPic;
  public TextMesh lbl_Name;
  public TextMesh lbl_Point;
  public ZZSprite spr_rank;
  public TextMesh lbl_rank;
  public GameObject goSelection;

  public void Refresh(PvPPlayer player, int reward)
  {
    this.lbl_Name.SetText(player.GetFullName(), eFont.Font1, true, true);
    this.lbl_Point.SetText(RC4.LocalizeFormatted("PVP_win_score", (object) reward), eFont.Font1, true, true);
    // The coroutine runs on GUI_2D.Instance rather than on this component, so under Unity's rules
    // it does not stop if this row's GameObject is deactivated. The image is loaded at 256 with
    // caching turned off.
    GUI_2D.Instance.StartCoroutine(VehicleImageLoader.Load(player.Vehicle.VehicleID, player.Parts, 256, VehicleImageLoader.eVehicleSource.Opponent, new Action<Sprite>(this.OnVehicleImageLoaded), VehicleImageLoader.eCacheMode.None));
    // The material name comes from AvatarID, so AvatarID 7 loads "avatar7_basic". If that asset is
    // missing, "avatar_no_mat" is loaded instead.
    Material material = Resources.Load<Material>("avatar" + player.AvatarID.ToString() + "_basic");
    if (material == null)
      material = Resources.Load<Material>("avatar_no_mat");
    this.r_avatarPic.material = material;
    this.spr_rank.Set(PvPManager.GetRankSprite(player.Rank));
    this.lbl_rank.SetText(string.Empty + player.SubRank, eFont.Font1, true, true);
    this.lbl_rank.color = PvPManager.GetRankColor(player.Rank);
  }

  private void OnVehicleImageLoaded(Sprite sprite)
  {
    // The car renderer gets a shader that takes colour and alpha as two textures. The sprite's RGB
    // texture goes into the main slot and its A texture into _Alpha.
    this.r_carPic.material.shader = Shader.Find("GardeMexGames/GUI/cgTransparentAlphablendedAlphaSplit");
    this.r_carPic.material.mainTexture = (Texture) sprite.GetTextureRGB();
    this.r_carPic.material.SetTexture(ShProperties._Alpha, (Texture) sprite.GetTextureA());
  }

  public void SetSelected(bool s) => this.goSelection.SetActive(s);
}
