/*
 * Builds a preview for a weapon type: a battle card, plus damage, reload and prestige shown as
 * current over maximum, the socket slot count, and one label per special ability. Width and Height
 * report the background's local scale.
 */
using UnityEngine;

public class GUI_WhatsNew_NewWeapon : MonoBehaviour {

    public GameObject goCardParent;
    public TextMesh lbl_weaponName;

    [Header("Stats")]
    public TextMesh lbl_stat_damage_value_min_max;
    public TextMesh lbl_stat_reload_value_min_max;
    public TextMesh lbl_stat_prestige_value_min_max;
    public TextMesh lbl_stat_socketslots;
    public GameObject[] go_spec_ability;
    public TextMesh[] lbl_carStat_spec_ability;

    public Transform tr_background;
    GUI_BattleCard_Weapon battleCard;

    public float Width { get { return tr_background.localScale.x; } }
    public float Height { get { return tr_background.localScale.y; } }

    public void Init(int weaponType) {
        // A weapon of this type with zeroed numeric arguments and no sockets. If the type has no
        // data, nothing is filled in.
        DWeapon w = new DWeapon(weaponType, 0, 0, 0, new System.Collections.Generic.Dictionary<int, DSocketable>());
        if (w.Data != null) {
            // Name
            this.lbl_weaponName.SetText(w.Data.Name());
            // BattleCard
            battleCard = GUI_BattleCard_Weapon.Spawn(goCardParent.transform);
            battleCard.Init(w, null, false, false, false, true);

            // Stats more
            var vp = VehicleParameters.GetVehicleParameter(null, w);
            // Each stat reads as the value followed by "/max" in colour fc5, for example "120/480"
            // for damage.
            this.lbl_stat_damage_value_min_max.SetText(Util.FormatCash((int)vp.getDamage()) + Util.Colorize("/" + Util.FormatCash((int)w.Data.GetMaxDamageUpgradeValue()), eFontColor.fc5));
            this.lbl_stat_reload_value_min_max.SetText(Util.FormatCash((int)vp.getReload()) + Util.Colorize("/" + Util.FormatCash((int)w.Data.GetMaxCooldownUpgradeValue()), eFontColor.fc5));
            this.lbl_stat_prestige_value_min_max.SetText(Util.FormatCash(User.GetWeaponPrestigeAlreadyGained(w, w.Data), false) + Util.Colorize("/" + Util.FormatCash(User.GetWeaponPrestigeStillAvailable(w, w.Data), true), eFontColor.fc5) + "");
            this.lbl_stat_socketslots.SetText(Util.FormatCash(w.Data.socketSlotCount));
            // All ability rows are hidden first, then one is shown per ability. Labels after the
            // last used index are blanked, so a reused card keeps no old text.
            foreach (var i in go_spec_ability) {
                i.SetActive(false);
            }
            int index = 0;
            if (vp != null && vp.abilities != null) {
                foreach (var i in vp.abilities.Items.Keys) {
                    this.go_spec_ability[index].SetActive(true);
                    this.lbl_carStat_spec_ability[index].SetText(i.Description);
                    index++;
                }
            }
            for (int i = index; i < this.lbl_carStat_spec_ability.Length; i++) {
                this.lbl_carStat_spec_ability[i].SetText(string.Empty);
            }
        }
    }
}
