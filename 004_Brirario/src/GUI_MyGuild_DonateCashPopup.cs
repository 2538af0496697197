using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_MyGuild_DonateCashPopup : GUI_Base {

    public GameObject go_anim;

    public Transform btn_close;
    public Transform btn_enter_amount;
    public Transform btn_transfer;

    public ZZSprite zz_item_icon;
    public TextMesh lbl_item_amount;
    public GuildFlag guildFlag1;
    public GuildFlag guildFlag2;

    public GUI_Slider slider_ItemAmount;

    private DItem item;
    private int amount = 1;
    private int lastAmount;

    private TouchScreenKeyboard tskb;

    public override IEnumerator Show(params object[] values) {

        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
        gameObject.SetActive(true);

        OnCloseAction = OnClose;

        item = (DItem)values[0];
        amount = 1;
        lastAmount = 0;

        int maxGuildCash = GuildManager.GetCashLimit();
        int guildCash = User.Me.guildData.Inventory.Get(eItemID.coin);
        int min = 1;
        int max = Mathf.Min(maxGuildCash - guildCash, User.Me.Inventory.Get(eItemID.coin));
        if (guildCash >= maxGuildCash) {
            max = min = 0;
        }
        slider_ItemAmount.SetMinValue(min);
        slider_ItemAmount.SetMaxValue(max);
        slider_ItemAmount.SetPrefix("x");
        slider_ItemAmount.SetPostfix(string.Empty);

        guildFlag1.SetFlag(User.Me.guildData.logo);
        guildFlag2.SetFlag(User.Me.guildData.logo);

        Refresh();
        
        yield return base.Show();

        while (isShown) {
            yield return 0;
        }
    }

    protected override void Update() {
        base.Update();
        if (GUI_2D.Instance.tappedObject != null && inputEnabled) {
            if (GUI_2D.Instance.tappedObject == btn_close) {
                GUI_2D.Instance.StartCoroutine(OnCloseAction());
            } else if (GUI_2D.Instance.tappedObject == btn_transfer) {
                GUI_2D.Instance.StartCoroutine(OnDonate());
            } else if (GUI_2D.Instance.tappedObject == btn_enter_amount) {
                GUI_2D.Instance.StartCoroutine(OnEnterAmount());
            }
        }
    }

    private void Refresh() {
        if (lastAmount != amount) {
            GUI_2D.Instance.SetRewardGUI(item, amount, zz_item_icon, lbl_item_amount);
            lastAmount = amount;
            slider_ItemAmount.SetValue(amount);
        }
    }

    #region View

    public override void PrepareShowAnim() {
        GUIAnimation.PrepareAnimation(go_anim);
    }

    public override IEnumerator PlayShowAnim() {
        yield return GUIAnimation.PlayShowAnim_TOP(go_anim);
    }

    public override IEnumerator PlayHideAnim() {
        yield return GUIAnimation.PlayHideAnim_TOP(go_anim);
    }

    #endregion

    #region Action

    public IEnumerator OnClose() {
        if (inputEnabled) {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
            yield return GUI_2D.Instance.CloseIE<GUI_MyGuild_DonateCashPopup>();
        }
    }

    public IEnumerator OnDonate() {
        int amount = slider_ItemAmount.GetValueInt();
        if (amount > 0) {
            DReward price = new DReward();
            price.AddItem(new DItem(eItemID.coin), amount);
            if (User.Me.Inventory.HasEnoughResources(price)) {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
                User.Me.Inventory.DonateToGuild(User.Me.guildData.id, price, OnDonateFailed, OnDonateSuccess);
                Dictionary<string, object> data = new Dictionary<string, object>();
                data.Add("userID", User.Me.ID);
                data.Add("guildID", User.Me.guildData.id);
                data.Add("amount", price.ToString());
                Dictionary<string, object> a_data = data;
                PluginManager.analytics.TrackEvent(eEvent.GW_CashDonate, a_data, false);
                QuestSystem.OnEvent(Mission.eType.GW_DonateXCash, price.GetFirstItem().Value, true);
            }
            
        } else {
            yield return GUI_2D.Instance.CloseIE<GUI_MyGuild_DonateCashPopup>();
            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        }
    }

    private IEnumerator OnDonateSuccess(params object[] values) {
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return GUI_2D.Instance.CloseIE<GUI_MyGuild_DonateCashPopup>();
        if (GUI_2D.Instance.Get<GUI_MyGuild_StorePage>() != null) {
            GUI_2D.Instance.Get<GUI_MyGuild_StorePage>().Refresh();
        }
    }

    private void OnDonateFailed(string msg) {
        GUI_2D.Instance.StartCoroutine(OnDonateFailedIE());
    }

    private IEnumerator OnDonateFailedIE() {
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return GUI_2D.Instance.CloseIE<GUI_MyGuild_DonateCashPopup>();
    }

    private IEnumerator OnEnterAmount() {
#if !UNITY_EDITOR_WIN
        InputFixHandler.DisableTouchFix();
        yield return 0;
#endif
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        tskb = TouchScreenKeyboard.Open("", TouchScreenKeyboardType.ASCIICapable);
        while (tskb.active) {
            yield return 0;
        }
#if !UNITY_EDITOR_WIN
        InputFixHandler.EnableTouchFix();
#endif
        if (!tskb.wasCanceled) {
            int enteredValue = Mathf.Max(1, Util.Int_TryParse(tskb.text.Trim()));
            slider_ItemAmount.SetValue(enteredValue);
        }
    }
    #endregion
}
