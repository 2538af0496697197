using UnityEngine;
using System.Collections;

/// <summary>
/// Panel showing current weapon stats and an evolve button that starts a weapon timer.
/// </summary>
public class GUI_WeaponEvolve : MonoBehaviour
{
    public GameObject goAnim;
    public MeshRenderer mshWeapon1;
    public TextMesh lblName, lblLvl1, lblLvl2, lblDamage1, lblDamage2, lblReload1, lblReload2;
    public Transform btnClose;
    public GUI_BuyButton btnEvolve;

    TimerSaveData timerSaveData;

    #region Show and Hide
    public IEnumerator Show()
    {
        GUIAnimation.PrepareAnimation(goAnim);
        // Only x and y are reset; z is kept from the prepared animation.
        Vector3 pos = goAnim.transform.localPosition;
        pos.x = 0;
        pos.y = 0;
        goAnim.transform.localPosition = pos;

        if (GUI_2D.Instance.guiTopBar != null)
        {
            // The top bar shows weapon tokens while this panel is open; on Hide, the upgrade
            // tokens are added back.
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.guiTopBar.SetTokens(new DItem(eItemID.token_weapon_bronze)));
        }

        yield return GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayShowAnim_TOP(goAnim));
    }
    public IEnumerator Hide()
    {
        if (GUI_2D.Instance.guiTopBar != null)
        {
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.guiTopBar.SetTokens(new DItem(eItemID.token_weapon_bronze), new DItem(eItemID.token_weapon_upgrade_bronze)));
        }
        
        yield return GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayHideAnim_BOTTOM(goAnim));
        gameObject.SetActive(false);
    }
    #endregion
    #region Init
    public void Init(WeaponDatas wd)
    {
        lblName.SetText(wd.Name());

        var wSaveData = User.Me.Inventory.GetWeaponSaveData(wd.partID);
        GUI_2D.Instance.StartCoroutine(Brirario.Game.WeaponManaging.WeaponImageLoader.LoadImage(wd.partID, spr =>
        {
            mshWeapon1.material.mainTexture = spr.GetTextureRGB();
            mshWeapon1.material.SetTexture(ShProperties._Alpha, spr.GetTextureA());
        }));

        var level = 0;

        lblLvl1.SetText(RC4.LocalizeFormatted("LBL_level", level + 1));
        lblLvl2.SetText(RC4.LocalizeFormatted("LBL_level", level + 2));
        // The last entry of each upgrade list is used, meaning the fully upgraded value at the
        // current evolve level.
        lblDamage1.SetText(Util.FormatCash((int)wd.GetDamageUpgradeValue(wSaveData.evolveLevel, wd.GetDamageUpgradeValues(wSaveData.evolveLevel).Count - 1)));
        lblReload1.SetText(Util.FormatCash((int)wd.GetCooldownUpgradeValue(wSaveData.evolveLevel, wd.GetCooldownUpgradeValues(wSaveData.evolveLevel).Count - 1)));

        DReward reward;

        var rewardList = new System.Collections.Generic.Dictionary<DItem, int>();
        // The displayed cost is fixed at 2 gold weapon tokens, independent of the weapon.
        rewardList.Add(new DItem(eItemID.token_weapon_gold, 0), 2);
        reward = new DReward(rewardList);
        btnEvolve.Refresh(string.Empty, reward);
    }
    #endregion
    #region Update
    void Update()
    {
        if (GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btnClose)
            {
                GUI_2D.Instance.StartCoroutine(OnClose());
            }
            else if (GUI_2D.Instance.tappedObject == btnEvolve.btn)
            {
                GUI_2D.Instance.StartCoroutine(OnEvolve());
            }
        }
    }
    #endregion
    public void RefreshTimer()
    {
        timerSaveData = User.GetTimerSaveData(eTimerType.weapon);
    }
    #region Button Events
    IEnumerator OnClose()
    {
        yield return GUI_2D.Instance.StartCoroutine(Hide());
    }
    IEnumerator OnEvolve()
    {
        RefreshTimer();

        // Only one weapon timer can run at a time; if one exists, its progress is shown instead of
        // evolving.
        if (timerSaveData != null)
        {
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_TimerInProgress>(timerSaveData));
        }
        else
        {
            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_MenuHighlight>());

            var wdOld = WeaponDatas.GetDatas(User.SelectedWeapon);
            var wdNew = WeaponDatas.GetDatas(User.SelectedWeapon);
           
            if (wdOld != null && wdNew != null && wdNew.Requirement != null)
            {
                if (User.Me.Inventory.HasEnoughResources(wdNew.Requirement))
                {
                    if (GUI_2D.Instance.Get<GUI_Weapons>() != null)
                    {
                        GUI_2D.Instance.Get<GUI_Weapons>().onlyForceRefresh = true;
                    }

                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                    yield return GUI_2D.Instance.StartCoroutine(btnEvolve.PlayBuyFx());
                    
                    // Payment happens after the buy effect has played, so the effect runs even
                    // though the cost is taken afterwards.
                    User.Me.Inventory.ConsumeItem(wdNew.Requirement, null, null, "Not specified");
                    User.OnParamChanged();
                    // The end time is local now plus timer seconds, stored as DateTime ticks.
                    var tsd = new TimerSaveData(eTimerType.weapon, wdNew.partID, 0, wdNew.timer, System.DateTime.Now.AddSeconds(wdNew.timer).Ticks, true, wdOld.partID);
                    User.AddTimer(tsd);

                    if (GameDatas.USE_TIMER_FOR_WEAPON_BUY)
                    {
                        if (GUI_2D.Instance.Get<GUI_Weapons>() != null)
                        {
                            GUI_2D.Instance.Get<GUI_Weapons>().RefreshWeapon(false);
                        }
                    }

                    var data = new System.Collections.Generic.Dictionary<string, object>();
                    data.Add("WeaponID", wdNew.partID.ToString());
                    data.Add("Tier", ((int)User.LastSelectedTier).ToString());
                    data.Add("UserLevel", User.LastSelectedLevelId.ToString());
                    data.Add("Early", "false");
                    var a_data = data;
                    PluginManager.analytics.TrackEvent(eEvent.BuyNewWeapon, a_data);

                    // Only evolved tiers 02 and 03 raise quest events; other part types raise
                    // none.
                    switch ((ePartType)wdNew.partID)
                    {
                        case ePartType.weapon_minigun_02:
                        case ePartType.weapon_minigun_03:
                            QuestSystem.OnEvent(Mission.eType.EvolveMinigun);
                            break;

                        case ePartType.weapon_shotgun_02:
                        case ePartType.weapon_shotgun_03:
                            QuestSystem.OnEvent(Mission.eType.EvolveShotgun);
                            break;

                        case ePartType.weapon_rifle_02:
                        case ePartType.weapon_rifle_03:
                            QuestSystem.OnEvent(Mission.eType.EvolveRifle);
                            break;
                    }
                }
                else
                {
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                    yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowWarining(wdNew.Requirement));
                }
            }
        }
    }
    #endregion
}
