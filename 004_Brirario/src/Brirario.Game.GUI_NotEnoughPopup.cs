/*
 * Shows a popup telling the player they are short of some amount of one item, and offers ways to
 * get it. Show reads the item and the missing amount and hides every option template. InitObjects
 * then clones up to five option rows in a fixed priority order, and Refresh writes the amount
 * label and prices the shortfall in gold. The instant-buy path runs OnBuyInstant, then the consume
 * and reward callbacks, and ends in OnClose; buyEnabled and inputEnabled stop repeated taps from
 * starting it twice. The Show coroutine keeps running until the popup is hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brirario.Game;
using Brirario.Game.Collections;
using Brirario.Game.Structs;
using UnityEngine;

public class GUI_NotEnoughPopup : GUI_Base
{
	public static bool ForceShowGameMode;

	public GameObject goAnim;

	public Transform btnClose;

	public GameObject goNeedComponent;

	public GameObject goBuyInstant;

	public GUI_BuyButton btnBuyInstant;

	[Header("Header")]
	public TextMesh lblNeedCount;

	public GUI_ItemDisplaySlot itemSlot;

	public GameObject goParent;

	[Header("Store")]
	public GUI_NotEnoughStore pGoStoreGold;

	public GUI_NotEnoughStore pGoStoreCoins;

	public GUI_NotEnoughChest pGoStoreChest;

	[Header("SpecialOffer")]
	public GUI_NotEnoughSpecialOffer pGoSpecialOffer;

	[Header("Forge")]
	public GUI_NotEnoughForge pGoForge;

	[Header("Story")]
	public GUI_NotEnoughStory pGoStory;

	[Header("Turret")]
	public GUI_NotEnoughGameMode pGoTurret;

	[Header("Challenge")]
	public GUI_NotEnoughGameMode pGoChallenge;

	[Header("Scavenge")]
	public GUI_NotEnoughGameMode pGoScavenge;

	[Header("Bounty")]
	public GUI_NotEnoughBounty pGoBounty;

	[Header("Video")]
	public GUI_NotEnoughVideo pGoVideoGold;

	public GUI_NotEnoughVideo pGoVideoCoins;

	private DItem item;

	[NonSerialized]
	public int needCount;

	[NonSerialized]
	public bool fromRevive;

	/// <summary>
	/// Set by InitObjects when it adds a chest row: true when the user holds none of that row's
	/// box. Show reads it to decide whether to start the mystery box tutorial.
	/// </summary>
	private bool hasMysterybox;

	/// <summary>
	/// Rows cloned by InitObjects. Their count doubles as the next row index and is the limit
	/// HasSpace checks.
	/// </summary>
	private List<GameObject> goObjects = new List<GameObject>();

	private DReward goldPrice;

	/// <summary>
	/// The item times needCount, rebuilt by every Refresh and granted after a successful instant
	/// buy.
	/// </summary>
	private DReward reward = new DReward();

	/// <summary>
	/// Cleared while an instant buy is in flight, so a second tap on the buy button does nothing
	/// until a callback sets it again.
	/// </summary>
	private bool buyEnabled = true;

	/// <summary>
	/// False until Refresh has priced the shortfall, because goldPrice starts null; afterwards it
	/// is true only when the first item of that price is above zero.
	/// </summary>
	private bool isInstantEnabled
	{
		get
		{
			if (goldPrice != null)
			{
				return goldPrice.GetFirstItem().Value > 0;
			}
			return false;
		}
	}

	/// <summary>
	/// values[0] is the item (a DItem or an eItemID), values[1] the amount missing, and the optional
	/// values[2] the fromRevive flag; a caller's coroutine put before them is not kept. Every option
	/// template is hidden first, because only instantiated copies should show.
	/// </summary>
	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		base.gameObject.SetActive(value: true);
		OnCloseAction = OnClose;
		inputEnabled = false;
		int first = values[0] is Delegate ? 1 : 0;
		item = values[first] as DItem ?? new DItem((eItemID)(int)values[first]);
		needCount = (int)values[first + 1];
		if (values.Length > first + 2)
		{
			fromRevive = (bool)values[first + 2];
		}
		pGoBounty.gameObject.SetActive(value: false);
		pGoChallenge.gameObject.SetActive(value: false);
		pGoForge.gameObject.SetActive(value: false);
		pGoScavenge.gameObject.SetActive(value: false);
		pGoStoreChest.gameObject.SetActive(value: false);
		pGoStoreCoins.gameObject.SetActive(value: false);
		pGoStoreGold.gameObject.SetActive(value: false);
		pGoTurret.gameObject.SetActive(value: false);
		pGoVideoCoins.gameObject.SetActive(value: false);
		pGoVideoGold.gameObject.SetActive(value: false);
		pGoStory.gameObject.SetActive(value: false);
		pGoSpecialOffer.gameObject.SetActive(value: false);
		// Worked out before InitObjects so that the tutorial check after the show animation knows
		// whether any mystery box rewards this item at all.
		bool isMysteryBoxDisabled = MysteryBoxDatas.GetMysteryBoxDatasByReward(new List<eItemID> { item.ItemID }).Count <= 0;
		InitObjects();
		Refresh();
		// When there is nothing to pay, the buy block is hidden and the need block is moved to x 0
		// so it sits alone in the middle.
		goBuyInstant.SetActive(isInstantEnabled);
		if (!isInstantEnabled)
		{
			Vector3 localPosition = goNeedComponent.transform.localPosition;
			localPosition.x = 0f;
			goNeedComponent.transform.localPosition = localPosition;
		}
		// The forge tutorial step runs only after the base show has finished.
		yield return base.Show();
		yield return MenuTutorial.ShowIE(MenuTutorial.eID.forge, 3);
		// The mystery box tutorial starts only if several things hold at once. No other tutorial
		// may be running and this one must not be finished. Some box must reward the item, and the
		// chest row must offer a box the user owns none of. The tutorial must be enabled for this
		// item. The store must be closed, or open on a tab other than index 0.
		if (User.Me.ActualTutorialId == MenuTutorial.eID.none && !User.Me.IsCompletedTutorial(MenuTutorial.eID.mysterybox) && !isMysteryBoxDisabled && hasMysterybox && MysteryBoxDatas.IsMysteryboxTutorialEnabled(item.ItemID) && (GUI_2D.Instance.Get<GUI_Store>() == null || GUI_2D.Instance.Get<GUI_Store>().GetManager.SelectedTabIdx != 0))
		{
			User.Me.ActualTutorialId = MenuTutorial.eID.mysterybox;
			MenuTutorial.ActualTutorialIdx = 0;
			MenuTutorial.Show(MenuTutorial.eID.mysterybox, 0);
		}
		// Yielding here until isShown turns false lets a caller that waits on Show resume only
		// after the popup closes.
		while (isShown)
		{
			yield return 0;
		}
	}

	protected override void Update()
	{
		base.Update();
		// Taps are ignored while inputEnabled is false. Show sets it false at the start, and
		// OnClose sets it false when closing.
		if (GUI_2D.Instance.tappedObject != null && inputEnabled)
		{
			if (GUI_2D.Instance.tappedObject == btnClose)
			{
				GUI_2D.Instance.StartCoroutine(OnCloseAction());
			}
			else if (GUI_2D.Instance.tappedObject == btnBuyInstant.btn)
			{
				GUI_2D.Instance.StartCoroutine(OnBuyInstant());
			}
		}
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
		yield return GUIAnimation.PlayHideAnim_BOTTOM(goAnim);
	}

	/// <summary>
	/// Rebuilds the option list from scratch: earlier clones are destroyed first, then candidates
	/// are tried in order. The order is special offer or flash sale, the gold or coin rows, forge,
	/// chest, scavenge, challenge, turret and bounty. HasSpace stops adding once five rows exist,
	/// so later options drop off first.
	/// </summary>
	private void InitObjects()
	{
		int slotIndex = 0;
		foreach (GameObject goObject in goObjects)
		{
			if (goObject != null)
			{
				UnityEngine.Object.Destroy(goObject.gameObject);
			}
		}
		goObjects.Clear();
		List<eItemID> rewardItems = new List<eItemID> { item.ItemID };
		List<eItemID> beforeTokens = GameDatas.GetBeforeTokens(item.ItemID);
		DateTime serverTime = ServerCommunication.Instance.GetServerTime();
		// A special offer row takes priority; the flash sale row below is added only when this
		// stays false.
		bool specialOfferAdded = false;
		if (GameDatas.USE_SPECIAL_OFFER)
		{
			DBundleSpecialOffer currentSpecialOffer = SpecialOfferDatas.GetCurrentSpecialOffer();
			if (currentSpecialOffer != null && currentSpecialOffer.Reward != null && currentSpecialOffer.Reward.Items != null && HasSpace())
			{
				GUI_NotEnoughSpecialOffer specialOffer = UnityEngine.Object.Instantiate(pGoSpecialOffer, goParent.transform);
				AddObject(specialOffer.gameObject, slotIndex);
				specialOffer.Init(item.ItemID, currentSpecialOffer);
				slotIndex++;
				specialOfferAdded = true;
			}
		}
		if (GameDatas.USE_FLASH_SALE)
		{
			DBundleTimeLimited currentFlashSaleBundle = FlashSaleManager.Instance.CurrentFlashSaleBundle;
			if (!specialOfferAdded && currentFlashSaleBundle != null && currentFlashSaleBundle.Reward != null && currentFlashSaleBundle.Reward.Items != null && HasSpace())
			{
				GUI_NotEnoughSpecialOffer flashSaleOffer = UnityEngine.Object.Instantiate(pGoSpecialOffer, goParent.transform);
				AddObject(flashSaleOffer.gameObject, slotIndex);
				flashSaleOffer.Init(item.ItemID, currentFlashSaleBundle, isFlashSaleOffer: true);
				slotIndex++;
			}
		}
		// Gold gets a store row and a gold video row. Coins get a story row, a store row and a
		// coin video row. Other items get none of these.
		if (item.ItemID == eItemID.gold)
		{
			if (HasSpace())
			{
				GUI_NotEnoughStore storeGold = UnityEngine.Object.Instantiate(pGoStoreGold, goParent.transform);
				AddObject(storeGold.gameObject, slotIndex);
				storeGold.Init(item.ItemID, needCount);
				slotIndex++;
			}
			if (HasSpace())
			{
				GUI_NotEnoughVideo videoGold = UnityEngine.Object.Instantiate(pGoVideoGold, goParent.transform);
				AddObject(videoGold.gameObject, slotIndex);
				videoGold.Init(item.ItemID, DVideo.eType.gold);
				slotIndex++;
			}
		}
		else if (item.ItemID == eItemID.coin)
		{
			if (HasSpace())
			{
				GUI_NotEnoughStory story = UnityEngine.Object.Instantiate(pGoStory, goParent.transform);
				AddObject(story.gameObject, slotIndex);
				story.Init(item.ItemID);
				slotIndex++;
			}
			if (HasSpace())
			{
				GUI_NotEnoughStore storeCoins = UnityEngine.Object.Instantiate(pGoStoreCoins, goParent.transform);
				AddObject(storeCoins.gameObject, slotIndex);
				storeCoins.Init(item.ItemID, needCount);
				slotIndex++;
			}
			if (HasSpace())
			{
				GUI_NotEnoughVideo videoCoins = UnityEngine.Object.Instantiate(pGoVideoCoins, goParent.transform);
				AddObject(videoCoins.gameObject, slotIndex);
				videoCoins.Init(item.ItemID, DVideo.eType.coin);
				slotIndex++;
			}
		}
		// A forge row is shown only when some forgeable recipe produces this item.
		IForgeableItem forgeableItem = ItemDatas.GetForgeableItemByToItem(item);
		if (forgeableItem != null && HasSpace())
		{
			GUI_NotEnoughForge forge = UnityEngine.Object.Instantiate(pGoForge, goParent.transform);
			AddObject(forge.gameObject, slotIndex);
			forge.Init(item.ItemID, forgeableItem);
			slotIndex++;
		}
		// Gold never gets a chest row. For other items one box is picked at random from those
		// available at the current server time.
		if (item.ItemID != eItemID.gold)
		{
			List<DMysteryBox> mysteryBoxes = MysteryBoxDatas.GetMysteryBoxDatasByReward(rewardItems);
			List<DMysteryBox> availableMysteryBoxes = new List<DMysteryBox>();
			if (mysteryBoxes != null)
			{
				foreach (DMysteryBox mysteryBox in mysteryBoxes)
				{
					if (mysteryBox.IsAvailable(serverTime))
					{
						availableMysteryBoxes.Add(mysteryBox);
					}
				}
			}
			if (availableMysteryBoxes.Count > 0 && HasSpace())
			{
				DMysteryBox selectedMysteryBox = availableMysteryBoxes[UnityEngine.Random.Range(0, availableMysteryBoxes.Count)];
				hasMysterybox = User.Me.Inventory.GetMysteryBoxCount(selectedMysteryBox.SpecialID) == 0;
				GUI_NotEnoughChest chest = UnityEngine.Object.Instantiate(pGoStoreChest, goParent.transform);
				AddObject(chest.gameObject, slotIndex);
				chest.Init(item.ItemID, selectedMysteryBox, needCount);
				slotIndex++;
			}
		}
		// Scavenge rows are offered only while the user has no explore timer entry.
		if (User.Me.GetTimerSaveData(eTimerType.explore) == null)
		{
			bool exploreAdded = false;
			List<GMExplore> exploreLevelsByReward = MissionSystem.GetAllExploreLevelByReward(rewardItems);
			List<GMExplore> exploreLevels = new List<GMExplore>();
			if (exploreLevelsByReward != null)
			{
				foreach (GMExplore exploreLevel in exploreLevelsByReward)
				{
					exploreLevels.Add(exploreLevel);
				}
			}
			if (exploreLevels.Count > 0 && HasSpace())
			{
				exploreAdded = true;
				GUI_NotEnoughGameMode scavenge = UnityEngine.Object.Instantiate(pGoScavenge, goParent.transform);
				AddObject(scavenge.gameObject, slotIndex);
				scavenge.Init(item.ItemID, exploreLevels[UnityEngine.Random.Range(0, exploreLevels.Count)]);
				slotIndex++;
			}
			// If no explore level rewards the item itself, levels rewarding the items returned by
			// GetBeforeTokens are tried instead. Challenge and turret rows below use the same
			// two-step fallback.
			if (!exploreAdded)
			{
				exploreLevelsByReward = MissionSystem.GetAllExploreLevelByReward(beforeTokens);
				exploreLevels.Clear();
				if (exploreLevelsByReward != null)
				{
					foreach (GMExplore exploreLevel in exploreLevelsByReward)
					{
						exploreLevels.Add(exploreLevel);
					}
				}
				if (exploreLevels.Count > 0 && HasSpace())
				{
					exploreAdded = true;
					GUI_NotEnoughGameMode scavenge = UnityEngine.Object.Instantiate(pGoScavenge, goParent.transform);
					AddObject(scavenge.gameObject, slotIndex);
					scavenge.Init(item.ItemID, exploreLevels[UnityEngine.Random.Range(0, exploreLevels.Count)]);
					slotIndex++;
				}
			}
		}
		// Challenge levels are picked the same way as explore levels: direct reward first, then
		// the GetBeforeTokens list, one level chosen at random.
		bool challengeAdded = false;
		List<GMChallenge> challengeLevelsByReward = MissionSystem.GetAllChallengeLevelByReward(rewardItems);
		List<GMChallenge> challengeLevels = new List<GMChallenge>();
		if (challengeLevelsByReward != null)
		{
			foreach (GMChallenge challengeLevel in challengeLevelsByReward)
			{
				challengeLevels.Add(challengeLevel);
			}
		}
		if (challengeLevels.Count > 0 && HasSpace())
		{
			challengeAdded = true;
			GUI_NotEnoughGameMode challenge = UnityEngine.Object.Instantiate(pGoChallenge, goParent.transform);
			AddObject(challenge.gameObject, slotIndex);
			challenge.Init(item.ItemID, challengeLevels[UnityEngine.Random.Range(0, challengeLevels.Count)]);
			slotIndex++;
		}
		if (!challengeAdded)
		{
			challengeLevelsByReward = MissionSystem.GetAllChallengeLevelByReward(beforeTokens);
			challengeLevels.Clear();
			if (challengeLevelsByReward != null)
			{
				foreach (GMChallenge challengeLevel in challengeLevelsByReward)
				{
					challengeLevels.Add(challengeLevel);
				}
			}
			if (challengeLevels.Count > 0 && HasSpace())
			{
				challengeAdded = true;
				GUI_NotEnoughGameMode challenge = UnityEngine.Object.Instantiate(pGoChallenge, goParent.transform);
				AddObject(challenge.gameObject, slotIndex);
				challenge.Init(item.ItemID, challengeLevels[UnityEngine.Random.Range(0, challengeLevels.Count)]);
				slotIndex++;
			}
		}
		bool turretAdded = false;
		List<GMTurret> turretLevelsByReward = MissionSystem.GetAllTurretLevelByReward(rewardItems);
		List<GMTurret> turretLevels = new List<GMTurret>();
		if (turretLevelsByReward != null)
		{
			foreach (GMTurret turretLevel in turretLevelsByReward)
			{
				turretLevels.Add(turretLevel);
			}
		}
		if (turretLevels.Count > 0 && HasSpace())
		{
			turretAdded = true;
			GUI_NotEnoughGameMode turret = UnityEngine.Object.Instantiate(pGoTurret, goParent.transform);
			AddObject(turret.gameObject, slotIndex);
			turret.Init(item.ItemID, turretLevels[UnityEngine.Random.Range(0, turretLevels.Count)]);
			slotIndex++;
		}
		if (!turretAdded)
		{
			turretLevelsByReward = MissionSystem.GetAllTurretLevelByReward(beforeTokens);
			turretLevels.Clear();
			if (turretLevelsByReward != null)
			{
				foreach (GMTurret turretLevel in turretLevelsByReward)
				{
					turretLevels.Add(turretLevel);
				}
			}
			if (turretLevels.Count > 0 && HasSpace())
			{
				turretAdded = true;
				GUI_NotEnoughGameMode turret = UnityEngine.Object.Instantiate(pGoTurret, goParent.transform);
				AddObject(turret.gameObject, slotIndex);
				turret.Init(item.ItemID, turretLevels[UnityEngine.Random.Range(0, turretLevels.Count)]);
				slotIndex++;
			}
		}
		// A bounty row needs bounties unlocked and at least one rewarding bounty available at
		// server time; one of them is picked at random.
		List<DBounty> bountiesByReward = BountySystem.GetBountiesByReward(rewardItems);
		List<DBounty> availableBounties = new List<DBounty>();
		if (bountiesByReward != null)
		{
			foreach (DBounty candidate in bountiesByReward)
			{
				if (candidate.IsAvailable(serverTime))
				{
					availableBounties.Add(candidate);
				}
			}
		}
		if (User.Me.IsBountyUnlocked() && availableBounties.Count > 0 && HasSpace())
		{
			DBounty bounty = availableBounties[UnityEngine.Random.Range(0, availableBounties.Count)];
			GUI_NotEnoughBounty bountyPanel = UnityEngine.Object.Instantiate(pGoBounty, goParent.transform);
			AddObject(bountyPanel.gameObject, slotIndex);
			bountyPanel.Init(item.ItemID, bounty);
			slotIndex++;
		}
	}

	/// <summary>
	/// Rows stack downward 55 units apart. Index 0 sits at y 0, and index 4, the last one HasSpace
	/// allows, sits at y -220.
	/// </summary>
	private void AddObject(GameObject go, int index)
	{
		go.SetActive(value: true);
		go.transform.localPosition = new Vector3(0f, -index * 55, -1f);
		goObjects.Add(go);
	}

	/// <summary>
	/// Caps the list at five rows, so options placed earlier in InitObjects win over later ones.
	/// </summary>
	private bool HasSpace()
	{
		return goObjects.Count < 5;
	}

	/// <summary>
	/// Adjusts the missing amount by a signed value, then reprices it and redraws the label through
	/// Refresh.
	/// </summary>
	public void AddNeedCount(int value)
	{
		needCount += value;
		Refresh();
	}

	/// <summary>
	/// Returns the first row carrying a GUI_NotEnoughForge component, or null when InitObjects
	/// added no forge row.
	/// </summary>
	public GUI_NotEnoughForge GetForge()
	{
		foreach (GameObject goObject in goObjects)
		{
			if (goObject != null && goObject.GetComponent<GUI_NotEnoughForge>() != null)
			{
				return goObject.GetComponent<GUI_NotEnoughForge>();
			}
		}
		return null;
	}

	/// <summary>
	/// Same lookup as GetForge for the chest row; null when no chest was added, which is always the
	/// case for gold.
	/// </summary>
	public GUI_NotEnoughChest GetMysteryBox()
	{
		foreach (GameObject goObject in goObjects)
		{
			if (goObject != null && goObject.GetComponent<GUI_NotEnoughChest>() != null)
			{
				return goObject.GetComponent<GUI_NotEnoughChest>();
			}
		}
		return null;
	}

	/// <summary>
	/// Redraws the label and reprices the shortfall. For example, needCount 1500 gives "+" followed
	/// by Util.FormatCash(1500), while zero or a negative count shows "0". The reward is then
	/// rebuilt as item times needCount and priced through GameDatas.GetGolrPrice.
	/// </summary>
	private void Refresh()
	{
		if (needCount > 0)
		{
			TextExtensions.SetText(lblNeedCount, "+" + Util.FormatCash(needCount), eFont.Font1, applyGlyphs: true, applyColors: true);
		}
		else
		{
			TextExtensions.SetText(lblNeedCount, "0", eFont.Font1, applyGlyphs: true, applyColors: true);
		}
		reward = new DReward();
		reward.AddItem(item, needCount);
		goldPrice = GameDatas.GetGolrPrice(reward);
		btnBuyInstant.Refresh(string.Empty, goldPrice);
		itemSlot.SetItem(item);
	}

	/// <summary>
	/// Does nothing while a purchase is pending or when the price is zero. Otherwise it closes the
	/// menu highlight, then either pays and shows the validating overlay or shows a warning about
	/// the missing gold.
	/// </summary>
	public IEnumerator OnBuyInstant()
	{
		if (buyEnabled && goldPrice.GetFirstItem().Value > 0)
		{
			yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
			if (User.Me.Inventory.HasEnoughResources(goldPrice))
			{
				buyEnabled = false;
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
				yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
				// Success continues in OnConsumeSuccess, which grants the reward. Failure goes to
				// OnConsumeFailed, which re-enables buying and leaves the popup open.
				User.Me.Inventory.ConsumeItem(goldPrice, OnConsumeSuccess, OnConsumeFailed, "Buy instant resource");
			}
			else
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
				yield return GUI_2D.Instance.ShowWarining(goldPrice);
			}
		}
	}

	/// <summary>
	/// Runs after the gold is taken: plays the button effect, then asks the inventory to add the
	/// shortfall reward, with OnBuySuccess and OnBuyFailed as callbacks.
	/// </summary>
	private IEnumerator OnConsumeSuccess(params object[] p)
	{
		yield return btnBuyInstant.PlayBuyFx();
		User.Me.Inventory.AddReward(reward, 0, 0, OnBuySuccess, OnBuyFailed, eRewardType.InstantBuy);
		buyEnabled = true;
	}

	private void OnConsumeFailed(string error)
	{
		buyEnabled = true;
		GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
	}

	/// <summary>
	/// Closes the validating overlay and then the popup, through OnCloseAction, which Show set to
	/// OnClose.
	/// </summary>
	private IEnumerator OnBuySuccess(params object[] p)
	{
		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
		buyEnabled = true;
		yield return OnCloseAction();
	}

	/// <summary>
	/// Re-enables buying and closes the validating overlay; the popup stays open.
	/// </summary>
	private void OnBuyFailed(string error)
	{
		buyEnabled = true;
		GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
	}

	private IEnumerator OnClose()
	{
		// Clearing inputEnabled first makes a second close request, from a tap or from
		// OnBuySuccess, return at once.
		if (!inputEnabled)
		{
			yield break;
		}
		inputEnabled = false;
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
		yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
		yield return GUI_2D.Instance.CloseIE<GUI_NotEnoughPopup>();
		// The custom action runs only when nothing is still missing, that is when needCount is
		// zero or less.
		if (needCount <= 0 && OnCustomAction != null)
		{
			GUI_2D.Instance.StartCoroutine(OnCustomAction());
		}
	}
}
