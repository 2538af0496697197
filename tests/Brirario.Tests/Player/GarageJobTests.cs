/*
 * These tests drive the garage, weapons and items screens by tapping their buttons or starting
 * their coroutines. They then check the inventory amounts, levels, timers and prestige that
 * result. Hold, Grant and Of set up the amounts through the inventory's own server calls, not by
 * writing the numbers directly. Most tests follow the same order: they set the price one unit
 * short, tap and expect a refusal popup with nothing paid, close the popup, grant the missing unit
 * and tap again, then expect every price item at zero. Server.ServerJobTests.Connected comes last,
 * so the final asserts read what the server kept.
 */
using System.Collections;
using System.Collections.Generic;
using Brirario.Tests.Gameplay;
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Player
{
    // The garage and weapon screens as far as the player's inventory and prices go: what a screen's button runs, paid from the
    // player's own amounts, refused when they fall short, and kept by the server.
    public class GarageJobTests
    {
        /// <summary>
        /// Reads through User.Me on every use instead of keeping a reference, so it always reaches
        /// the inventory of whatever User.Me is at the moment of the call.
        /// </summary>
        static UserInventory Inventory
        {
            get { return User.Me.Inventory; }
        }

        /// <summary>
        /// Wraps the id in a DItem and hands off to the DItem overload. The calls below that pass a
        /// DVehicle or DWeapon, such as Of(car, 1), resolve to that overload directly.
        /// </summary>
        internal static DReward Of(eItemID item, int amount)
        {
            return Of(new DItem(item), amount);
        }

        static DReward Of(DItem item, int amount)
        {
            // A reward holding a single item entry with the given amount.
            DReward reward = new DReward();
            reward.AddItem(item, amount);
            return reward;
        }

        /// <summary>Brings what the player holds of an item to the amount, spent or granted as the server does it.</summary>
        internal static void Hold(eItemID item, int amount)
        {
            // Moves the held amount to the target in one server call. For example, holding 5 with
            // a target of 3 consumes a reward of 2, and holding 1 with a target of 3 grants 2.
            // When the amounts are already equal, nothing is sent and nothing is waited for.
            int held = Inventory.Get(item);
            if (held < amount)
                Grant(Of(item, amount - held));
            else if (held > amount)
            {
                // Set only by the success callback, so the wait below fails the test if that
                // callback is never run.
                bool paid = false;
                // The callback returns the iterator from Done, so paid turns true only once that
                // iterator is advanced, not when the lambda is built.
                Inventory.ConsumeItem(Of(item, held - amount), p => Done(() => paid = true), null, "test");
                Assert.True(TestWorld.StepUntil(() => paid));
            }
        }

        /// <summary>
        /// Lets a plain action fill a callback slot that expects an IEnumerator. Because this is an
        /// iterator method, done() runs on the first MoveNext, not when Done is called.
        /// </summary>
        static IEnumerator Done(System.Action done)
        {
            done();
            yield break;
        }

        /// <summary>Grants a reward as the server grants it and waits for the new amounts.</summary>
        internal static void Grant(DReward reward)
        {
            bool granted = false;
            // The callback waits the same way as in Hold, so later code sees the amounts only
            // after the grant's callback has run.
            Inventory.AddReward(reward, 0, 0, p => Done(() => granted = true), null, eRewardType.GamelogicReward);
            Assert.True(TestWorld.StepUntil(() => granted));
        }

        [Fact]
        public void AFuelUpgradeIsPaidFromThePlayersItemsAndRefusedWhenTheyFallShort()
        {
            ProgressJobTests.NewPlayer();
            GUI_2D gui = GUI_2D.Instance;
            DVehicle car = User.Me.Vehicle;
            // The requirement at index 1 is the price of fuel level 1, which is the level the car
            // should reach from 0 below.
            DReward price = car.Data.GetFuelUpgradeRequirement(car.evolveLevel)[1];
            // Read before any spending, so the later check counts only the prestige of this one
            // upgrade.
            int prestige = Inventory.Get(eItemID.prestigePoint);
            GUI_Upgrade_Component fuel = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.car_fuel, gui.transform);
            Transform button = fuel.generalDatas.btn_upgrade.btn;
            string upgrade = ProgressJobTests.Path(button);
            // One frame lets the freshly instantiated component set itself up before its button is
            // tapped.
            TestWorld.Step();

            // Locked until the first level is done.
            EngineHost.Tap(upgrade);
            // Ten frames give a locked button time to show any reaction; the level must stay at 0.
            TestWorld.Step(10);
            Assert.Equal(0, User.Me.Vehicle.fuelLevel);
            User.Me.ActualMissionLevel[eTier.tier1] = 2;
            // Called after the mission level changes so the component is brought up to date before
            // the next tap.
            fuel.Refresh();

            // One coin short of the price: the not-enough-cash popup, nothing paid.
            foreach (KeyValuePair<DItem, int> item in price.Items)
                Hold(item.Key.ItemID, item.Key.ItemID == eItemID.coin ? item.Value - 1 : item.Value);
            EngineHost.Tap(upgrade);
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_NotEnoughCashPopup>() != null));
            Assert.Equal(0, User.Me.Vehicle.fuelLevel);
            // Coins still one short of the price shows that the refused tap took nothing.
            Assert.Equal(price.GetItemAmount(eItemID.coin) - 1, Inventory.Get(eItemID.coin));
            // The popup has to be gone before the next tap, which otherwise may not reach the
            // upgrade button.
            gui.StartCoroutine(gui.CloseIE<GUI_NotEnoughCashPopup>());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_NotEnoughCashPopup>() == null));

            // Brings the coins to exactly the price, so after paying every price item should read
            // zero.
            Grant(Of(eItemID.coin, 1));
            EngineHost.Tap(upgrade);
            // The continue button is tapped only once the popup accepts input.
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Upgrade_Completed>() != null && gui.Get<GUI_Upgrade_Completed>().inputEnabled));
            EngineHost.Tap(ProgressJobTests.Path(gui.Get<GUI_Upgrade_Completed>().btn_continue));
            // This static flag must clear before the level is read, or a later upgrade test could
            // find it still set.
            Assert.True(TestWorld.StepUntil(() => !GUI_Upgrade_Component.UpgradeLogic.isUpgradeInProgress));
            Assert.Equal(1, User.Me.Vehicle.fuelLevel);
            // Prestige is waited for rather than read at once, and must rise by exactly the fuel
            // upgrade's prestige for level 1.
            Assert.True(TestWorld.StepUntil(() => Inventory.Get(eItemID.prestigePoint) == prestige + car.Data.GetFuelUpgradePrestigePoint(car.evolveLevel, 1)));
            foreach (KeyValuePair<DItem, int> item in price.Items)
                Assert.Equal(0, Inventory.Get(item.Key.ItemID));

            // The server kept the new level.
            Server.ServerJobTests.Connected(User.Me.ID);
            // After reconnecting, the level is read from the vehicle data the server returned.
            Assert.Equal(1, User.Me.Inventory.GetVehicle(car.VehicleID).fuelLevel);
        }

        [Fact]
        public void ABoughtWeaponIsPaidRefusedWhenShortAndArrivesWhenItsTimerRunsOut()
        {
            ProgressJobTests.NewPlayer();
            GUI_2D gui = GUI_2D.Instance;
            // Gun 2002 must not be owned by a new player, or the purchase below would prove
            // nothing.
            WeaponDatas gun = WeaponDatas.GetDatas(2002);
            Assert.False(Inventory.HasWeapon(gun.partID));
            // A returning player with the story path's first gun, past the stage that unlocks the second.
            Grant(Of(DWeapon.GetStock(2001), 1));
            // One level past the one the gun requires, so its buy menu is not locked.
            User.Me.SetActualMissionLevel(gun.requiredTier, gun.requiredLevelId + 1);
            User.Me.GDPR_consent = 1;
            // The returning player's day bonus and welcome, then the price one coin short.
            GarageBuyTests.Garage(GUI_TopBar.eIndex.none);
            ModeStartTests.Tap(() => DailyBonus.isActualBonusClaimed && gui.GetActualGUI() is GUI_MainMenu,
                "GUI_2D/GUI_DailyBonus/goRewardAvailable/btn_claim", "GUI_2D/GUI_WelcomePopup/btn_ok", "GUI_2D/GUI_GetReward/btn_ok");
            // Read after those popups' rewards have settled, so the later check compares against
            // the amount held just before the purchase.
            int prestige = Inventory.Get(eItemID.prestigePoint);
            foreach (KeyValuePair<DItem, int> item in gun.Requirement.Items)
                Hold(item.Key.ItemID, item.Key.ItemID == eItemID.coin ? item.Value - 1 : item.Value);

            // The mission's gun choice lists every gun, the owned first: the gun's card, then its buy button, opens the
            // weapons page on the gun's buy menu. One coin short: the not-enough-cash popup, nothing paid and no timer.
            const string weapons = "GUI_2D/GUI_Inventory2/GUI_Weapons(Clone)/";
            // The same buy button is tapped twice, first while short and again after the grant.
            string buy = weapons + "GUI_Weapons_BuyGun(Clone)/btn_buy/btn";
            ModeStartTests.Tap(() => gui.Get<GUI_NotEnoughCashPopup>() != null, "GUI_2D/GUI_MainMenu/btnStory/btn",
                "GUI_2D/GUI_Story/GUI_Story_TierChaptersPage(Clone)/tier1/btnBgr", "GUI_2D/GUI_Story_Tier/scrollList/container/pStoryLevel(Clone)#3/btnBgr",
                "GUI_2D/GUI_CarSelect_Popup/btnContinueBig", "GUI_2D/GUI_WeaponSelect_Popup/scrollList/container/GUI_BattleCard_Weapon(Clone)#2/btnBgr",
                "GUI_2D/GUI_WeaponSelect_Popup/btnBuyWeapon", buy);
            // Tapping the gun's card already made it the selected weapon, though it is not owned.
            Assert.Equal(gun.partID, User.Me.SelectedWeapon);
            // No weapon timer shows the refused purchase never started.
            Assert.Null(User.GetTimerSaveData(eTimerType.weapon));
            Assert.Equal(gun.Requirement.GetItemAmount(eItemID.coin) - 1, Inventory.Get(eItemID.coin));
            ModeStartTests.Tap(() => gui.Get<GUI_NotEnoughCashPopup>() == null, "GUI_2D/GUI_NotEnoughCashPopup/btn_close");

            Grant(Of(eItemID.coin, 1));
            // With the full price held, the second tap starts the weapon's timer instead of
            // showing the popup.
            ModeStartTests.Tap(() => User.GetTimerSaveData(eTimerType.weapon) != null, buy);
            foreach (KeyValuePair<DItem, int> item in gun.Requirement.Items)
                Assert.Equal(0, Inventory.Get(item.Key.ItemID));
            // Paid but not yet owned: the weapon is added only when its timer runs out.
            Assert.False(Inventory.HasWeapon(gun.partID));

            // The timer runs out: the weapon arrives with its prestige, and the timer ends once its popups are closed.
            User.DEBUG_TimeTravel(System.TimeSpan.FromSeconds(gun.timer + 1));
            ModeStartTests.Tap(() => Inventory.HasWeapon(gun.partID) && User.GetTimerSaveData(eTimerType.weapon) == null,
                "GUI_2D/GUI_Buy_Weapon/btn_ok", "GUI_2D/GUI_GetReward/btn_ok");
            // The only prestige gained since the earlier read is the gun's own.
            Assert.Equal(prestige + gun.prestigePoint, Inventory.Get(eItemID.prestigePoint));

            // Owned, it is on the gun list (the owned guns of its class) after the first: each card chooses its gun.
            string card = weapons + "GUI_Weapons_GunSelection(Clone)/scrollList/container/GUI_BattleCard_Weapon(Clone)";
            // The first card is gun 2001 and the second is the bought gun. Each selection opens
            // the list again with its change button.
            ModeStartTests.Tap(() => User.Me.SelectedWeapon == 2001, weapons + "btn_changegun", card);
            ModeStartTests.Tap(() => User.Me.SelectedWeapon == gun.partID, weapons + "btn_changegun", card + "#2");
            Server.ServerJobTests.Connected(User.Me.ID);
            Assert.True(Inventory.HasWeapon(gun.partID));
        }

        [Fact]
        public void ForgingTakesTheTokensAndCoinsAndTheClaimGrantsTheConvertedItem()
        {
            ProgressJobTests.NewPlayer();
            GUI_2D gui = GUI_2D.Instance;
            // One level past the forge tutorial's level, so the forge tab opens without that
            // tutorial.
            User.Me.ActualMissionLevel[eTier.tier1] = GameDatas.FORGE_TUTORIAL_LEVEL + 1;
            IForgeableItem forgeable = ItemDatas.GetForgeableItemByFromItem(new DItem(eItemID.token_vehicle_bronze));
            // Only the first item of the conversion's source and result is used; the test relies
            // on each having that one entry.
            KeyValuePair<DItem, int> from = forgeable.GetConvertFrom().GetFirstItem();
            KeyValuePair<DItem, int> to = forgeable.GetConvertTo().GetFirstItem();
            // One token short of the conversion, with coins at exactly the forge price. For
            // example, a conversion that takes 10 tokens leaves 9 held.
            Hold(from.Key.ItemID, from.Value - 1);
            Hold(eItemID.coin, forgeable.GetPriceCoin());
            int prestige = Inventory.Get(eItemID.prestigePoint);

            // The items screen's forge tab (its tip closed first), the first slot, the token on its list and its use button.
            gui.StartCoroutine(gui.OnInventory());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Inventory2>() != null && gui.Get<GUI_Inventory2>().inputEnabled));
            // Tab 3 is taken to be the forge tab; its tip popup has to be closed before the forge
            // page accepts input.
            TestWorld.Tap(gui.Get<GUI_Inventory2>().GetManager.GetTab(3));
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_NewMenuTutorial>() != null && gui.Get<GUI_NewMenuTutorial>().inputEnabled));
            EngineHost.Tap(ProgressJobTests.Path(gui.Get<GUI_NewMenuTutorial>().btnClose));
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Inventory_ForgePage>() != null && gui.Get<GUI_Inventory_ForgePage>().inputEnabled));
            GUI_InventoryForgeSlot slot = gui.Get<GUI_Inventory_ForgePage>().slots[0];
            EngineHost.Tap(ProgressJobTests.Path(slot.btnSelectItem));
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_ItemList_Popup>() != null && gui.Get<GUI_ItemList_Popup>().inputEnabled));
            GUI_ItemList_Component list = gui.Get<GUI_ItemList_Popup>().GetComponentInChildren<GUI_ItemList_Component>();
            EngineHost.Tap(ProgressJobTests.Path(list.GetItemComponent(from.Key).btn));
            // Two frames let the list register the picked item before its use button is tapped.
            TestWorld.Step(2);
            EngineHost.Tap(ProgressJobTests.Path(list.btnUse));
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_ForgeStart>() != null && gui.Get<GUI_ForgeStart>().inputEnabled));

            // One token short: the warning, nothing paid and no forge timer.
            EngineHost.Tap(ProgressJobTests.Path(gui.Get<GUI_ForgeStart>().btn_forge_start));
            // Being short on tokens rather than coins brings the general not-enough popup, not the
            // cash one.
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_NotEnoughPopup>() != null));
            Assert.Null(User.GetTimerSaveData(eTimerType.forge));
            gui.StartCoroutine(gui.CloseIE<GUI_NotEnoughPopup>());
            // The forge start popup must accept input again before its button is tapped a second
            // time.
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_NotEnoughPopup>() == null && gui.Get<GUI_ForgeStart>().inputEnabled));

            // Brings the tokens to exactly the conversion amount.
            Grant(Of(from.Key.ItemID, 1));
            EngineHost.Tap(ProgressJobTests.Path(gui.Get<GUI_ForgeStart>().btn_forge_start));
            // The forge start popup closes once the forge begins, and the forge timer appears.
            Assert.True(TestWorld.StepUntil(() => User.GetTimerSaveData(eTimerType.forge) != null && gui.Get<GUI_ForgeStart>() == null));
            Assert.Equal(0, Inventory.Get(from.Key.ItemID));
            Assert.Equal(0, Inventory.Get(eItemID.coin));

            // The slot's claim once the time is up (the forge page was opened anew for the forge).
            slot = gui.Get<GUI_Inventory_ForgePage>().slots[0];
            // Read just before the claim, so the check counts only what the claim adds.
            int owned = Inventory.Get(to.Key);
            User.DEBUG_TimeTravel(System.TimeSpan.FromSeconds(forgeable.GetTimeToForge() + 1));
            // The claim button shows only after time travel pushes past the forge time, which is
            // why this wait comes before the tap.
            Assert.True(TestWorld.StepUntil(() => slot.btnClaim.gameObject.activeInHierarchy));
            EngineHost.Tap(ProgressJobTests.Path(slot.btnClaim));
            Assert.True(TestWorld.StepUntil(() => Inventory.Get(to.Key) == owned + to.Value));
            Assert.True(TestWorld.StepUntil(() => Inventory.Get(eItemID.prestigePoint) == prestige + forgeable.GetPrestigePoint()));
            // Claiming ends the forge, so its timer is removed.
            Assert.Null(User.GetTimerSaveData(eTimerType.forge));
        }

        [Fact]
        public void ForgingFromTheItemsPageWithEverySlotBusyShowsTheNoSlotPopup()
        {
            ProgressJobTests.NewPlayer();
            User.Me.ActualMissionLevel[eTier.tier1] = GameDatas.FORGE_TUTORIAL_LEVEL + 1;
            // Exactly the bronze-to-silver amount is held, so a missing slot is the only reason
            // the forge can be refused.
            Hold(eItemID.token_vehicle_bronze, GameDatas.FORGE_TOKEN_BRONZE_TO_SILVER);
            // The one open slot is forging; the other two are locked.
            User.AddTimer(new TimerSaveData(eTimerType.forge, (int)eItemID.token_vehicle_silver, 0, 60f, System.DateTime.Now.AddSeconds(60).Ticks), false);
            // Kept so that Assert.Same can show the running forge was neither replaced nor
            // restarted.
            TimerSaveData forging = User.GetTimerSaveData(eTimerType.forge);

            // The token picked on the items page, then its use button: the forge page's no-slot popup, no forge started.
            EngineHost.Tap(ProgressJobTests.Path(PickOnTheItemsPage(eItemID.token_vehicle_bronze).btnUse));
            GUI_2D gui = GUI_2D.Instance;
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Inventory_ForgePage>() != null && gui.Get<GUI_Inventory_ForgePage>().goPopupNoSlot.activeSelf));
            // Thirty frames give a forge start popup time to appear if one were going to.
            TestWorld.Step(30);
            Assert.Null(gui.Get<GUI_ForgeStart>());
            Assert.Same(forging, User.GetTimerSaveData(eTimerType.forge));
            // The tokens are untouched, so nothing was spent on a refused forge.
            Assert.Equal(GameDatas.FORGE_TOKEN_BRONZE_TO_SILVER, Inventory.Get(eItemID.token_vehicle_bronze));
            Assert.Empty(TestWorld.Exceptions);
        }

        [Fact]
        public void AnItemSocketedIntoTheCarLeavesTheInventoryAndOneNotHeldIsRefused()
        {
            ProgressJobTests.NewPlayer();
            DItem socket = new DItem((eItemID)2401, 1); // balance: a general socket item
            // Exactly one socket item is held, so the second attempt below has none left to use.
            Grant(Of(socket, 1));
            int car = User.Me.SelectedVehicle;
            bool socketed = false;
            int failed = 0;
            System.Action onSuccess = () => socketed = true;
            // Records the error code it is given; the wait below takes any nonzero code as the
            // refusal.
            System.Action<int> onFailed = e => failed = e;
            Inventory.OnAddModifierSuccess += onSuccess;
            Inventory.OnAddModifierFailed += onFailed;
            // The finally block removes both handlers even when an assert fails, so no later test
            // finds them still on the inventory.
            try
            {
                Inventory.AddModifierToVehicleSlot(car, 0, socket, eRewardType.AddModifierToVehicle);
                Assert.True(TestWorld.StepUntil(() => socketed));
                Assert.Equal(socket.ItemID, Inventory.GetVehicle(car).GetModifier(0).ItemID);
                // Socketing consumes the item: none remain after the first slot is filled.
                Assert.Equal(0, Inventory.Get(socket));

                // The second slot is attempted with no item held; it must fail and stay empty.
                Inventory.AddModifierToVehicleSlot(car, 1, socket, eRewardType.AddModifierToVehicle);
                Assert.True(TestWorld.StepUntil(() => failed != 0));
                Assert.Null(Inventory.GetVehicle(car).GetModifier(1));
            }
            finally
            {
                Inventory.OnAddModifierSuccess -= onSuccess;
                Inventory.OnAddModifierFailed -= onFailed;
            }

            Server.ServerJobTests.Connected(User.Me.ID);
            // The server kept the socket in slot 0 after reconnecting.
            Assert.Equal(socket.ItemID, Inventory.GetVehicle(car).GetModifier(0).ItemID);
        }

        [Fact]
        public void TheAmmoButtonBuysAMagazineAtTheWeaponsPriceAndIsRefusedWhenShort()
        {
            ProgressJobTests.NewPlayer();
            GUI_2D gui = GUI_2D.Instance;
            WeaponDatas gun = WeaponDatas.GetDatas(User.Me.SelectedWeapon);
            // Only the first item of the ammo price is used as the cost.
            DReward price = gun.AmmoData.GetBuyPrice();
            KeyValuePair<DItem, int> cost = price.GetFirstItem();
            int ammo = Inventory.Get(gun.ammoID);
            GUI_Upgrade_Component magazine = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.ammo, gui.transform);
            string buy = ProgressJobTests.Path(magazine.general2Datas.btn_upgrade.btn);
            TestWorld.Step();

            // One unit short of that cost.
            Hold(cost.Key.ItemID, cost.Value - 1);
            EngineHost.Tap(buy);
            // The cost may be coins or gold, so either refusal popup is accepted.
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_NotEnoughCashPopup>() != null || gui.Get<GUI_NotEnoughGoldPopup>() != null));
            Assert.Equal(ammo, Inventory.Get(gun.ammoID));
            // Both close coroutines are started because either popup may be the one open; the
            // thirty frames after let the close finish before the next tap.
            gui.StartCoroutine(gui.CloseIE<GUI_NotEnoughCashPopup>());
            gui.StartCoroutine(gui.CloseIE<GUI_NotEnoughGoldPopup>());
            TestWorld.Step(30);

            // Brings the cost item to exactly the price, so it reads zero after the purchase.
            Grant(Of(cost.Key.ItemID, 1));
            EngineHost.Tap(buy);
            // One magazine adds exactly one to the ammo item, and the static upgrade flag has to
            // clear before the next read.
            Assert.True(TestWorld.StepUntil(() => Inventory.Get(gun.ammoID) == ammo + 1 && !GUI_Upgrade_Component.UpgradeLogic.isUpgradeInProgress));
            Assert.Equal(0, Inventory.Get(cost.Key.ItemID));
        }

        [Fact]
        public void TheWeaponsPagesAmmoButtonBuysAmmoForTheOwnedGun()
        {
            ProgressJobTests.NewPlayer();
            GUI_2D gui = GUI_2D.Instance;
            // Gun 2001 is granted with no sockets, then made the selected weapon so the weapons
            // page shows its ammo.
            Grant(Of(new DWeapon(2001, 0, 0, 0, new Dictionary<int, DSocketable>()), 1));
            User.Me.SelectedWeapon = 2001;
            eItemID ammoID = WeaponDatas.GetDatas(2001).ammoID;
            // Both amounts are read before the page opens; the instant buy must take exactly one
            // gold for one ammo.
            int ammo = Inventory.Get(ammoID), gold = Inventory.Get(eItemID.gold);
            // The argument 1 opens the inventory on the weapons page that the wait below expects.
            gui.StartCoroutine(gui.ShowIE<GUI_Inventory2>(1));
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Weapons>() != null && gui.Get<GUI_Weapons>().inputEnabled));

            // More ammo for the gun, bought at once for gold.
            EngineHost.Tap(ProgressJobTests.Path(gui.Get<GUI_Weapons>().btnUpgradeAmmo.btn));
            // The ammo button leads to the not-enough popup, whose instant buy pays with gold.
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_NotEnoughPopup>() != null && gui.Get<GUI_NotEnoughPopup>().inputEnabled));
            EngineHost.Tap(ProgressJobTests.Path(gui.Get<GUI_NotEnoughPopup>().btnBuyInstant.btn));
            Assert.True(TestWorld.StepUntil(() => Inventory.Get(ammoID) == ammo + 1));
            Assert.Equal(gold - 1, Inventory.Get(eItemID.gold));
        }

        [Fact]
        public void TheItemsPageSellsTheSelectedItemAndItsPriceIsPaid()
        {
            ProgressJobTests.NewPlayer();
            GUI_2D gui = GUI_2D.Instance;
            // Two tokens are granted so that one is left after a single sale, which the wait below
            // checks.
            Grant(Of(eItemID.token_vehicle_bronze, 2));
            int coins = Inventory.Get(eItemID.coin);

            // The token picked on the list, then its sell button: one sold, at the balance's price.
            EngineHost.Tap(ProgressJobTests.Path(PickOnTheItemsPage(eItemID.token_vehicle_bronze).btnSell));
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Inventory_SellItemPopup>() != null && gui.Get<GUI_Inventory_SellItemPopup>().inputEnabled));
            EngineHost.Tap(ProgressJobTests.Path(gui.Get<GUI_Inventory_SellItemPopup>().btn_sell));
            Assert.True(TestWorld.StepUntil(() => Inventory.Get(eItemID.token_vehicle_bronze) == 1));
            Assert.Equal(coins + 100, Inventory.Get(eItemID.coin)); // balance: token_vehicle_bronze sells for 100
        }

        /// <summary>The items screen, with the item picked on its list.</summary>
        static GUI_ItemList_Component PickOnTheItemsPage(eItemID item)
        {
            // Opens the items screen, waits until it accepts input, then taps the item's entry in
            // its list. Two frames let the list register the pick before the caller taps the use
            // or sell button of the returned list.
            GUI_2D gui = GUI_2D.Instance;
            gui.StartCoroutine(gui.OnInventory());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Inventory_ItemsPage>() != null && gui.Get<GUI_Inventory_ItemsPage>().inputEnabled));
            GUI_ItemList_Component list = gui.Get<GUI_Inventory_ItemsPage>().itemListComp;
            EngineHost.Tap(ProgressJobTests.Path(list.GetItemComponent(new DItem(item)).btn));
            TestWorld.Step(2);
            return list;
        }

        [Fact]
        public void ACarEvolvesOnlyWithItsUpgradesMaxedAndThePricePaid()
        {
            ProgressJobTests.NewPlayer();
            GUI_2D gui = GUI_2D.Instance;
            DVehicle car = User.Me.Vehicle;
            // The requirement for evolve level 0 is the price of the car's first evolution.
            DReward price = car.Data.GetEvolveRequirement(0);
            int prestige = Inventory.Get(eItemID.prestigePoint);
            foreach (KeyValuePair<DItem, int> item in price.Items)
                Hold(item.Key.ItemID, item.Key.ItemID == eItemID.coin ? item.Value - 1 : item.Value);
            // The garage's upgrade menu, as the garage makes it from its bottom menu's prefab.
            GUI_Garage garage = (GUI_Garage)Resources.Load<GUI_TabPage>(typeof(GUI_Garage).FullName);
            GUI_Garage_CarUpgrade page = (GUI_Garage_CarUpgrade)Object.Instantiate(garage.bottomMenuPrefabs[(int)GUI_Garage.eBottomMenu.upgrade], gui.transform);
            TestWorld.Step();

            // Locked while fuel and armour are below their last level: only the explaining popup.
            gui.StartCoroutine(page.OnEvolve());
            // Ten frames let the locked evolve show its popup; the evolve level has to stay at 0.
            TestWorld.Step(10);
            Assert.Equal(0, car.evolveLevel);

            // Fuel and armour at their last level, as the server keeps them.
            car.fuelLevel = car.Data.GetFuelUpgradeValues(0).Count - 1;
            car.armorLevel = car.Data.GetArmorUpgradeValues(0).Count - 1;
            bool updated = false;
            Inventory.UpdateVehicle(Of(car, 1), p => Done(() => updated = true), null);
            Assert.True(TestWorld.StepUntil(() => updated));
            // Called after the update so the page is brought up to date before the next evolve.
            page.Refresh();

            // One coin short: the not-enough-cash popup, nothing paid.
            gui.StartCoroutine(page.OnEvolve());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_NotEnoughCashPopup>() != null));
            Assert.Equal(0, User.Me.Vehicle.evolveLevel);
            gui.StartCoroutine(gui.CloseIE<GUI_NotEnoughCashPopup>());
            // Waits for the page to accept input again before the next evolve.
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_NotEnoughCashPopup>() == null && page.inputEnabled));

            Grant(Of(eItemID.coin, 1));
            gui.StartCoroutine(page.OnEvolve());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Evolve_Car>() != null && gui.Get<GUI_Evolve_Car>().inputEnabled));
            // Evolving raises the evolve level to 1, and the fuel level reads 0 again after it.
            Assert.Equal(1, User.Me.Vehicle.evolveLevel);
            Assert.Equal(0, User.Me.Vehicle.fuelLevel);
            EngineHost.Tap(ProgressJobTests.Path(gui.Get<GUI_Evolve_Car>().btn_ok));
            // The prestige is that of evolve level 0, added on top of the amount read before any
            // spending.
            Assert.True(TestWorld.StepUntil(() => Inventory.Get(eItemID.prestigePoint) == prestige + car.Data.GetEvolvePrestigePoint(0)));
            foreach (KeyValuePair<DItem, int> item in price.Items)
                Assert.Equal(0, Inventory.Get(item.Key.ItemID));

            Server.ServerJobTests.Connected(User.Me.ID);
            Assert.Equal(1, Inventory.GetVehicle(car.VehicleID).evolveLevel);
        }

        [Fact]
        public void AGunsDamageUpgradesArePaidInTurnAndItEvolvesOnlyMaxedAndPaid()
        {
            ProgressJobTests.NewPlayer();
            GUI_2D gui = GUI_2D.Instance;
            Grant(Of(DWeapon.GetStock(2001), 1));
            User.Me.SelectedWeapon = 2001;
            // A reference to the selected weapon object; its levels are changed on it directly
            // further down before being sent to the server.
            DWeapon gun = User.Me.Weapon;
            DReward evolvePrice = gun.Data.GetEvolveRequirement(0);
            int prestige = Inventory.Get(eItemID.prestigePoint);
            // The weapons page's upgrade menu, chosen with its bottom button.
            gui.StartCoroutine(gui.ShowIE<GUI_Inventory2>(1));
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Weapons>() != null && gui.Get<GUI_Weapons>().inputEnabled));
            TestWorld.Tap(gui.Get<GUI_Weapons>().btnBottomMenus[(int)GUI_Weapons.eBottomMenu.upgrade]);
            TestWorld.Step(2);
            // The type is checked before the cast, so a wrong menu fails as an assertion and not
            // as an invalid cast.
            Assert.True(gui.Get<GUI_Weapons>().SelectedBottomMenuGUI is GUI_Weapons_GunUpgrade);
            GUI_Weapons_GunUpgrade page = (GUI_Weapons_GunUpgrade)gui.Get<GUI_Weapons>().SelectedBottomMenuGUI;

            // Two damage upgrades, each paid and kept through the weapon's own update, with its prestige.
            for (int level = 1; level <= 2; level++)
            {
                // The price of each damage level is taken at evolve level 0, indexed by the level
                // being bought: first 1, then 2.
                foreach (KeyValuePair<DItem, int> item in gun.Data.GetDamageUpgradeRequirement(0)[level].Items)
                    Hold(item.Key.ItemID, item.Value);
                EngineHost.Tap(ProgressJobTests.Path(page.btnUpgradeDamage.btn));
                Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Upgrade_Completed>() != null && gui.Get<GUI_Upgrade_Completed>().inputEnabled));
                EngineHost.Tap(ProgressJobTests.Path(gui.Get<GUI_Upgrade_Completed>().btn_continue));
                Assert.True(TestWorld.StepUntil(() => !GUI_Upgrade_Component.UpgradeLogic.isUpgradeInProgress && gui.Get<GUI_Upgrade_Completed>() == null));
                Assert.Equal(level, User.Me.Weapon.damageLevel);
                // Coins are held at exactly the price, so every paid upgrade leaves them at zero.
                Assert.Equal(0, Inventory.Get(eItemID.coin));
                // The expected prestige grows by each level's amount, so the second upgrade is
                // checked against the sum of both.
                prestige += gun.Data.GetDamageUpgradePrestigePoint(0, level);
                Assert.True(TestWorld.StepUntil(() => Inventory.Get(eItemID.prestigePoint) == prestige));
            }

            // Evolving: locked below the last damage and reload levels, refused one coin short, then paid.
            gui.StartCoroutine(page.OnEvolve());
            TestWorld.Step(10);
            Assert.Equal(0, User.Me.Weapon.evolveLevel);
            // Damage and reload are set to their last index, the condition for evolving, then sent
            // with UpdateWeapon.
            gun.damageLevel = gun.Data.GetDamageUpgradeValues(0).Count - 1;
            gun.reloadLevel = gun.Data.GetCooldownUpgradeValues(0).Count - 1;
            bool updated = false;
            Inventory.UpdateWeapon(Of(gun, 1), p => Done(() => updated = true), null);
            Assert.True(TestWorld.StepUntil(() => updated));
            page.Refresh();
            foreach (KeyValuePair<DItem, int> item in evolvePrice.Items)
                Hold(item.Key.ItemID, item.Key.ItemID == eItemID.coin ? item.Value - 1 : item.Value);
            gui.StartCoroutine(page.OnEvolve());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_NotEnoughCashPopup>() != null));
            Assert.Equal(0, User.Me.Weapon.evolveLevel);
            gui.StartCoroutine(gui.CloseIE<GUI_NotEnoughCashPopup>());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_NotEnoughCashPopup>() == null && page.inputEnabled));

            Grant(Of(eItemID.coin, 1));
            gui.StartCoroutine(page.OnEvolve());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Evolve_Weapon>() != null && gui.Get<GUI_Evolve_Weapon>().inputEnabled));
            Assert.Equal(1, User.Me.Weapon.evolveLevel);
            // As with the car, evolving sets the damage level back to 0.
            Assert.Equal(0, User.Me.Weapon.damageLevel);
            EngineHost.Tap(ProgressJobTests.Path(gui.Get<GUI_Evolve_Weapon>().btn_ok));
            Assert.True(TestWorld.StepUntil(() => Inventory.Get(eItemID.prestigePoint) == prestige + gun.Data.GetEvolvePrestigePoint(0)));
            foreach (KeyValuePair<DItem, int> item in evolvePrice.Items)
                Assert.Equal(0, Inventory.Get(item.Key.ItemID));

            Server.ServerJobTests.Connected(User.Me.ID);
            // Read from the weapon save data the server sent back on reconnect.
            Assert.Equal(1, Inventory.GetWeaponSaveData(gun.Data.partID).evolveLevel);
        }

        [Fact]
        public void ABoughtCarPartIsInstalledWhenItsTimerRunsOut()
        {
            ProgressJobTests.NewPlayer();
            int car = User.Me.SelectedVehicle;
            // The first part of the selected car that the player does not hold yet.
            PartDatas part = PartDatas.partdatas[car].Find(p => !Inventory.HasPart(car, p.partID));
            int prestige = Inventory.Get(eItemID.prestigePoint);

            // The customization screen's purchase starts the install timer; it runs out.
            User.AddTimer(new TimerSaveData(eTimerType.car_part, car, part.partID, 60f, System.DateTime.Now.AddSeconds(60).Ticks), false);
            // Three frames with the timer still running: the part must not be installed yet.
            TestWorld.Step(3);
            Assert.False(Inventory.HasPart(car, part.partID));
            // Sixty-one seconds, one past the timer, so it is sure to have run out.
            User.DEBUG_TimeTravel(System.TimeSpan.FromSeconds(61));
            Assert.True(TestWorld.StepUntil(() => Inventory.HasPart(car, part.partID) && User.GetTimerSaveData(eTimerType.car_part) == null));
            // The prestige for the part arrives after the install, so it is waited for separately.
            Assert.True(TestWorld.StepUntil(() => Inventory.Get(eItemID.prestigePoint) == prestige + part.prestigePoint));

            Server.ServerJobTests.Connected(User.Me.ID);
            Assert.True(Inventory.HasPart(car, part.partID));
        }

        [Fact]
        public void TheGaragesFullscreenCarViewIsLeftByItsBackButton()
        {
            ProgressJobTests.NewPlayer();
            GarageBuyTests.Garage(GUI_TopBar.eIndex.garage);
            const string garage = "GUI_2D/GUI_Inventory2/GUI_Garage(Clone)/";
            // The tutorial popup is closed first, then the view button hides the garage's GUI
            // object.
            ModeStartTests.Tap(() => GUI_2D.Instance.Get<GUI_Garage>() != null && !GUI_2D.Instance.Get<GUI_Garage>().go_gui.activeSelf,
                "GUI_2D/GUI_NewMenuTutorial/btnClose", garage + "btn_view_car");
            // The back button shows the garage's GUI object again.
            ModeStartTests.Tap(() => GUI_2D.Instance.Get<GUI_Garage>().go_gui.activeSelf, garage + "btn_view_car_back");
        }
    }
}
