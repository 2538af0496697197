/*
 * Runs the buy panel for the selected vehicle. Refresh fills in the unlock text, the regular price
 * and a gold price derived from it, the gift-only and IAP-only states, the prestige gain and the
 * hot-sale preview. The two purchase paths have the same shape: the buyEnabled flag blocks
 * re-entry, resources are checked, a validating popup is shown and ConsumeItem reports back
 * through a success or failure callback. On success a car timer based on server time is added,
 * analytics and a quest event are sent, and the garage reselects the vehicle with force, which
 * rebuilds the menu.
 */
using Brirario.Game.VehicleManaging;
using System.Collections;
using UnityEngine;

public class GUI_Garage_BuyCar : GUI_Garage_MenuBase
{
	public GameObject go_anim_comp;
	public GameObject go_availableCar;
	public GameObject go_lockedCar;
	[Space(10)]
	public GameObject goBuy;
	public GUI_BuyButton btn_buy;
	public GameObject goBuyGold;
	public GUI_BuyButton btn_buy_gold;
	public GameObject goOnlyGift;
	public GameObject goOnlyIAP;
	public TextMesh lbl_unlockInfo;

	[Header("Prestige")]
	public TextMesh lblFuelMinMax;
	public TextMesh lblArmorMinMax;
	public TextMesh lblPrestigeMinMax;
	public TextMesh lblPrestigeGainBuy;
	public TextMesh lblPrestigeGainBuyGold;

	[Header("Hot Sale")]
	public GameObject go_hotSale;
	public Transform btn_hotSale;
	public TextMesh lbl_hotSaleTimeLimit;
	public GameObject go_hotSaleCar;
	public MeshRenderer msh_hotSaleCar;

	private DReward goldPrice;
	/// <summary>
	/// Re-entry guard: cleared when a purchase starts and set again when resources are short and in
	/// each success and failure callback.
	/// </summary>
	private bool buyEnabled = true;
	private void Awake()
	{
		// Fills the panel as soon as the object is created.
		Refresh();
	}

	/// <summary>
	/// Hides the base Update without calling it; only the two buy buttons and the hot-sale button
	/// are matched here.
	/// </summary>
	private new void Update()
	{
		if (GUI_2D.Instance.tappedObject != null && inputEnabled)
		{
			if (GUI_2D.Instance.tappedObject == btn_buy.btn)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
				GUI_2D.Instance.StartCoroutine(OnBuy());
			}
			else if (GUI_2D.Instance.tappedObject == btn_buy_gold.btn)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
				GUI_2D.Instance.StartCoroutine(OnBuyGold());
			}
			else if (GUI_2D.Instance.tappedObject == btn_hotSale)
			{
				GUI_2D.Instance.StartCoroutine(OnHotSale());
			}
		}
	}

	private void OnDisable()
	{
	}

	public override void OnReactivate()
	{
	}

	public override void Refresh()
	{
		// get vehicle data
		DVehicle vehicle = User.Me.Inventory.GetVehicle(User.Me.SelectedVehicle);
		// With no vehicle or vehicle data, nothing is updated and the panel keeps its previous
		// values.
		if (vehicle == null || vehicle.Data == null)
		{
			return;
		}

		// if tier we are in suits vehicle tier, show car name
		TierData tierData = CGame.Instance.storage.GetTierData(vehicle.Data.tier);
		if (tierData != null)
		{
			//actually car may be unlocked but this text shows unlock stage

			if (vehicle.Data.requiredLevelId == 0)
			{
				lbl_unlockInfo.SetText(RC4.LocalizeFormatted("LBL_chapter_short", new object[] { (int)vehicle.Data.tier }), eFont.Font1);
			}
			else
			{
				lbl_unlockInfo.SetText(RC4.LocalizeFormatted("LBL_chapter_stage", new object[] { (int)vehicle.Data.tier, vehicle.Data.requiredLevelId }), eFont.Font1);
			}
		}

		// check station and buy button
		bool hasVehicle = User.Me.Inventory.HasVehicle(vehicle.VehicleID);
		// The buy area is shown only for a vehicle that is not owned; the locked view is always
		// hidden here.
		go_availableCar.SetActive(!hasVehicle);
		go_lockedCar.SetActive(false);

		btn_buy.Refresh(string.Empty, vehicle.Data.Requirement);

		// Derived from the regular requirement and kept for OnBuyGold.
		goldPrice = GameDatas.GetGolrPrice(vehicle.Data.Requirement);
		btn_buy_gold.Refresh(string.Empty, goldPrice);

		goOnlyGift.SetActive(vehicle.Data.isOnlyGift);
		goOnlyIAP.SetActive(vehicle.Data.isOnlyIAP);
		// Reads the activeSelf values set just above, so both buy groups hide when the vehicle is
		// gift-only or IAP-only; these lines must stay after those two.
		goBuy.SetActive(!goOnlyGift.activeSelf && !goOnlyIAP.activeSelf);
		goBuyGold.SetActive(!goOnlyGift.activeSelf && !goOnlyIAP.activeSelf);

		//refresh prestige
		lblPrestigeGainBuy.SetText("+" + Util.FormatCash(vehicle.Data.prestigePoint), eFont.Font1);
		lblPrestigeGainBuyGold.SetText("+" + Util.FormatCash(vehicle.Data.prestigePoint), eFont.Font1);

		RefreshHotSale();
	}

	public IEnumerator OnBuy()
	{
		// 1- fail check
		if (!buyEnabled)
		{
			yield break;
		}

		buyEnabled = false;
		yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
		// 2- price
		DVehicle vehicle = User.Me.Vehicle;
		DReward price = vehicle.Data.Requirement;

		// 3- have premium
		if (User.Me.Inventory.HasEnoughResources(price))
		{
			buyEnabled = false;

			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);

			yield return GUI_2D.Instance.ShowIE<GUI_Validating>();

			// The vehicle is passed as an extra argument and arrives as p[0] in OnBuySuccess.
			User.Me.Inventory.ConsumeItem(price, OnBuySuccess, OnBuyFailed, "Buy car: " + vehicle.VehicleID, vehicle);
		}
		else // set last popup name
		{
			buyEnabled = true;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			yield return GUI_2D.Instance.ShowWarining(price);
		}
	}

	private IEnumerator OnBuySuccess(params object[] p)
	{
		DVehicle vehicle = (DVehicle)p[0];

		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
		yield return btn_buy.PlayBuyFx();
		// Timer ends vehicle.Data.timer seconds after current server time, stored as ticks; e.g. a
		// timer of 3600 ends one hour from now.
		TimerSaveData tsd = new TimerSaveData(eTimerType.car, vehicle.VehicleID, 0, vehicle.Data.timer, (ServerCommunication.Instance.GetServerTime().AddSeconds(vehicle.Data.timer)).Ticks, true);
		User.Me.AddTimer(tsd, true);

		buyEnabled = true;

		//change car---------
		PluginManager.analytics.TrackEvent(eEvent.BuyNewCar
			, new System.Collections.Generic.Dictionary<string, object>()
			{
				{ "VehicleID", vehicle.VehicleID.ToString()},
				{ "Tier", ((int)User.LastSelectedTier).ToString()},
				{ "UserLevel", User.LastSelectedLevelId.ToString()},
				{ "Early", "false"}
			});

		QuestSystem.OnEvent(Mission.eType.BuyCar, 1);
		//--------------------

		yield return GUI_2D.Instance.Get<GUI_Garage>().SelectVehicle(vehicle.VehicleID, true);
	}

	private void OnBuyFailed(string error)
	{
		buyEnabled = true;
		// Only closes the popup and re-enables buying; no warning is shown.
		GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
	}

	/*****GOLD***********/
	public IEnumerator OnBuyGold()
	{
		// 1- fail check
		if (!buyEnabled)
		{
			yield break;
		}
		// A gold price of zero or less means no gold purchase; it returns before the guard is
		// cleared.
		if (goldPrice.GetFirstItem().Value <= 0)
		{
			yield break;
		}

		buyEnabled = false;
		yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
		// 2- price
		DVehicle vehicle = User.Me.Vehicle;
		DReward price = goldPrice;

		// 3- have premium
		if (User.Me.Inventory.HasEnoughResources(price))
		{
			buyEnabled = false;

			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);

			yield return GUI_2D.Instance.ShowIE<GUI_Validating>();

			// Same flow as OnBuy but paying goldPrice; the log reason marks it as an early
			// purchase.
			User.Me.Inventory.ConsumeItem(price, OnBuyGoldSuccess, OnBuyGoldFailed, "Buy car early: " + vehicle.VehicleID, vehicle);
		}
		else // set last popup name
		{
			buyEnabled = true;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			yield return GUI_2D.Instance.ShowWarining(price);
		}
	}

	private IEnumerator OnBuyGoldSuccess(params object[] p)
	{
		DVehicle vehicle = (DVehicle)p[0];

		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
		yield return btn_buy_gold.PlayBuyFx();
		// Same timer as the regular purchase, so buying with gold still starts the car timer.
		TimerSaveData tsd = new TimerSaveData(eTimerType.car, vehicle.VehicleID, 0, vehicle.Data.timer, (ServerCommunication.Instance.GetServerTime().AddSeconds(vehicle.Data.timer)).Ticks, true);
		User.Me.AddTimer(tsd, true);

		buyEnabled = true;

		//change car---------
		PluginManager.analytics.TrackEvent(eEvent.BuyNewCar
			, new System.Collections.Generic.Dictionary<string, object>()
			{
				{ "VehicleID", vehicle.VehicleID.ToString()},
				{ "Tier", ((int)User.LastSelectedTier).ToString()},
				{ "UserLevel", User.LastSelectedLevelId.ToString()},
				{ "Early", "true"}
			});

		QuestSystem.OnEvent(Mission.eType.BuyCar, 1);
		//--------------------

		yield return GUI_2D.Instance.Get<GUI_Garage>().SelectVehicle(vehicle.VehicleID, true);
	}

	private void OnBuyGoldFailed(string error)
	{
		buyEnabled = true;
		GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
	}/************************/

	IEnumerator OnHotSale()
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
		yield return HotSaleManager.Instance.ShowCurrentHotSale();
	}

	private void RefreshHotSale()
	{
		bool hotSaleCarAvailable = false;
		DBundle bundleData = null;
		DItem item = null;

		// A hot-sale car counts only when the hot-sale timer succeeded and its bundle holds a
		// vehicle item whose SpecialID is the selected vehicle.
		TimerSaveData tsd = HotSaleManager.Instance.TimerSaveData;
		if (tsd != null && tsd.isSuccessful)
		{
			bundleData = BundleDatas.GetBundleData(tsd.id);
			if (bundleData != null && (item = bundleData.GetItem(eItemID.vehicle)) != null)
			{
				hotSaleCarAvailable = (item.SpecialID == User.Me.SelectedVehicle);
			}
		}

		if (hotSaleCarAvailable && item != null)
		{
			GUI_2D.Instance.StartCoroutine(VehicleImageLoader.Load(item.SpecialID, bundleData.GetParts(item.SpecialID), 400, VehicleImageLoader.eVehicleSource.Bundle, OnVehicleImageLoaded, VehicleImageLoader.eCacheMode.OnlyDisk));
			// Reset after starting the image load, so the panel hides now and OnVehicleImageLoaded
			// shows it once the image arrives.
			hotSaleCarAvailable = false;
		}

		// SetActive is called only when the state actually changes.
		if (hotSaleCarAvailable != go_hotSale.activeSelf)
			go_hotSale.SetActive(hotSaleCarAvailable);
	}

	private void OnVehicleImageLoaded(Sprite sp)
	{
		// Switches the preview mesh to a transparent shader and applies the loaded sprite's
		// texture before showing the panel.
		msh_hotSaleCar.material.shader = Shader.Find("DorleVio/GUI/cgTransparentAlphablended");
		msh_hotSaleCar.material.mainTexture = sp.GetTextureRGB();

		if (!go_hotSale.activeSelf)
		{
			go_hotSale.gameObject.SetActive(true);
		}
	}
}
