/*
 * Weapon upgrade panel: it shows the selected weapon's evolve level, damage and reload levels, the
 * upgrade and evolve buttons and the prestige each would give. Update reads taps and starts
 * coroutines on GUI_2D.Instance. Damage and reload purchases go through two UpgradeLogic objects
 * whose success callbacks play effects, and Refresh then redraws. Evolving runs as a chain:
 * OnEvolve spends the requirement, OnEvolveSuccess raises the level and resets both upgrades, and
 * OnUpdateWeaponSuccess shows the evolve screen, awards prestige and sends a quest event. The base
 * inputEnabled flag is cleared during this chain and set again when it finishes or fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_Weapons_GunUpgrade : GUI_Weapons_MenuBase
{

	public GameObject go_anim_comp;
	
	[Header("Upgrade Component")]
	public GUI_BuyButton btnUpgradeDamage;
	public GUI_BuyButton btnUpgradeReload;
	public List<ZZSprite> damageSprites;
	public TextMesh damageValue;
	public TextMesh damageVipValue;
	public List<ZZSprite> reloadSprites;
	public TextMesh reloadValue;
	public TextMesh reloadVipValue;
	public Transform buttonHighlightDamage;
	public Transform buttonHighlightReload;

	public GameObject go_upgradeDamageVFX;
	public GameObject go_upgradeReloadVFX;
	
	[Header("Evolve")]
	public TextMesh lblLevel1;
	public GUI_BuyButton btnEvolve;
	public GameObject goEvolveLocked;
	public GameObject goEvolveDisabled;
	public GameObject goEvolveDisabledBG;
	public GameObject goEvolveDisabledAnim;
	public Transform btnCloseEvolveDisabled;
	public GameObject goEvolveButtonHighLight;


	[Header("Prestige")]
	public TextMesh lblPrestigeGainDamageUpgrade;
	public TextMesh lblPrestigeGainReloadUpgrade;
	public TextMesh lblPrestigeGainEvolve;

	/// <summary>
	/// Fetched per upgrade type in Awake, where their success callbacks are pointed back at this
	/// panel.
	/// </summary>
	private GUI_Upgrade_Component.UpgradeLogic damageLogic;
	private GUI_Upgrade_Component.UpgradeLogic reloadLogic;	

	/// <summary>
	/// Tapping again while an upgrade coroutine is still yielding starts a second coroutine, and
	/// this flag makes that second one do nothing.
	/// </summary>
	private bool isUpgrageDamageInProgress = false;	
	private bool isUpgrageReloadInProgress = false;
    void Awake()
	{
        // The evolve-disabled popup starts hidden, and OnEvolve shows it only while the evolve
        // lock is on.
        goEvolveDisabled.gameObject.SetActive(false);

        damageLogic 				= GUI_Upgrade_Component.UpgradeLogic.Get(GUI_Upgrade_Component.eUpgradeType.weapon_damage);
        reloadLogic 				= GUI_Upgrade_Component.UpgradeLogic.Get(GUI_Upgrade_Component.eUpgradeType.weapon_reload);        
        damageLogic.OnUpgradeSuccessCallback 	= OnDamageUpgradeSuccess;
        reloadLogic.OnUpgradeSuccessCallback 	= OnReloadUpgradeSuccess;

        CheckRequirement();
        Refresh();		
	}
	
	void Update()
	{
       // Nothing starts while inputEnabled is false; the close button matches tappedUpObject, not
       // tappedObject like the others.
       if(GUI_2D.Instance.tappedObject != null && inputEnabled)
		{
            if(GUI_2D.Instance.tappedObject == btnUpgradeDamage.btn) 
            {
                // The coroutine runs on GUI_2D.Instance, so it is not tied to this panel's
                // GameObject staying active.
                GUI_2D.Instance.StartCoroutine(OnUpgradeDamage());
            } 
            else if(GUI_2D.Instance.tappedObject == btnUpgradeReload.btn) 
            {
                GUI_2D.Instance.StartCoroutine(OnUpgradeReload());
            }
            else if(GUI_2D.Instance.tappedObject == btnEvolve.btn)
			    GUI_2D.Instance.StartCoroutine(OnEvolve());
            else if(GUI_2D.Instance.tappedUpObject == btnCloseEvolveDisabled)
                GUI_2D.Instance.StartCoroutine(OnCloseWeaponEvolveDisabled());
		}
	}	
	
	void OnDisable()
	{
		HideRequirementWarning();
	}
	
	/// <summary>
	/// The effect objects are switched off so the next PlayUpgrade call starts them fresh.
	/// </summary>
	public override void OnReactivate()
	{
		go_upgradeDamageVFX.SetActive(false);
		go_upgradeReloadVFX.SetActive(false);
	}
		
	public override void Refresh()
	{
        damageLogic.whichAmmoPatch = eItemID.none;
        reloadLogic.whichAmmoPatch = eItemID.none;

        // A selected weapon ID of 0 is replaced by 2001 before the weapon is read.
        if(User.Me.SelectedWeapon == 0)
            User.Me.SelectedWeapon = 2001;
        
        CheckRequirement();
        
        DWeapon wsd =  User.Me.Weapon;
        // Without weapon data, the labels and buttons keep whatever they showed before.
        if(wsd == null || wsd.Data == null)
            return;

        int level = wsd.evolveLevel;
        // evolveLevel counts from zero, so evolveLevel 0 is shown as level 1.
        lblLevel1.SetText(RC4.LocalizeFormatted("LBL_level", (level+1)), eFont.Font1);
		
        damageValue.SetText(""+wsd.Data.GetDamageUpgradeValue(wsd.evolveLevel, wsd.damageLevel), eFont.Font1);
        // The first damageLevel dots of five turn yellow, so damageLevel 2 gives two yellow and
        // three grey; damageSprites needs at least five entries.
        for(int i=0;i<5;i++)
            damageSprites[i].Set((i < wsd.damageLevel) ? ZZSpriteData.eZZSprite.Icon_Dot_Yellow : ZZSpriteData.eZZSprite.Icon_Dot_Grey);

        reloadValue.SetText(""+wsd.Data.GetCooldownUpgradeValue(wsd.evolveLevel, wsd.reloadLevel), eFont.Font1);
        for(int i=0;i<5;i++)
            reloadSprites[i].Set((i < wsd.reloadLevel) ? ZZSpriteData.eZZSprite.Icon_Dot_Yellow : ZZSpriteData.eZZSprite.Icon_Dot_Grey);


        GUI_Upgrade_Component.UpgradeProperties upgradeProp = null;
        
        //Damage
		if(damageLogic != null)
		{
		    upgradeProp = damageLogic.GetProperties();
		    // The upgrade button is hidden when there are no properties or the upgrade is maxed.
		    if(upgradeProp != null && !upgradeProp.IsMaxed())
		    {
		        btnUpgradeDamage.Refresh(string.Format("{0}", upgradeProp.upgradeValue), upgradeProp.upgradeRequirement, false);
                btnUpgradeDamage.gameObject.SetActive(true);
		    }
            else
            {
                btnUpgradeDamage.gameObject.SetActive(false);
            }
		}
        
        
        //Reload
        if(reloadLogic != null)
        {
            upgradeProp = reloadLogic.GetProperties();
            if(upgradeProp != null && !upgradeProp.IsMaxed())
            {
                btnUpgradeReload.Refresh(string.Format("{0}", upgradeProp.upgradeValue), upgradeProp.upgradeRequirement, false);
                btnUpgradeReload.gameObject.SetActive(true);
            }
            else
            {
                btnUpgradeReload.gameObject.SetActive(false);
            }
        }

		// By default the lock is shown with the highlight off; it is lifted only when both levels
		// are at the last index of their value lists for this evolve level, e.g. damageLevel 4 of
		// 5 values.
		goEvolveLocked.SetActive(true);
        btnEvolve.gameObject.SetActive(true);
		goEvolveButtonHighLight.SetActive(false);
        if(wsd.Data.IsEvolveEnabled(wsd.evolveLevel))
        {
            if(wsd.damageLevel == (wsd.Data.GetDamageUpgradeValues(wsd.evolveLevel).Count-1) 
               && wsd.reloadLevel == (wsd.Data.GetCooldownUpgradeValues(wsd.evolveLevel).Count-1))
            {
                goEvolveLocked.SetActive(false);
				goEvolveButtonHighLight.SetActive(true);
				
				
			}

			// The cost is shown even while the lock is still on.
			DReward req = wsd.Data.GetEvolveRequirement(wsd.evolveLevel);			
			btnEvolve.Refresh(null, req, false);	
        }
        else
        {
            // If evolving is not enabled at this level, both the button and its lock are hidden.
            goEvolveLocked.SetActive(false);
			btnEvolve.gameObject.SetActive(false);
        }

        // The upgrade labels show the prestige for the next level (current level + 1), and the
        // evolve label shows it for the current evolve level.
        lblPrestigeGainDamageUpgrade.SetText("+"+Util.FormatCash(wsd.Data.GetDamageUpgradePrestigePoint(wsd.evolveLevel, wsd.damageLevel+1), false), eFont.Font1);
        lblPrestigeGainReloadUpgrade.SetText("+"+Util.FormatCash(wsd.Data.GetCooldownUpgradePrestigePoint(wsd.evolveLevel, wsd.reloadLevel+1), false), eFont.Font1);        
        lblPrestigeGainEvolve.SetText("+"+Util.FormatCash(wsd.Data.GetEvolvePrestigePoint(wsd.evolveLevel), false), eFont.Font1);        
    }

    void CheckRequirement()
    {
    }
    
    void HideRequirementWarning()
    {
        // The null checks let OnDisable run when the highlights are unassigned.
        if(buttonHighlightDamage != null)
            buttonHighlightDamage.gameObject.SetActive(false);

        if(buttonHighlightReload != null)
            buttonHighlightReload.gameObject.SetActive(false);
    }

	/// <summary>
	/// Closes the highlight menu, waits for the purchase, then redraws; success effects come
	/// through the callback set in Awake.
	/// </summary>
	IEnumerator OnUpgradeDamage()
	{
        if(!isUpgrageDamageInProgress)
        {
            isUpgrageDamageInProgress = true;

            if(damageLogic != null)
            {            
                yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
                
                yield return damageLogic.Upgrade();
                
                Refresh();
            }
		    
            CheckRequirement();
			
            isUpgrageDamageInProgress = false;
        }
	}	
    
    private void OnDamageUpgradeSuccess()
    {
        // Runs on this component, unlike the tap coroutines that run on GUI_2D.
        StartCoroutine(btnUpgradeDamage.PlayBuyFx());
        PlayUpgradeDamageVFX();
    }

	IEnumerator OnUpgradeReload()
	{
        if(!isUpgrageReloadInProgress)
        {
            isUpgrageReloadInProgress = true;

            if(reloadLogic != null)
            {            
                yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
                
                yield return reloadLogic.Upgrade();
                
                Refresh();
            }
            
            CheckRequirement();

            isUpgrageReloadInProgress = false;
        }
	}	
    
    private void OnReloadUpgradeSuccess()
    {
        StartCoroutine(btnUpgradeReload.PlayBuyFx());
        PlayUpgradeReloadVFX();
    }
	
	public void PlayUpgradeDamageVFX()
	{		
        // Turning the object off and on restarts the effect even if it is still playing from an
        // earlier upgrade.
        go_upgradeDamageVFX.SetActive(false);
        go_upgradeDamageVFX.SetActive(true);
	}
		
	public void PlayUpgradeReloadVFX()
	{		
        go_upgradeReloadVFX.SetActive(false);
        go_upgradeReloadVFX.SetActive(true);
	}
		
	public IEnumerator OnEvolve()
	{
		if(inputEnabled == false)
			yield break;
        
        // goEvolveLocked, set by Refresh, decides between the explanatory popup and a real
        // purchase.
        if(goEvolveLocked.activeSelf)
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            yield return GUI_2D.Instance.ShowPopupAnim(goEvolveDisabled, goEvolveDisabledAnim, goEvolveDisabledBG);
        }
        else
        {
            DWeapon wsd =  User.Me.Weapon;
            if(wsd == null || wsd.Data == null)
                yield break;
            
            // Input is blocked before the first wait so that taps during the purchase are ignored.
            inputEnabled = false;
            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();

            DReward req = wsd.Data.GetEvolveRequirement(wsd.evolveLevel);

            if(req != null)
            {
                if(User.Me.Inventory.HasEnoughResources(req))
                {
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                    yield return GUI_2D.Instance.ShowIE<GUI_Validating>();

                    // OnEvolveSuccess reads p[0] as WeaponDatas and p[1] as DWeapon, so the last
                    // two arguments must stay in this order.
                    User.Me.Inventory.ConsumeItem(req, OnEvolveSuccess, OnEvolveFailed, "Evolve weapon - "+wsd.Data.Name()+"", wsd.Data, wsd);
                }
                else
                {
					SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                    // Input is enabled again before the shortage warning is shown.
                    inputEnabled = true;
                    yield return GUI_2D.Instance.ShowWarining(req);
                }
            }
            else
            {
                inputEnabled = true;
            }
        }
	}

	/// <summary>
	/// Stops if a further level would exceed GetEvolveLevels, e.g. evolveLevel 2 of 2 (2+1 &gt; 2);
	/// otherwise it raises the level, resets both upgrades to 0 and sends the updated weapon.
	/// </summary>
	IEnumerator OnEvolveSuccess(params object[] p)
	{
		WeaponDatas wd = (WeaponDatas)p[0];
		DWeapon wsd = (DWeapon)p[1];
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
		
		if(wsd.evolveLevel+1 > wd.GetEvolveLevels())
			yield break;
		
		wsd.evolveLevel = wsd.evolveLevel+1;
		wsd.reloadLevel = 0;
		wsd.damageLevel = 0;
        // wd, wsd and the new evolve level come back as p[0], p[1] and p[2] in
        // OnUpdateWeaponSuccess.
        User.Me.Inventory.UpdateWeapon(new DReward(new Dictionary<DItem, int>() { {wsd, 1} }), OnUpdateWeaponSuccess, OnUpdateWeaponFailed, wd, wsd, wsd.evolveLevel);
	}
	
	public IEnumerator OnUpdateWeaponSuccess(params object[] p)
	{
		WeaponDatas wd = (WeaponDatas)p[0];
		DWeapon wsd = (DWeapon)p[1];
		int level = (int)p[2];

        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
		// The evolve screen and the prestige award both use the level just left: going from 0 to 1
		// passes 0 and awards GetEvolvePrestigePoint(0), the value Refresh showed before the
		// evolve.
		yield return GUI_2D.Instance.ShowIE<GUI_Evolve_Weapon>(wd.partID, wd.partID, level-1);

		if (wd != null) {

			User.AddPrestigePoint (
				wd.GetEvolvePrestigePoint (wsd.evolveLevel - 1),
				eRewardType.WeaponEvolve);
		}

		// Only the minigun, shotgun and rifle collections send a quest event; other collections
		// send none.
		switch (wd.collection) {
		
		case eWeaponCollection.minigun:
			QuestSystem.OnEvent (Mission.eType.EvolveMinigun, 1, true);
			break;
		case eWeaponCollection.shotgun:
			QuestSystem.OnEvent (Mission.eType.EvolveShotgun, 1, true);
			break;
		case eWeaponCollection.rifle:
			QuestSystem.OnEvent (Mission.eType.EvolveRifle, 1, true);
			break;
		
		}
        
		// Input returns only after the screen, the prestige and the quest event have been handled.
		inputEnabled = true;
	}

	public void OnUpdateWeaponFailed(string error)
	{
        // Failures enable input again and close the validating screen from GUI_2D's coroutine
        // runner.
        inputEnabled = true;
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
    }
    
	private void OnEvolveFailed(string error)
	{
        inputEnabled = true;
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
	}	
		
    /// <summary>
    /// Plays the close sound, then hides the popup shown by OnEvolve.
    /// </summary>
    IEnumerator OnCloseWeaponEvolveDisabled() 
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
        yield return GUI_2D.Instance.HidePopupAnim(goEvolveDisabled, goEvolveDisabledAnim, goEvolveDisabledBG);
    }
}
