/*
 * Runs one loot-box tile in the store. Set reads the box's gold price, fills the labels and buy
 * buttons, then calls Refresh. Refresh shows the owned-box count and the sale timer, and picks
 * which bulk-buy buttons fit that price. Update rewrites the timer text every frame and, while the
 * store accepts input, sends a tapped button to an opening or flip coroutine. OnOpen grants a
 * tutorial reward, consumes owned boxes or charges gold, and passes a reward computed in advance
 * through ConsumeItem's callback to OnOpenSuccess. Turn flips the tile between its basic face and
 * an info face, whose item grid InitItems builds once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Store_MysteryBox_Pack : MonoBehaviour
{
    private const float ICON_DIST_X = 100f;
    private const float ICON_DIST_Y = 105f;

    public int SpecialID;
    private GameObject go;
    public TextMesh lbl_title;
    private TextMesh lblValueCash;
    private TextMesh lblValueGold;
    public TextMesh lbl_bonus;
    public TextMesh lbl_price;
    public GameObject go_badge;
    public TextMesh lbl_duration;
    public ZZSprite mshCrate;
    public TextMesh lbl_rewardCount;
    public GUI_BuyButton btnOpen;
    public TextMesh lblOpen1;
    public GUI_BuyButton btnOpen10;
    public TextMesh lblOpen10;
    public GUI_BuyButton btnOpen50;
    public TextMesh lblOpen50;
    public GUI_BuyButton btnOpen100;
    public TextMesh lblOpen100;
    public GUI_BuyButton btnOpen1000;
    public TextMesh lblOpen1000;
    public Transform btnOpenAll;
    public GameObject goHasFreeBox;
    public GameObject goDontHaveFreeBox;
    public TextMesh lblFreeBoxCount;
    [System.NonSerialized]
    public DMysteryBox mysteryBox;
    /// <summary>
    /// Gold cost of a single box, read from the box price in Set. Every bulk cost is this value
    /// times the box count.
    /// </summary>
    private int goldPrice;
    public GUI_ItemDisplaySlot itemSlot;
    public ZZSprite iconSprite;
    public GUI_ScrollList_Simple scrollList;
    [System.NonSerialized]
    public List<GameObject> goOtherMysterySlots = new List<GameObject>();
    public GameObject goCommon;
    public GameObject goBasic;
    public GameObject goInfo;
    /// <summary>
    /// True while the basic face is showing. Set uses it to pick the active face, and Turn updates
    /// it only after the flip animation ends.
    /// </summary>
    private bool isBasic = true;
    public GameObject goEffectLayer;
    public Transform btnInfo;
    public Transform btnInfoBack;
    public Transform btnChances;
    public GameObject go_rays1;
    public GameObject go_rays2;
    public GameObject go_rays3;
    private GUI_Store guiStore;
    private LiveOpsDatas liveOpsData;
    private string durationStr = string.Empty;
    private bool isItemsInited;
    /// <summary>
    /// Stays true for the whole of Turn, so taps on info buttons during the flip are ignored.
    /// </summary>
    private bool isTurning;
    /// <summary>
    /// Stays true from the start of OnOpen until success, failure or the not-enough-gold popup, so
    /// double taps cannot start a second purchase.
    /// </summary>
    private bool isopening;
    private static readonly Vector3 _showScale = V3.one;
    /// <summary>
    /// Zero X scale collapses a face horizontally, which makes Turn look like a card flip.
    /// </summary>
    private static readonly Vector3 _hideScale = new Vector3(0.0f, 1f, 1f);

    /// <summary>
    /// Set may be called again on the same tile. It rebinds the box, clears old slots and
    /// recomputes every price-dependent label and button before Refresh.
    /// </summary>
    public void Set(DMysteryBox mysteryBox, bool isActive, GUI_Store guiStore)
    {
        this.mysteryBox = mysteryBox;
        this.guiStore = guiStore;
        // The gold entry of the box price becomes goldPrice, which the rays, button costs, layout
        // and affordability checks all depend on.
        KeyValuePair<DItem, int> keyValuePair = mysteryBox.Price.GetItem(eItemID.gold);
        this.goldPrice = keyValuePair.Value;
        this.go = this.gameObject;
        if ((Object)this.lbl_title != (Object)null)
            this.lbl_title.SetText(mysteryBox.Name, eFont.Font1, true, true);
        if ((Object)this.go_badge != (Object)null)
            this.go_badge.SetActive(isActive);
        // Old slot objects are destroyed before the list is cleared, so none stay behind in the
        // scene after a rebind.
        if (this.goOtherMysterySlots != null)
        {
            using (List<GameObject>.Enumerator enumerator = this.goOtherMysterySlots.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    GameObject current = enumerator.Current;
                    Object.Destroy((Object)current.gameObject);
                }
            }
        }
        this.goOtherMysterySlots.Clear();
        if ((Object)this.mshCrate != (Object)null)
            this.mshCrate.Set(ItemDatasClient.GetSpriteData(mysteryBox, true));
        // The reward-count wording comes from the box itself, for example a single number or a
        // range.
        this.lbl_rewardCount.SetText(string.Format("You will get {0} of the following items:", (object)mysteryBox.GetRewardCountString()), eFont.Font1, true, true);
        this.lblOpen1.SetText(Localization.Localize("BUTTON_buy"), eFont.Font1, true, true);
        this.lblOpen10.SetText(string.Format(Localization.Localize("BUTTON_buy_x"), (object)10), eFont.Font1, true, true);
        this.lblOpen50.SetText(string.Format(Localization.Localize("BUTTON_buy_x"), (object)50), eFont.Font1, true, true);
        this.lblOpen100.SetText(string.Format(Localization.Localize("BUTTON_buy_x"), (object)100), eFont.Font1, true, true);
        this.lblOpen1000.SetText(string.Format(Localization.Localize("BUTTON_buy_x"), (object)1000), eFont.Font1, true, true);
        // Exactly one ray effect is active: under 10 gold picks rays1, 10 to 29 picks rays2, and
        // 30 or more picks rays3. For example, a price of 25 shows rays2.
        this.go_rays1.SetActive(this.goldPrice < 10);
        this.go_rays2.SetActive(this.goldPrice >= 10 && this.goldPrice < 30);
        this.go_rays3.SetActive(this.goldPrice >= 30);
        // Each buy button shows its total cost. For a price of 12, the buttons read 12, 120, 600,
        // 1200 and 12000 gold.
        DReward reward1 = new DReward();
        reward1.SetItemAmount(new DItem(eItemID.gold), this.goldPrice);
        this.btnOpen.Refresh((string)null, reward1, false);
        DReward reward2 = new DReward();
        reward2.SetItemAmount(new DItem(eItemID.gold), this.goldPrice * 50);
        this.btnOpen50.Refresh((string)null, reward2, false);
        DReward reward3 = new DReward();
        reward3.SetItemAmount(new DItem(eItemID.gold), this.goldPrice * 10);
        this.btnOpen10.Refresh((string)null, reward3, false);
        DReward reward4 = new DReward();
        reward4.SetItemAmount(new DItem(eItemID.gold), this.goldPrice * 100);
        this.btnOpen100.Refresh((string)null, reward4, false);
        DReward reward5 = new DReward();
        reward5.SetItemAmount(new DItem(eItemID.gold), this.goldPrice * 1000);
        this.btnOpen1000.Refresh((string)null, reward5, false);
        // Restores whichever face was last flipped to, so a rebound tile keeps its basic or info
        // state.
        this.goBasic.SetActive(this.isBasic);
        this.goInfo.SetActive(!this.isBasic);
        this.Refresh();
    }

    /// <summary>
    /// Used for a box that costs nothing. The price reads free, the bulk buttons are hidden, the
    /// single button moves to the centre at x = 0, and its cost is set to 0 gold. Refresh
    /// re-enables btnOpen10, so calling Refresh later brings that button back.
    /// </summary>
    public void SetFree()
    {
        if ((Object)this.lbl_price != (Object)null)
            this.lbl_price.SetText(RC4.Localize("LBL_free"), eFont.Font1, true, true);
        this.btnOpen10.gameObject.SetActive(false);
        this.btnOpen50.gameObject.SetActive(false);
        this.btnOpen100.gameObject.SetActive(false);
        this.btnOpen1000.gameObject.SetActive(false);
        Vector3 localPosition = this.btnOpen.transform.localPosition;
        localPosition.x = 0.0f;
        this.btnOpen.transform.localPosition = localPosition;
        DReward reward = new DReward();
        reward.SetItemAmount(new DItem(eItemID.gold), 0);
        this.btnOpen.Refresh((string)null, reward, false);
    }

    /// <summary>
    /// Builds the info-face grid once per tile. It collapses the box's entries into one slot per
    /// distinct item and remembers the smallest and largest amount seen for each item.
    /// </summary>
    private void InitItems()
    {
        if (this.isItemsInited)
            return;
        this.isItemsInited = true;
        // Maps each item to its amounts: x holds the minimum and y the maximum.
        Dictionary<DItem, Vector2> amountRanges = new Dictionary<DItem, Vector2>();
        bool changed = false;
        using (List<DMysteryItem>.Enumerator enumerator = this.mysteryBox.Items.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                DMysteryItem current = enumerator.Current;
                // Entries with zero or negative amounts are skipped and never reach the grid.
                if (current.Amount > 0)
                {
                    // A repeated item widens its stored range. For example, amounts 5, 2 and 9 for
                    // the same item give x = 2 and y = 9.
                    if (amountRanges.ContainsKey(current.Item))
                    {
                        changed = false;
                        Vector2 range = amountRanges[current.Item];
                        if ((double)current.Amount < (double)range.x)
                        {
                            range.x = (float)current.Amount;
                            changed = true;
                        }
                        if ((double)current.Amount > (double)range.y)
                        {
                            range.y = (float)current.Amount;
                            changed = true;
                        }
                        if (changed)
                            amountRanges[current.Item] = range;
                    }
                    else
                        amountRanges.Add(current.Item, new Vector2((float)current.Amount, (float)current.Amount));
                }
            }
        }
        Vector3 localPosition = this.itemSlot.transform.localPosition;
        int index = 0;
        List<DItem> list = new List<DItem>(amountRanges.Keys);
        // Sorts by descending item priority, so higher-priority items fill the top-left of the
        // grid first.
        list.Sort((a, b) => b.GetItemPriority().CompareTo(a.GetItemPriority()));
        foreach (DItem key in list)
        {
            // Null items and items with the none ID get no slot and do not advance the grid index.
            if (key != (DItem)null && key.ItemID != eItemID.none)
            {
                GUI_ItemDisplaySlot itemDisplaySlot = Object.Instantiate<GUI_ItemDisplaySlot>(this.itemSlot, this.scrollList.container);
                Vector2 range = amountRanges[key];
                // Only the minimum amount of the range is passed to the slot.
                itemDisplaySlot.SetItem(key, (int)range.x, false, true, false, true);
                // Three columns at x offsets -100, 0 and +100, with rows 105 apart going down. For
                // example, index 4 gives column 4 % 3 - 1 = 0 and row 1, which is offset (0,
                // -105).
                itemDisplaySlot.transform.localPosition = localPosition + new Vector3(100f * (float)(index % 3 - 1), 105f * (float)-(index / 3), 0.0f);
                ++index;
            }
        }
        // The scroll limit is total row height minus 340 and the template's y, never below zero.
        // With y = 0, 7 items give 3 rows, 315 - 340 = -25, so the limit is 0. Ten items give 4
        // rows and a limit of 80.
        this.scrollList.maxContainerPos = Mathf.Max(0.0f, Mathf.Ceil((float)index / 3f) * 105f - 340f - localPosition.y);
    }

    /// <summary>
    /// Re-reads live data: the lootbox live-ops entry for this box, the owned count, and button
    /// visibility based on goldPrice.
    /// </summary>
    public void Refresh()
    {
        this.liveOpsData = LiveOpsDatas.Get(LiveOpsDatas.eType.lootbox, this.mysteryBox.SpecialID);
        bool isActive = LiveOpsDatas.IsActiveNow(this.liveOpsData, ServerCommunication.Instance.GetServerTime());
        this.lbl_duration.gameObject.SetActive(isActive);
        // The timer shows only while the live-ops window is active at the server's current time.
        this.lbl_duration.SetText(LiveOpsDatas.GetDuration(this.liveOpsData, ServerCommunication.Instance.GetServerTime()), eFont.Font1, true, true);
        int boxCount = User.Me.Inventory.GetMysteryBoxCount(this.mysteryBox.SpecialID);
        // The owned-count text uses one colour argument when no boxes are owned and another when
        // some are.
        this.lblFreeBoxCount.SetText(Util.Colorize(RC4.Localize("LBL_you_have") + " " + Util.FormatCash(boxCount, false), boxCount <= 0 ? 6 : 3), eFont.Font1, true, true);
        this.goHasFreeBox.SetActive(boxCount > 0);
        this.goDontHaveFreeBox.SetActive(boxCount <= 0);
        // Three layouts. At 100 gold or more, only the 1x and 10x buttons show. From 10 to 99
        // gold, 1x, 10x, 50x and 100x show. Under 10 gold, 1x, 10x, 100x and 1000x show.
        if (this.goldPrice >= 100)
        {
            this.btnOpen.gameObject.SetActive(true);
            this.btnOpen10.gameObject.SetActive(true);
            this.btnOpen50.gameObject.SetActive(false);
            this.btnOpen100.gameObject.SetActive(false);
            this.btnOpen1000.gameObject.SetActive(false);
            // Moves the two remaining buttons to the midpoints of their column pairs, which fills
            // the space left by the hidden buttons.
            this.btnOpen.transform.position = (this.btnOpen.transform.position + this.btnOpen100.transform.position) / 2f;
            this.btnOpen10.transform.position = (this.btnOpen10.transform.position + this.btnOpen1000.transform.position) / 2f;
        }
        else if (this.goldPrice >= 10)
        {
            this.btnOpen.gameObject.SetActive(true);
            this.btnOpen10.gameObject.SetActive(true);
            this.btnOpen50.gameObject.SetActive(true);
            this.btnOpen100.gameObject.SetActive(true);
            this.btnOpen1000.gameObject.SetActive(false);
            // With the 1000x button hidden, the 100x button takes its slot.
            this.btnOpen100.transform.position = this.btnOpen1000.transform.position;
        }
        else
        {
            this.btnOpen.gameObject.SetActive(true);
            this.btnOpen10.gameObject.SetActive(true);
            this.btnOpen50.gameObject.SetActive(false);
            this.btnOpen100.gameObject.SetActive(true);
            this.btnOpen1000.gameObject.SetActive(true);
        }
        // The gold price label is hidden while owned boxes can be opened instead.
        if ((Object)this.lbl_price != (Object)null)
            this.lbl_price.gameObject.SetActive(boxCount <= 0);
    }

    /// <summary>
    /// Flips the tile. The shared layer and the current face shrink to zero width at the same time.
    /// The coroutine waits for the face, swaps the active faces, then grows the shared layer and
    /// the new face back to full scale.
    /// </summary>
    public IEnumerator Turn(bool toBasic)
    {
        if (!this.isTurning)
        {
            this.isTurning = true;
            // The item grid is built lazily on the first flip.
            this.InitItems();
            float speed = 6f;
            // Opening the info face always starts the item list scrolled to its top.
            if (!toBasic)
            {
                Vector3 localPosition = this.scrollList.container.localPosition;
                localPosition.y = this.scrollList.minContainerPos;
                this.scrollList.container.localPosition = localPosition;
            }
            // The effect layer shrinks only when leaving the basic face and grows back only when
            // returning to it, so it stays hidden while info is shown.
            if ((Object)this.goEffectLayer != (Object)null && !toBasic)
                this.StartCoroutine(GUIAnimation.PlayScale(this.goEffectLayer, GUI_Store_MysteryBox_Pack._showScale, GUI_Store_MysteryBox_Pack._hideScale, speed));
            this.StartCoroutine(GUIAnimation.PlayScale(this.goCommon, GUI_Store_MysteryBox_Pack._showScale, GUI_Store_MysteryBox_Pack._hideScale, speed));
            // Waits only on the face animation. The shared-layer animation runs alongside it at
            // the same speed.
            yield return (object)GUIAnimation.PlayScale(toBasic ? this.goInfo : this.goBasic, GUI_Store_MysteryBox_Pack._showScale, GUI_Store_MysteryBox_Pack._hideScale, speed);
            this.goBasic.SetActive(toBasic);
            this.goInfo.SetActive(!toBasic);
            if ((Object)this.goEffectLayer != (Object)null && toBasic)
                this.StartCoroutine(GUIAnimation.PlayScale(this.goEffectLayer, GUI_Store_MysteryBox_Pack._hideScale, GUI_Store_MysteryBox_Pack._showScale, speed));
            this.StartCoroutine(GUIAnimation.PlayScale(this.goCommon, GUI_Store_MysteryBox_Pack._hideScale, GUI_Store_MysteryBox_Pack._showScale, speed));
            yield return (object)GUIAnimation.PlayScale(toBasic ? this.goBasic : this.goInfo, GUI_Store_MysteryBox_Pack._hideScale, GUI_Store_MysteryBox_Pack._showScale, speed);
            // isBasic and the turning flag change only after both halves of the flip have
            // finished.
            this.isBasic = toBasic;
            this.isTurning = false;
        }
    }

    /// <summary>
    /// Refreshes the timer text every frame, then handles taps. Only the first matching button per
    /// frame is acted on.
    /// </summary>
    protected void Update()
    {
        if ((Object)this.lbl_duration != (Object)null)
        {
            // A tile without a bound box hides its timer instead of reading live-ops data.
            if (!((DItem)this.mysteryBox == (DItem)null))
            {
                this.durationStr = LiveOpsDatas.GetDuration(this.liveOpsData, ServerCommunication.Instance.GetServerTime());
                // An empty duration clears the label. Otherwise the duration is placed into the
                // localized "available for" text.
                if (this.durationStr != string.Empty)
                    this.lbl_duration.SetText(RC4.LocalizeFormatted("STORE_available_for", (object)this.durationStr), eFont.Font1, true, true);
                else
                    this.lbl_duration.SetText(string.Empty, eFont.Font1, true, true);
            }
            else
                this.lbl_duration.gameObject.SetActive(false);
        }
        // Taps are ignored until Set has supplied a store and while that store has input disabled.
        if ((Object)this.guiStore == (Object)null || !this.guiStore.inputEnabled)
            return;
        // Open coroutines run on the GUI_2D instance, so they are tied to that object's lifetime
        // rather than to this tile.
        if ((Object)GUI_2D.Instance.tappedObject == (Object)this.btnOpen.btn)
        {
            GUI_2D.Instance.StartCoroutine(this.OnOpen(1));
        }
        else
        {
            if ((Object)GUI_2D.Instance.tappedObject == (Object)this.btnOpen10.btn)
            {
                GUI_2D.Instance.StartCoroutine(this.OnOpenMore(10));
                return;
            }
            if ((Object)GUI_2D.Instance.tappedObject == (Object)this.btnOpen50.btn)
            {
                GUI_2D.Instance.StartCoroutine(this.OnOpenMore(50));
                return;
            }
            if ((Object)GUI_2D.Instance.tappedObject == (Object)this.btnOpen100.btn)
            {
                GUI_2D.Instance.StartCoroutine(this.OnOpenMore(100));
                return;
            }
            if ((Object)GUI_2D.Instance.tappedObject == (Object)this.btnOpen1000.btn)
            {
                GUI_2D.Instance.StartCoroutine(this.OnOpenMore(1000));
                return;
            }
            // Opens every box the user owns in one request. See OnOpenAll.
            if ((Object)GUI_2D.Instance.tappedObject == (Object)this.btnOpenAll)
            {
                GUI_2D.Instance.StartCoroutine(this.OnOpenAll());
                return;
            }
            if ((Object)GUI_2D.Instance.tappedObject == (Object)this.btnInfo)
            {
                GUI_2D.Instance.StartCoroutine(this.OnInfo());
                return;
            }
            if ((Object)GUI_2D.Instance.tappedObject == (Object)this.btnInfoBack)
            {
                GUI_2D.Instance.StartCoroutine(this.OnInfoBack());
                return;
            }
            if ((Object)GUI_2D.Instance.tappedObject == (Object)this.btnChances)
                GUI_2D.Instance.StartCoroutine(this.OnChances());
        }
    }

    /// <summary>
    /// Reads the owned count at tap time. When the user owns none, nothing happens.
    /// </summary>
    public IEnumerator OnOpenAll()
    {
        int qty = User.Me.Inventory.GetMysteryBoxCount(this.mysteryBox.SpecialID);
        if (qty > 0)
            yield return this.OnOpen(qty);
    }

    public IEnumerator OnOpenMore(int qty)
    {
        yield return this.OnOpen(qty);
    }

    /// <summary>
    /// Opens count boxes through one of three paths. The tutorial path grants the reward directly.
    /// The owned-boxes path consumes count boxes. The gold path charges goldPrice * count. Both
    /// consume paths pass their values to OnOpenSuccess in the order price, count, free flag,
    /// reward.
    /// </summary>
    public IEnumerator OnOpen(int count)
    {
        // Does nothing while another open is running or when there is no internet connection.
        if (!this.isopening && GUI_2D.Instance.CheckInternet(true))
        {
            this.isopening = true;
            // Store page refreshes are held off until the open finishes or fails.
            GUI_Store_LootboxPage.isRefreshEnabled = false;
            // During the mystery-box tutorial, the reward comes directly from GetReward, with no
            // consume call, no validating screen and a price of 0.
            if (!User.Me.IsCompletedTutorial(MenuTutorial.eID.mysterybox) && User.Me.ActualTutorialId == MenuTutorial.eID.mysterybox)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                yield return (object)this.OnOpenSuccess((object)0, (object)count, (object)true, (object)this.mysteryBox.GetReward(count, MenuTutorial.MysteryBoxTutorialReward));
            }
            else if (User.Me.Inventory.GetMysteryBoxCount(this.mysteryBox.SpecialID) > 0)
            {
                // The owned-boxes path takes priority over gold whenever the user has at least one
                // box.
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                yield return (object)GUI_2D.Instance.ShowIE<GUI_Validating>();
                // The consume request uses the box itself as the item, with count as the amount.
                DReward reward1 = new DReward();
                reward1.Items = new Dictionary<DItem, int>();
                reward1.Items.Add((DItem) this.mysteryBox, count);
                // The reward is rolled on the client before the server confirms the consume, then
                // carried to OnOpenSuccess through the params array.
                DReward reward2 = this.mysteryBox.GetReward(count, MenuTutorial.MysteryBoxTutorialReward);
                User.Me.Inventory.ConsumeItem((DReward) reward1, new ResponseMsg.dOnSuccess(this.OnOpenSuccess), new System.Action<string>(this.OnOpenFailed), "Open " + (object) count + " free lootbox", new object[4]
                {
                  (object) 0,
                  (object) count,
                  (object) true,
                  (object) reward2
                });
            }
            else if (User.Me.Inventory.Get(eItemID.gold) >= this.goldPrice * count)
            {
                // The gold path runs only if the user holds the full goldPrice * count.
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                yield return (object)GUI_2D.Instance.ShowIE<GUI_Validating>();
                DReward reward1 = new DReward();
                reward1.Items = new Dictionary<DItem, int>();
                reward1.Items.Add(new DItem(eItemID.gold), this.goldPrice * count);
                DReward reward2 = this.mysteryBox.GetReward(count, MenuTutorial.MysteryBoxTutorialReward);
                User.Me.Inventory.ConsumeItem((DReward) reward1, new ResponseMsg.dOnSuccess(this.OnOpenSuccess), new System.Action<string>(this.OnOpenFailed), "Open a loot box " + this.mysteryBox.Type.ToString(), new object[4]
                {
                  (object) (this.goldPrice * count),
                  (object) count,
                  (object) false,
                  (object) reward2
                });
            }
            else
            {
                // Not enough gold: refreshes are re-enabled right away, since no request is sent.
                GUI_Store_LootboxPage.isRefreshEnabled = true;
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                if ((Object)GUI_2D.Instance.Get<GUI_Store_LootboxPage>() != (Object)null)
                    GUI_2D.Instance.Get<GUI_Store_LootboxPage>().mysteryScrollList.SetScrolling(false);
                // The popup shows the shortfall. For example, with a price of 5, count 10 and 30
                // gold held, it shows 50 - 30 = 20 gold.
                yield return (object)GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_NotEnoughPopup>(new object[2]
                {
          (object) new DItem(eItemID.gold),
          (object) (this.goldPrice * count - User.Me.Inventory.Get(eItemID.gold))
                }));
                this.isopening = false;
            }
        }
    }

    /// <summary>
    /// Success callback for every open path. It unpacks its values by position, so it must match
    /// the array order built in OnOpen.
    /// </summary>
    private IEnumerator OnOpenSuccess(params object[] p)
    {
        int goldPrice = (int) p[0];
        int count = (int) p[1];
        bool isFree = (bool) p[2];
        DReward reward = (DReward) p[3];
        if ((Object) GUI_2D.Instance.Get<GUI_Store_LootboxPage>() != (Object) null)
            GUI_2D.Instance.Get<GUI_Store_LootboxPage>().mysteryScrollList.SetScrolling(false);
        // Closes the validating screen before the reward is shown. The tutorial path reaches this
        // without having opened one.
        yield return (object) GUI_2D.Instance.CloseIE<GUI_Validating>();
        yield return (object) GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        // The open flag and the refresh hold are released before the reward display, so taps work
        // again once the display has started.
        GUI_Store_LootboxPage.isRefreshEnabled = true;
        this.isopening = false;
        yield return (object) GUI_2D.Instance.ShowReward3D(this.mysteryBox, reward, count, isFree);
        // Inventory listeners are notified only after the reward display finishes.
        User.Me.Inventory.OnParamChanged();
    }

    /// <summary>
    /// Failure path for the consume call. It releases the same flags as success and closes the
    /// validating screen, but shows no reward.
    /// </summary>
    private void OnOpenFailed(string error)
    {
        GUI_Store_LootboxPage.isRefreshEnabled = true;
        this.isopening = false;
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
    }

    /// <summary>
    /// Flips to the info face. Turn runs on this tile, and the single yield only makes the method a
    /// coroutine.
    /// </summary>
    public IEnumerator OnInfo()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        this.StartCoroutine(this.Turn(false));
        yield return (object) 0;
    }

    public IEnumerator OnInfoBack()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        this.StartCoroutine(this.Turn(true));
        yield return (object) 0;
    }

    /// <summary>
    /// Shows an OK/Cancel popup whose action is ShowChances. The array is read by position: title,
    /// text, action, a null entry, and two button labels.
    /// </summary>
    public IEnumerator OnChances()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        GUI_2D.Instance.Show<GUI_OkCancelPopup>(new object[6]
        {
      (object) "Loot Boxes Information",
      (object) "For details on what are the chances of the items, use the button below to visit our website.",
      (object) new System.Action(this.ShowChances),
      null,
      (object) "Show me!",
      (object) "Cancel"
        });
        yield return (object) 0;
    }

    private void ShowChances()
    {
        CGame.OpenChances();
    }
}
