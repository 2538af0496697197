/*
 * Shows a popup when an energy pool is empty and offers three ways to refill it: spend gold (or
 * nothing, once SetFree has been called), watch a rewarded video, or buy the unlimited-energy
 * product. Show takes the game mode and the energy pool from its arguments, and Refresh then fills
 * in the price, icons and mode-specific titles. Update sends each tap to a coroutine run on the
 * shared GUI_2D instance and updates the countdown label every frame. A gold refill waits for an
 * asynchronous inventory call; when it succeeds, the popup refills the pool, closes the popup
 * stack and shows the refill as a reward.
 */
using System.Collections;
using System.Collections.Generic;
using Brirario.Game;
using Store;
using UnityEngine;

public class GUI_OutOfEnergy_Popup : GUI_Base
{
    public GameObject goAnim;
	
	[Header("Navigation")]
	public Transform btnClose;

	[Header("General")]
	public TextMesh lblTitle;

	public Transform goRefill;
	public Transform btnRefill;
	public Transform btnVideo;
	public TextMesh lblRefillPrice;

	public Transform btnIAP;
	public TextMesh lblIAPTitle;
	public TextMesh lblIAPPrice;
	public TextMesh lblTime;

	[Header("Icons")]
	public ZZSprite zzEnergyIcon;
	public ZZSprite zzEnergyIcon2;
	public ZZSprite zzEnergyIcon3;
	public ZZSprite zzEnergyIcon4;

	/// <summary>
	/// Set by Show from values[0]; Refresh reads its tier to choose the titles.
	/// </summary>
	private GameMode gameMode;

	/// <summary>
	/// Set by Show from values[1]; every refill path and the countdown label read this pool.
	/// </summary>
	private EnergySystem energy;

	/// <summary>
	/// Set only by SetFree and never cleared in this class; while it is true, Refresh forces
	/// goldPrice to 0.
	/// </summary>
	private bool isFree;

	/// <summary>
	/// Computed by Refresh; OnRefill branches on it, and 0 means a free refill with no inventory
	/// request.
	/// </summary>
	private int goldPrice;

	public GUI_OutOfEnergy_Popup()
	{
	}

	/// <summary>
	/// Expects values[0] to be a GameMode and values[1] an EnergySystem, and any other type makes
	/// the casts throw; Refresh runs before base.Show so the labels are filled before the show
	/// animation plays.
	/// </summary>
	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		gameObject.SetActive(true);
		// Routes the base class's close path through OnClose, so closing from outside also
		// disables input first.
		OnCloseAction = new dOnIEnumerator(OnClose);
		gameMode = (GameMode)values[0];
		energy = (EnergySystem)values[1];
		Refresh();
		yield return base.Show(values);

        // Start tutorial
        User.Me.ActualTutorialId = MenuTutorial.eID.outOfEnergy;
        MenuTutorial.Show(MenuTutorial.eID.outOfEnergy);
	}

	protected override void Update()
	{
		base.Update();
		// At most one button is handled per frame, and once OnClose clears inputEnabled, later
		// taps are ignored.
		if (inputEnabled && GUI_2D.Instance.tappedObject != null)
		{
			if (GUI_2D.Instance.tappedObject == btnClose)
			{
				GUI_2D.Instance.StartCoroutine(OnClose());
			}
			else if (GUI_2D.Instance.tappedObject == btnRefill)
			{
				GUI_2D.Instance.StartCoroutine(OnRefill());
			}
			else if (GUI_2D.Instance.tappedObject == btnVideo)
			{
				GUI_2D.Instance.StartCoroutine(OnVideoStart());
			}
			else if (GUI_2D.Instance.tappedObject == btnIAP)
			{
				GUI_2D.Instance.StartCoroutine(OnIAP());
			}
		}
		// The countdown keeps updating even while input is disabled.
		if (energy != null && lblTime != null)
		{
			lblTime.SetText(Util.GetFormattedTime3(energy.GetTimer(), true));
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void OnReactivate()
	{
		base.OnReactivate();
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
		yield return GUIAnimation.PlayHideAnim_TOP(goAnim);
	}

	private void Refresh()
	{
		// Unity's overloaded equality makes this == null true once the object has been destroyed,
		// so a late SetFree or video callback returns without touching destroyed labels.
		if (this == null || base.gameObject == null)
		{
			return;
		}

        // Reference comparison with the turret pool; when it matches, the titles use the turret
        // tier whatever gameMode.tier says.
        bool isTurret = (energy == User.Energy_Turret);
        goldPrice = (!isFree ? energy.RefillGoldPrice : 0);
        // For example, a price of 50 shows as formatted cash "50", while 0 (free or SetFree) shows
        // the localized free label.
        lblRefillPrice.SetText((goldPrice != 0 ? Util.FormatCash(goldPrice, false) : Localization.Localize("LBL_free")));
        // The "-" placeholder stays when the store returns no product for the unlimited ID.
        lblIAPPrice.SetText("-");

        IAPProduct product = PluginManager.iap.GetIAPProduct(energy.UnlimitedIAPID);
        if (product != null)
        {
            lblIAPPrice.SetText(product.formattedPrice);
        }

        zzEnergyIcon.Set(energy.Sprite);
        zzEnergyIcon2.Set(energy.Sprite);
        zzEnergyIcon3.Set(energy.Sprite);
        zzEnergyIcon4.Set(energy.Sprite);

        eTier tier = gameMode.tier;
        if (isTurret)
        {
            tier = eTier.gm_turret;
        }

        // Any tier not listed here falls back to the story titles.
        switch (tier)
        {
            case eTier.gm_challenge:
            {
                lblTitle.SetText(RC4.LocalizeFormatted("ENERGY_in_gamemode", RC4.Localize("MAINMENU_challenge")));
                lblIAPTitle.SetText(RC4.LocalizeFormatted("ENERGY_gamemode", RC4.Localize("MAINMENU_challenge")));
                break;
            }
            case eTier.gm_endurance:
            {
                lblTitle.SetText(RC4.LocalizeFormatted("ENERGY_in_gamemode", RC4.Localize("MAINMENU_dailyshowdown")));
                lblIAPTitle.SetText(RC4.LocalizeFormatted("ENERGY_gamemode", RC4.Localize("MAINMENU_dailyshowdown")));
                break;
            }
            case eTier.gm_pvp:
            {
                lblTitle.SetText(RC4.LocalizeFormatted("ENERGY_in_gamemode", RC4.Localize("PVP_arena")));
                lblIAPTitle.SetText(RC4.LocalizeFormatted("ENERGY_gamemode", RC4.Localize("PVP_arena")));
                break;
            }
            case eTier.gm_turret:
            {
                lblTitle.SetText(RC4.LocalizeFormatted("ENERGY_in_gamemode", RC4.Localize("MAINMENU_turret")));
                lblIAPTitle.SetText(RC4.LocalizeFormatted("ENERGY_gamemode", RC4.Localize("MAINMENU_turret")));
                break;
            }
            default:
            {
                lblTitle.SetText(RC4.LocalizeFormatted("ENERGY_in_gamemode", RC4.Localize("MAINMENU_story")));
                lblIAPTitle.SetText(RC4.LocalizeFormatted("ENERGY_gamemode", RC4.Localize("MAINMENU_story")));
                break;
            }
        }
	}

    public void SetFree()
    {
        isFree = true;
        Refresh();
    }

    /// <summary>
    /// inputEnabled doubles as a busy flag, so a second call while closing does nothing; the
    /// highlight overlay is closed before the popup itself.
    /// </summary>
    public IEnumerator OnClose()
    {
        if (inputEnabled) // Wait, if busy (sending a request)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
            yield return GUI_2D.Instance.CloseIE<GUI_OutOfEnergy_Popup>();
        }
        yield break;
    }

    IEnumerator OnRefill()
    {
        // A free refill skips both the validating popup and the inventory request and goes
        // straight to the success path.
        if (goldPrice == 0)
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
            yield return OnRefillSuccess(new object[] { });
        }
        else if (goldPrice <= User.Me.Inventory.Get(eItemID.gold))
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
            // The validating popup is shown before the request, and both the success and failure
            // callbacks close it.
            yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
            // Consumption is asynchronous: energy is refilled only inside OnRefillSuccess, and the
            // text label carries the energy type along with the request.
            User.Me.Inventory.ConsumeItem(new DReward(new Dictionary<DItem, int> { { new DItem(eItemID.gold), goldPrice } }), new ResponseMsg.dOnSuccess(OnRefillSuccess), OnRefilllFailed, "Refill Energy: " + energy.Type);
        }
        else
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            // Started on GUI_2D rather than yielded, so this coroutine ends at once while the
            // popup stays open.
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_NotEnoughPopup>(new DItem(eItemID.gold), goldPrice - User.Me.Inventory.Get(eItemID.gold)));
        }
        yield break;
    }

    /// <summary>
    /// The pool is refilled and the save is flagged before any UI closes; the validating popup,
    /// highlight and this popup then close in that order, after which the refill is shown as a
    /// reward.
    /// </summary>
    IEnumerator OnRefillSuccess(params object[] p)
    {
        energy.RefillEnergies();
        User.Me.Inventory.OnParamChanged();
        CGame.needToSaveUserData = true;
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return GUI_2D.Instance.CloseIE<GUI_OutOfEnergy_Popup>();

        DReward reward = new DReward();
        DItem item = new DItem(energy.RefillItemID, 0);
        // One unit of the pool's RefillItemID is added purely for display in the reward screen.
        reward.AddItem(item, 1);
        yield return GUI_2D.Instance.ShowReward(reward, true);

        // Complete tutorial
        MenuTutorial.Complete(MenuTutorial.eID.outOfEnergy);

        if (GUI_2D.Instance.guiTopBar != null)
        {
            // The top bar animation is started but not awaited.
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.guiTopBar.PlayEnergyRefill(energy.Type));
        }
    }

    /// <summary>
    /// Only the validating popup closes on failure; this popup and its input state stay unchanged,
    /// so the player can tap again.
    /// </summary>
    void OnRefilllFailed(string message)
    {
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
    }

    IEnumerator OnIAP()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        // Without a connection nothing else happens here; otherwise the bundle, IAP name and
        // flash-sale globals are set before the purchase starts, and this class handles no
        // purchase result.
        if (GUI_2D.Instance.CheckInternet(true))
        {
            CGame.LastBundleID = 0;
            yield return GUI_2D.Instance.ShowIE<GUI_PurchaseLoading>();
            IAPManager.LastIAPName = "energy";
            IAPManager.isFlashSale = false;
            PluginManager.iap.PurchaseProduct(energy.UnlimitedIAPID);
        }
        // Waits one frame before the coroutine ends.
        yield return 0;
    }

    IEnumerator OnVideoStart()
    {
        // Without a cached video, only the warning is shown and no callback is registered.
        if (PluginManager.ads.HasCachedRewardedVideo())
        {
            CGame.lastVideoAdLocation = "OutOfEnergyPopup";
            // The ad flow gets OnVideoEnded as its completion action, and that method reads this
            // instance's energy field.
            CGame.LastVideoAction = new dOnIEnumerator(OnVideoEnded);
            PluginManager.ads.ShowRewardedVideo();

            // The analytics event is sent as soon as the video is requested, not after it
            // finishes.
            Dictionary<string, object> props = new Dictionary<string, object>();
            props.Add("Placement", "Results_Cash");
            props.Add("LevelID", User.LastSelectedLevelId);
            props.Add("Tier", (int)User.LastSelectedTier);
            PluginManager.analytics.TrackEvent(eEvent.RewardedVideo, props);
        }
        else
        {
            yield return GUI_2D.Instance.ShowVideoWarning();
        }
    }

    /// <summary>
    /// Maps the pool type to its video configuration; an unknown type or a missing configuration
    /// ends without granting anything.
    /// </summary>
    IEnumerator OnVideoEnded()
    {
        DVideo video = null;
        switch (energy.Type)
        {
            case EnergySystem.eType.challenge:
                video = IAPDatas.GetVideo(DVideo.eType.energy_challenge);
                break;

            case EnergySystem.eType.endurance:
                video = IAPDatas.GetVideo(DVideo.eType.energy_endurance);
                break;

            case EnergySystem.eType.guild:
                video = IAPDatas.GetVideo(DVideo.eType.energy_guild);
                break;
            case EnergySystem.eType.pvp:
                video = IAPDatas.GetVideo(DVideo.eType.energy_pvp);
                break;
            case EnergySystem.eType.story:
                video = IAPDatas.GetVideo(DVideo.eType.energy_story);
                break;
            case EnergySystem.eType.turret:
                video = IAPDatas.GetVideo(DVideo.eType.energy_turret);
                break;

            default:
                yield break;
        }
        if (video == null)
        {
            yield break;
        }

        // The reward is granted asynchronously, and the video entry is passed as an extra
        // parameter to the success callback.
        User.Me.Inventory.AddReward(video.Reward, 0, 0, new ResponseMsg.dOnSuccess(OnVideoEndedSuccess), OnVideoEndedFailed, eRewardType.VideoReward, new object[] { video });
    }

    /// <summary>
    /// After the reward, the labels refresh and OnClose is started, which closes the highlight and
    /// the popup only if input is still enabled.
    /// </summary>
    IEnumerator OnVideoEndedSuccess(params object[] p)
    {
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        Refresh();
        GUI_2D.Instance.StartCoroutine(this.OnClose());
    }

    /// <summary>
    /// A failure closes only the validating popup and leaves this popup open.
    /// </summary>
    void OnVideoEndedFailed(string message)
    {
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
    }
}
