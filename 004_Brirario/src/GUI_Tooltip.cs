/*
 * Shows one popup whose layout is picked by the runtime type of the first argument passed to Show.
 * Each data class pairs with a serialized component group, and Init hides every group's root and
 * then fills and reveals only the group matching the data. A static isOpen flag makes a second
 * Show while one is open return at once. Show then waits until isShown turns false. Taps on ok or
 * close run OnOk, which clears the flag and closes through GUI_2D; the chances button closes first
 * and then opens a confirmation popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Tooltip : GUI_Base
{
    /// <summary>
    /// Root scaled by PlayShowAnim and PlayHideAnim; it is prepared by PrepareShowAnim before
    /// showing.
    /// </summary>
    public GameObject go_anim;
    /// <summary>
    /// Base of every payload Show accepts; Init tests the subclass type, not any field, to choose
    /// which component group to display.
    /// </summary>
    public class TooltipData
    {
        public Transform parent;
    }
    [System.Serializable]
    public class TooltipComp
    {
        public GameObject go;
    }
    /// <summary>
    /// Update compares the tapped object with btn_ok and btn_close; either one runs OnOk.
    /// </summary>
    public Transform btn_ok;
    public Transform btn_close;
    public Transform tr_bgr;
    /// <summary>
    /// Hidden on every Init and shown only for mystery box items; a tap runs OnChances.
    /// </summary>
    public Transform btn_chances;

    public class TooltipData_Item : TooltipData
    {
        public DItem item;
        public int count;
    }
    [System.Serializable]
    public class TooltipComp_Item : TooltipComp
    {
        public GUI_ItemDisplaySlot itemSlot;
        public TextMesh lbl_title;
        public TextMesh lbl_name;
        public TextMesh lbl_desc1;
        public TextMesh lbl_desc2;
    }
    public TooltipComp_Item itemTooltip;
    public class TooltipData_WarBadge : TooltipData
    {
        public DGuildBadge item;
        public int count;
    }
    [System.Serializable]
    public class TooltipComp_WarBadge : TooltipComp
    {
        public GUI_GuildBadgeSlot warBadgeSlot;
        public TextMesh lbl_title;
        public TextMesh lbl_name;
        public TextMesh lbl_desc1;
        public TextMesh lbl_desc2;
    }
    public TooltipComp_WarBadge warBadgeTooltip;
    public class TooltipData_VIP : TooltipData
    {
        public int level;
    }
    [System.Serializable]
    public class TooltipComp_VIPLevel : TooltipComp
    {
        public TextMesh lbl_level;
    }
    public TooltipComp_VIPLevel VIPTooltip;

    public class TooltipData_UserActivity : TooltipData
    {
        public UserInfo userInfo;
    }
    [System.Serializable]
    public class TooltipComp_UserActivity : TooltipComp
    {
        public TextMesh lblDescription;
        public TextMesh lblUserName;
        [Header("Avatar")]
        public Transform avatar_pic_parent;
        public GUI_Avatar p_avatar_pic;
        /// <summary>
        /// Not serialized, so it starts null at runtime; Init instantiates it once from
        /// p_avatar_pic and reuses it on later shows.
        /// </summary>
        [System.NonSerialized]
        public GUI_Avatar avatar_pic;
    }
    public TooltipComp_UserActivity UserActivityTooltip;

    public class TooltipData_Prestige : TooltipData
    {
        public int amount;
    }
    [System.Serializable]
    public class TooltipComp_Prestige : TooltipComp
    {
        public TextMesh lbl_amount;
    }
    public TooltipComp_Prestige prestigeTooltip;

    public class TooltipData_Battlecard_HP : TooltipData
    {
        public HPAndAPData hpAndApData;
    }
    [System.Serializable]
    public class TooltipComp_Battlecard_HP : TooltipComp
    {
        public TextMesh lbl_armor;
        public TextMesh lbl_fuel;
        public TextMesh lbl_general_hp;
        public TextMesh lbl_abilities_mul;
        public TextMesh lbl_abilities_add;
        public TextMesh lbl_sockets_mul;
        public TextMesh lbl_sockets_add;
        public TextMesh lbl_guild_mul;
        public TextMesh lbl_guild_add;
        public TextMesh lbl_overall_hp;
    }
    public TooltipComp_Battlecard_HP battleCardHPTooltip;

    public class TooltipData_Battlecard_AP : TooltipData
    {
        public HPAndAPData hpAndApData;
    }
    [System.Serializable]
    public class TooltipComp_Battlecard_AP : TooltipComp
    {
        public TextMesh lbl_damage;
        public TextMesh lbl_reload;
        public TextMesh lbl_general_ap;
        public TextMesh lbl_abilities_mul;
        public TextMesh lbl_abilities_add;
        public TextMesh lbl_sockets_mul;
        public TextMesh lbl_sockets_add;
        public TextMesh lbl_guild_mul;
        public TextMesh lbl_guild_add;
        public TextMesh lbl_central_building_mul;
        public TextMesh lbl_overall_ap;
    }
    public TooltipComp_Battlecard_AP battleCardAPTooltip;

    /// <summary>
    /// Carries no fields: only its type matters, and Init enables the car level group without
    /// filling anything, so the prefab's own content is what appears.
    /// </summary>
    public class TooltipData_CarLevel : TooltipData
    {
    }
    [System.Serializable]
    public class TooltipComp_CarLevel : TooltipComp
    {
    }
    public TooltipComp_CarLevel carLevelTooltip;

    public class TooltipData_GunLevel : TooltipData
    {
    }
    [System.Serializable]
    public class TooltipComp_GunLevel : TooltipComp
    {
    }
    public TooltipComp_GunLevel gunLevelTooltip;

    /// <summary>
    /// Replaced on each Show that gets a non-null first argument, and read only by Init.
    /// </summary>
    private TooltipData data;
    private Vector3 parentOriginalPos;

    /// <summary>
    /// values[0] should be a TooltipData subclass. A non-null argument of another type turns into
    /// null through "as", so Init hides every group and shows none.
    /// </summary>
    public override IEnumerator Show(params object[] values)
    {
        // isOpen is static, so it blocks a second tooltip from any GUI_Tooltip instance, not just
        // this one.
        if (isOpen)
        {
            yield break;
        }
        isOpen = true;
        gameObject.SetActive(true);
        // Input stays off through the opening so a tap during the show animation cannot start OnOk
        // early.
        inputEnabled = false;
        if (values != null && values.Length > 0 && values[0] != null)
        {
            data = values[0] as TooltipData;
            Init();
        }
        else
        {
            // This runs as a separate coroutine on GUI_2D, so the close outlives this Show
            // coroutine. inputEnabled is set first, so OnOk's guard lets the close run.
            inputEnabled = true;
            GUI_2D.Instance.StartCoroutine(OnOk());
            yield break;
        }
        // Taps are honoured again only after base.Show has finished.
        yield return base.Show();
        inputEnabled = true;
        // Keeps this coroutine alive while the tooltip is shown, so a caller yielding on Show
        // resumes only after it closes.
        while(isShown)
        {
            yield return 0;
        }
    }
    void Init()
    {
        // The same instance is reused for every tooltip, so each group is reset here; without this
        // the previous layout would stay visible beside the new one.
        itemTooltip.go.SetActive(false);
        prestigeTooltip.go.SetActive(false);
        VIPTooltip.go.SetActive(false);
        battleCardHPTooltip.go.SetActive(false);
        battleCardAPTooltip.go.SetActive(false);
        UserActivityTooltip.go.SetActive(false);
        warBadgeTooltip.go.SetActive(false);
        carLevelTooltip.go.SetActive(false);
        gunLevelTooltip.go.SetActive(false);

        btn_chances.gameObject.SetActive(false);
        if (data is TooltipData_Item)
        {
            TooltipData_Item item_data = (TooltipData_Item)data;
            DItem item = item_data.item;
            itemTooltip.go.SetActive(true);
            itemTooltip.lbl_title.SetText(ItemDatasClient.GetItemCategoryName(item), eFont.Font1, true, true);
            itemTooltip.lbl_name.SetText(item.Name(), eFont.Font1, true, true);
            itemTooltip.lbl_name.color = ItemDatasClient.GetItemColor(item);
            itemTooltip.lbl_desc1.SetText(ItemDatasClient.GetItemUsedForString(item), eFont.Font1, true, true);
            itemTooltip.lbl_desc2.SetText(ItemDatasClient.GetItemHowToGetString(item), eFont.Font1, true, true);
            itemTooltip.itemSlot.SetItem(item, item_data.count, false, false,false,true);
            itemTooltip.itemSlot.RemoveLock();

            // Mystery boxes are the only case that offers the chances button.
            if (item.Category == eItemCategory.mysteryBox)
            {
                btn_chances.gameObject.SetActive(true);
            }
        }
        else if(data is TooltipData_CarLevel)
        {
            carLevelTooltip.go.SetActive(true);
        }
        else if (data is TooltipData_GunLevel)
        {
            gunLevelTooltip.go.SetActive(true);
        }
        else if (data is TooltipData_WarBadge)
        {
            TooltipData_WarBadge war_badge_data = (TooltipData_WarBadge)data;
            DGuildBadge warBadge = war_badge_data.item;
            warBadgeTooltip.go.SetActive(true);
            warBadgeTooltip.lbl_title.SetText(ItemDatasClient.GetItemCategoryName(warBadge), eFont.Font1, true, true);
            warBadgeTooltip.lbl_name.SetText(ItemDatasClient.GetItemName(warBadge), eFont.Font1, true, true);
            warBadgeTooltip.lbl_name.color = ItemDatasClient.GetItemColor(warBadge);
            warBadgeTooltip.lbl_desc1.SetText(ItemDatasClient.GetItemUsedForString(warBadge), eFont.Font1, true, true);
            warBadgeTooltip.lbl_desc2.SetText(ItemDatasClient.GetItemHowToGetString(warBadge), eFont.Font1, true, true);
            warBadgeTooltip.warBadgeSlot.Set(warBadge);
        }
        else if (data is TooltipData_VIP)
        {
            TooltipData_VIP vipData = data as TooltipData_VIP;
            VIPTooltip.go.SetActive(true);
            VIPTooltip.lbl_level.SetText(vipData.level.ToString(), eFont.Font1, true, true);
        }
        else if (data is TooltipData_UserActivity)
        {
            TooltipData_UserActivity activityData = data as TooltipData_UserActivity;
            UserActivityTooltip.go.SetActive(true);

            // Checked in order: online wins, a lastOnline of DateTime.MinValue means no time is
            // known and gives UNKNOWN, and anything else shows the time converted to local time in
            // the current culture's default format.
            if (activityData.userInfo.Online)
            {
                UserActivityTooltip.lblDescription.SetText("NOW", eFont.Font1);
            }
            else if (activityData.userInfo.lastOnline == System.DateTime.MinValue)
            {
                UserActivityTooltip.lblDescription.SetText("UNKNOWN", eFont.Font1);
            }
            else
            {
                UserActivityTooltip.lblDescription.SetText(activityData.userInfo.lastOnline.ToLocalTime().ToString(),
                    eFont.Font1);
            }
            
            UserActivityTooltip.lblUserName.SetText(activityData.userInfo.Name, eFont.Font1);
            // Created on the first user activity tooltip only, under avatar_pic_parent, at local
            // origin and scaled 1.1 in x and y with z kept at 1.
            if (UserActivityTooltip.avatar_pic == null)
            {
                UserActivityTooltip.avatar_pic = GameObject.Instantiate(UserActivityTooltip.p_avatar_pic, UserActivityTooltip.avatar_pic_parent) as GUI_Avatar;
                UserActivityTooltip.avatar_pic.transform.localPosition = V3.zero;
                UserActivityTooltip.avatar_pic.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
            }
            // Runs on every show, so a reused avatar is refreshed with the new user's AvatarID.
            UserActivityTooltip.avatar_pic.Init(activityData.userInfo.AvatarID);
        }
        else if (data is TooltipData_Battlecard_AP)
        {
            TooltipData_Battlecard_AP ap_data = (TooltipData_Battlecard_AP)data;
            battleCardAPTooltip.go.SetActive(true);

            // When hpAndApData is null the group is still enabled, and its labels keep whatever
            // text they last had.
            if(ap_data != null && ap_data.hpAndApData != null)
            {
                // Every row follows the same rule: a zero value shows "-" instead of a number, and
                // non-base rows get a "+" prefix.
                battleCardAPTooltip.lbl_damage.SetText(ap_data.hpAndApData.Damage != 0 ? string.Format("{0}", Util.FormatCash(ap_data.hpAndApData.Damage, false)) : "-", eFont.Font1);
                battleCardAPTooltip.lbl_reload.SetText(ap_data.hpAndApData.Reload != 0 ? string.Format("+{0}", Util.FormatCash(ap_data.hpAndApData.Reload, false)) : "-", eFont.Font1);

                // The "xN" factor is printed only when the guild war multiplier differs from 1.
                // For example, with multiplier 2 the label reads "x2 = " followed by GeneralAP
                // formatted by Util.FormatCash.
                if(GameDatas.GUILD_WAR_AP_MULTILIER == 1)
                    battleCardAPTooltip.lbl_general_ap.SetText(ap_data.hpAndApData.GeneralAP != 0 ? string.Format("= {0}", Util.FormatCash(ap_data.hpAndApData.GeneralAP, false)) : "-", eFont.Font1);
                else
                    battleCardAPTooltip.lbl_general_ap.SetText(ap_data.hpAndApData.GeneralAP != 0 ? string.Format("x{0} = {1}", GameDatas.GUILD_WAR_AP_MULTILIER, Util.FormatCash(ap_data.hpAndApData.GeneralAP, false)) : "-", eFont.Font1);

                // Multipliers are shown as percent bonuses: 1.25 gives RoundToInt(0.25 * 100) =
                // 25, wrapped as "+{0}%". Exactly 1.0 shows "-", while 1.004 is not equal to 1 and
                // rounds to a displayed 0.
                battleCardAPTooltip.lbl_abilities_mul.SetText(ap_data.hpAndApData.AbilityAPMul != 1.0f ? string.Format("+{0}%", Util.FormatCash(Mathf.RoundToInt((ap_data.hpAndApData.AbilityAPMul - 1.0f) * 100.0f), false)) : "-", eFont.Font1);
                battleCardAPTooltip.lbl_abilities_add.SetText(ap_data.hpAndApData.AbilityAPAdd != 0 ? string.Format("+{0}", Util.FormatCash(ap_data.hpAndApData.AbilityAPAdd, false)) : "-", eFont.Font1);
                battleCardAPTooltip.lbl_sockets_mul.SetText(ap_data.hpAndApData.SocketAPMul != 1.0f ? string.Format("+{0}%", Util.FormatCash(Mathf.RoundToInt((ap_data.hpAndApData.SocketAPMul - 1.0f) * 100.0f), false)) : "-", eFont.Font1);
                battleCardAPTooltip.lbl_sockets_add.SetText(ap_data.hpAndApData.SocketAPAdd != 0 ? string.Format("+{0}", Util.FormatCash(ap_data.hpAndApData.SocketAPAdd, false)) : "-", eFont.Font1);
                battleCardAPTooltip.lbl_central_building_mul.SetText(ap_data.hpAndApData.CentralBuildingAPMul != 1.0f ? string.Format("+{0}%", Util.FormatCash(Mathf.RoundToInt((ap_data.hpAndApData.CentralBuildingAPMul - 1.0f) * 100.0f), false)) : "-", eFont.Font1);

                battleCardAPTooltip.lbl_guild_mul.SetText(ap_data.hpAndApData.GuildAPMul != 1.0f ? string.Format("+{0}%", Util.FormatCash(Mathf.RoundToInt((ap_data.hpAndApData.GuildAPMul - 1.0f) * 100.0f), false)) : "-", eFont.Font1);
                battleCardAPTooltip.lbl_guild_add.SetText(ap_data.hpAndApData.GuildAPAdd != 0 ? string.Format("+{0}", Util.FormatCash(ap_data.hpAndApData.GuildAPAdd, false)) : "-", eFont.Font1);

                // Final AP, taken straight from the data rather than recomputed from the rows
                // above.
                battleCardAPTooltip.lbl_overall_ap.SetText(ap_data.hpAndApData.AP != 0 ? string.Format("= {0}", Util.FormatCash(ap_data.hpAndApData.AP, false)) : "-", eFont.Font1);
            }
        }
        else if (data is TooltipData_Battlecard_HP)
        {
            // Mirrors the AP branch with HP fields, with no central building row and no null check
            // before reading hpAndApData.
            TooltipData_Battlecard_HP hp_data = (TooltipData_Battlecard_HP)data;
            battleCardHPTooltip.go.SetActive(true);
            battleCardHPTooltip.lbl_armor.SetText(hp_data.hpAndApData.Armor != 0 ? string.Format("{0}", Util.FormatCash(hp_data.hpAndApData.Armor, false)) : "-", eFont.Font1);
            battleCardHPTooltip.lbl_fuel.SetText(hp_data.hpAndApData.Fuel != 0 ? string.Format("+{0}", Util.FormatCash(hp_data.hpAndApData.Fuel, false)) : "-", eFont.Font1);

            // Same factor rule as AP, using the HP multiplier: at 1 only "= value" is shown.
            if (GameDatas.GUILD_WAR_HP_MULTILIER == 1)
                battleCardHPTooltip.lbl_general_hp.SetText(hp_data.hpAndApData.GeneralHP != 0 ? string.Format("= {0}", Util.FormatCash(hp_data.hpAndApData.GeneralHP, false)) : "-", eFont.Font1);
            else
                battleCardHPTooltip.lbl_general_hp.SetText(hp_data.hpAndApData.GeneralHP != 0 ? string.Format("x{0} = {1}", GameDatas.GUILD_WAR_HP_MULTILIER, Util.FormatCash(hp_data.hpAndApData.GeneralHP, false)) : "-", eFont.Font1);

            battleCardHPTooltip.lbl_abilities_mul.SetText(hp_data.hpAndApData.AbilityHPMul != 1.0f ? string.Format("+{0}%", Util.FormatCash(Mathf.RoundToInt((hp_data.hpAndApData.AbilityHPMul - 1.0f) * 100.0f), false)) : "-", eFont.Font1);
            battleCardHPTooltip.lbl_abilities_add.SetText(hp_data.hpAndApData.AbilityHPAdd != 0 ? string.Format("+{0}", Util.FormatCash(hp_data.hpAndApData.AbilityHPAdd, false)) : "-", eFont.Font1);
            battleCardHPTooltip.lbl_sockets_mul.SetText(hp_data.hpAndApData.SocketHPMul != 1.0f ? string.Format("+{0}%", Util.FormatCash(Mathf.RoundToInt((hp_data.hpAndApData.SocketHPMul - 1.0f) * 100.0f), false)) : "-", eFont.Font1);
            battleCardHPTooltip.lbl_sockets_add.SetText(hp_data.hpAndApData.SocketHPAdd != 0 ? string.Format("+{0}", Util.FormatCash(hp_data.hpAndApData.SocketHPAdd, false)) : "-", eFont.Font1);
            
            battleCardHPTooltip.lbl_guild_mul.SetText(hp_data.hpAndApData.GuildHPMul != 1.0f ? string.Format("+{0}%", Util.FormatCash(Mathf.RoundToInt((hp_data.hpAndApData.GuildHPMul - 1.0f) * 100.0f), false)) : "-", eFont.Font1);
            battleCardHPTooltip.lbl_guild_add.SetText(hp_data.hpAndApData.GuildHPAdd != 0 ? string.Format("+{0}", Util.FormatCash(hp_data.hpAndApData.GuildHPAdd, false)) : "-", eFont.Font1);
            
            battleCardHPTooltip.lbl_overall_hp.SetText(hp_data.hpAndApData.HP != 0 ? string.Format("= {0}", Util.FormatCash(hp_data.hpAndApData.HP, false)) : "-", eFont.Font1);
        }
    }
    /// <summary>
    /// Taps are handled only while inputEnabled, which Show sets after opening and OnOk clears.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_ok || GUI_2D.Instance.tappedObject == btn_close)
            {
                // Started on GUI_2D so the close keeps running after this object is deactivated.
                // OnOk clears inputEnabled before its first yield, so taps on later frames do not
                // start a second close.
                GUI_2D.Instance.StartCoroutine(OnOk());
            }
            else if(GUI_2D.Instance.tappedObject == btn_chances)
            {
                // Also runs on GUI_2D, because OnChances first closes this tooltip and must
                // continue afterwards.
                GUI_2D.Instance.StartCoroutine(OnChances());
            }
        }
    }
    public override void PrepareShowAnim()
    {
        GUIAnimation.PrepareAnimation(go_anim);
    }
    public override IEnumerator PlayShowAnim()
    {
        // Grows from zero width and height, with z held at 1, up to full size; 8 is passed through
        // to GUIAnimation.PlayScale.
        yield return GUIAnimation.PlayScale(go_anim, new Vector3(0.0f, 0.0f, 1.0f), V3.one, 8);
    }
    public override IEnumerator PlayHideAnim()
    {
        // Reverse of the show animation, shrinking back to zero in x and y.
        yield return GUIAnimation.PlayScale(go_anim, V3.one, new Vector3(0.0f, 0.0f, 1.0f), 8);
    }
    /// <summary>
    /// One-shot: the inputEnabled guard lets only the first call close. isOpen is cleared before
    /// CloseIE runs, so a new Show is accepted while the close is still in progress.
    /// </summary>
    IEnumerator OnOk()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            isOpen = false;
            yield return GUI_2D.Instance.CloseIE(this);
        }
    }
    static bool isOpen = false;
    /// <summary>
    /// Plays the button sound and waits for the close to finish before opening the popup. If input
    /// is already off, OnOk does nothing, yet the popup still opens.
    /// </summary>
    public IEnumerator OnChances()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return OnOk();
        // ShowChances is passed to the popup as its action, with null in the following argument.
        GUI_2D.Instance.Show<GUI_OkCancelPopup>("Loot Boxes Information", "For details on what are the chances of the items, use the button below to visit our website.", new System.Action(ShowChances), null, "Show me!", "Cancel");
    }
    void ShowChances()
    {
        // Opening the chances page is left entirely to CGame.OpenChances.
        CGame.OpenChances();
    }
}
