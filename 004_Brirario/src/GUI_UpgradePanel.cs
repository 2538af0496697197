/*
 * Builds and runs a modal panel where the player either pays for the next level of a vehicle fuel
 * or armor upgrade or a weapon damage or reload upgrade, or buys a new vehicle, weapon or vehicle
 * part. Show reads an open type and one matching argument, fills one of four nested view
 * components, totals the coin, gold and token cost, and marks each cost the player cannot pay. It
 * then stays running until the panel is closed. Update turns button taps into coroutines: buys run
 * through the nested component, which spends the cost, starts a timer and closes the panel, while
 * upgrades hand off to the upgrade logic and its callback. The openType and buying fields are the
 * state that Show, Update and OnBuy share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One panel serves all seven open types. Show decides which info group and which button (upgrade
/// or buy) are visible, so each nested component is only meaningful after Show has called its Init.
/// </summary>
public class GUI_UpgradePanel : GUI_Base {

   /// <summary>
   /// View for the four upgrade open types. It shows the current level and the next level with
   /// their values, and it runs the upgrade.
   /// </summary>
   [Serializable]
   public class CompUpgrade {
      public TextMesh lbl_level_title_1;
      public TextMesh lbl_level_title_2;
      public TextMesh lbl_level_value_1;
      public TextMesh lbl_level_value_2;
      public GameObject go_icon_vehicle_fuel;
      public GameObject go_icon_vehicle_armor;
      public GameObject go_icon_weapon_damage;
      public GameObject go_icon_weapon_reload;

      /// <summary>
      /// Assigned only by Init. Upgrade depends on it, so Init must run first.
      /// </summary>
      private GUI_Upgrade_Component.UpgradeLogic upgradeLogic;

      /// <summary>
      /// Level labels are one-based counts taken from prop.level. With prop.level 2 the titles read
      /// "LEVEL 3" for the current step and "LEVEL 4" for the next. The icon that matches prop.type
      /// is shown and the other three are hidden.
      /// </summary>
      public void Init(GUI_Upgrade_Component.UpgradeLogic ul) {
         upgradeLogic = ul;
         GUI_Upgrade_Component.UpgradeProperties prop = ul.GetProperties();
         lbl_level_title_1.SetText("LEVEL " + (prop.level + 1));
         lbl_level_title_2.SetText("LEVEL " + (prop.level + 2));
         lbl_level_value_1.SetText(prop.value);
         lbl_level_value_2.SetText(prop.nextValue);
         go_icon_vehicle_fuel.SetActive(prop.type == GUI_Upgrade_Component.eUpgradeType.car_fuel);
         go_icon_vehicle_armor.SetActive(prop.type == GUI_Upgrade_Component.eUpgradeType.car_armor);
         go_icon_weapon_damage.SetActive(prop.type == GUI_Upgrade_Component.eUpgradeType.weapon_damage);
         go_icon_weapon_reload.SetActive(prop.type == GUI_Upgrade_Component.eUpgradeType.weapon_reload);
      }

      /// <summary>
      /// Waits for the upgrade logic's own coroutine to finish, then passes the same logic object
      /// to its OnUpgraded callback if one is set. Nothing here closes the panel or spends
      /// resources directly; that is left to the logic and the callback.
      /// </summary>
      public IEnumerator Upgrade() {
         yield return GUI_2D.Instance.StartCoroutine(upgradeLogic.Upgrade());
         if (upgradeLogic.OnUpgraded != null) {
            upgradeLogic.OnUpgraded(upgradeLogic);
         }
      }
   }

   /// <summary>
   /// View for buying a weapon. It shows the weapon's current damage and reload values with their
   /// maximums, and it performs the purchase.
   /// </summary>
   [Serializable]
   public class CompWeapon {

      public TextMesh lbl_name;

      public TextMesh lbl_weapon_damage_value;
      public TextMesh lbl_weapon_damage_max_value;

      public TextMesh lbl_weapon_reload_value;
      public TextMesh lbl_weapon_reload_max_value;

      public GameObject go_icon_rifle_1;
      public GameObject go_icon_rifle_2;
      public GameObject go_icon_rifle_3;
      public GameObject go_icon_shotgun_1;
      public GameObject go_icon_shotgun_2;
      public GameObject go_icon_shotgun_3;
      public GameObject go_icon_minigun_1;
      public GameObject go_icon_minigun_2;
      public GameObject go_icon_minigun_3;

      /// <summary>
      /// Looked up in Init from the part type. Buy exits at once while it is still null.
      /// </summary>
      private WeaponDatas wd;

      /// <summary>
      /// The saved weapon data supplies the evolve, damage and reload levels. The reload value gets
      /// an "s" suffix. For each max label, the localized text wrapped in parentheses is used as
      /// the format string, and the maximum value is passed as its argument. The icon matching
      /// partType is shown and the other eight are hidden.
      /// </summary>
      public void Init(ePartType partType) {
         wd = WeaponDatas.GetDatas(partType);
         DWeapon wsd = User.Me.Inventory.GetWeaponSaveData(wd.partID);
         // The saved levels are read at the weapon's evolve level; a level past the last loaded
         // step shows 0. The maximum shown is the last entry of the highest evolve level, so the
         // lists must be ordered from weakest to strongest.
         lbl_weapon_damage_value.SetText(wd.GetDamageUpgradeValue(wsd.evolveLevel, wsd.damageLevel) + "");
         lbl_weapon_damage_max_value.SetText(string.Format("(" + Localization.Localize("WEAPONS_damage_max") + ")", wd.GetMaxDamageUpgradeValue()));

         lbl_weapon_reload_value.SetText(wd.GetCooldownUpgradeValue(wsd.evolveLevel, wsd.reloadLevel) + "s");
         lbl_weapon_reload_max_value.SetText(string.Format("(" + Localization.Localize("WEAPONS_cooldown_min") + ")", wd.GetMaxCooldownUpgradeValue()));
         go_icon_rifle_1.SetActive(partType == ePartType.weapon_rifle);
         go_icon_rifle_2.SetActive(partType == ePartType.weapon_rifle_02);
         go_icon_rifle_3.SetActive(partType == ePartType.weapon_rifle_03);
         go_icon_shotgun_1.SetActive(partType == ePartType.weapon_shotgun);
         go_icon_shotgun_2.SetActive(partType == ePartType.weapon_shotgun_02);
         go_icon_shotgun_3.SetActive(partType == ePartType.weapon_shotgun_03);
         go_icon_minigun_1.SetActive(partType == ePartType.weapon_minigun);
         go_icon_minigun_2.SetActive(partType == ePartType.weapon_minigun_02);
         go_icon_minigun_3.SetActive(partType == ePartType.weapon_minigun_03);
      }

      /// <summary>
      /// Buys only if the inventory holds the full requirement. Otherwise it plays the plain button
      /// sound and waits for the resource warning. On success the order is: spend, notify parameter
      /// change, start the timer, refresh any open weapons screen, play the sound, close this
      /// panel, and send analytics only once the close has finished.
      /// </summary>
      public IEnumerator Buy() {
         if (wd == null)
            yield break;
         if (User.Me.Inventory.HasEnoughResources(wd.Requirement)) {
            User.Me.Inventory.ConsumeItem(wd.Requirement, null, null, "Buy weapon: " + wd.partID);
            User.OnParamChanged();
            // The timer's end is stored as local DateTime ticks. A 60 second timer ends
            // 600,000,000 ticks (100 ns each) after now. The zero is the sub-id slot that the part
            // timer fills with a part id.
            TimerSaveData tsd = new TimerSaveData(eTimerType.weapon, wd.partID, 0, wd.timer, DateTime.Now.AddSeconds(wd.timer).Ticks, true);
            User.AddTimer(tsd);
            // The weapons screen is refreshed only when it is currently open, so a closed screen
            // is not rebuilt.
            if (GUI_2D.Instance.Get<GUI_Weapons>() != null) {
               GUI_2D.Instance.Get<GUI_Weapons>().RefreshWeapon();
            }
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_UpgradePanel>());
            var analytics = new Dictionary<string, object> {
               {"VehicleID", wd.partID.ToString() },
               {"Tier", ((int)User.GetMaxLevel().tier).ToString() },
               {"UserLevel", User.GetMaxLevel().levelID.ToString() },
               {"Early", "false" },
            };
            PluginManager.analytics.TrackEvent(eEvent.BuyNewWeapon, analytics);
         } else {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowWarining(wd.Requirement));
         }
      }
   }

   /// <summary>
   /// View for buying a vehicle. It shows stock fuel and armor with the upgrade maximums, and it
   /// performs the purchase.
   /// </summary>
   [Serializable]
   public class CompVehicle {

      public TextMesh lbl_name;

      public TextMesh lbl_vehicle_fuel_value;
      public TextMesh lbl_vehicle_fuel_max_value;

      public TextMesh lbl_vehicle_armor_value;
      public TextMesh lbl_vehicle_armor_max_value;

      public GameObject go_icon_musclecar;
      public GameObject go_icon_mustang;
      public GameObject go_icon_hotrod;
      public GameObject go_icon_camaro;
      public GameObject go_icon_pickup;

      /// <summary>
      /// Looked up in Init from the vehicle id. Buy exits at once while it is still null.
      /// </summary>
      private VehicleDatas vd;

      /// <summary>
      /// The name comes from the vehicle data. The icon matching vhcId is shown and the other four
      /// are hidden. The saved vehicle fetched into vsd is not read by any label in this method.
      /// </summary>
      public void Init(eVehicle vhcId) {
         vd = VehicleDatas.GetVehicleDatas((int)vhcId);
         DVehicle vsd = User.Me.Inventory.GetVehicle((int)vhcId);
         lbl_name.SetText(vd.Name());
         lbl_vehicle_fuel_value.SetText(vd.stockParameters.fuel + "");
         // The maximum is the last fuel and armor upgrade value of the highest evolve level. The
         // current value shown is the stock value alone, not the saved upgraded value.
         lbl_vehicle_fuel_max_value.SetText(string.Format("(" + Localization.Localize("GARAGE_max") + ")", vd.GetMaxFuelUpgradeValue()));

         lbl_vehicle_armor_value.SetText(vd.stockParameters.armor + "");
         lbl_vehicle_armor_max_value.SetText(string.Format("(" + Localization.Localize("GARAGE_max") + ")", vd.GetMaxArmorUpgradeValue()));
         go_icon_musclecar.SetActive(vhcId == eVehicle.musclecar);
         go_icon_mustang.SetActive(vhcId == eVehicle.mustang);
         go_icon_hotrod.SetActive(vhcId == eVehicle.hotrod);
         go_icon_camaro.SetActive(vhcId == eVehicle.camaro);
         go_icon_pickup.SetActive(vhcId == eVehicle.pickup);
      }

      /// <summary>
      /// Same flow as the weapon purchase, but with a car timer and a refresh of the garage's
      /// vehicle info when the garage is open. This path does not call User.OnParamChanged after
      /// spending. Analytics are sent only after the panel has closed.
      /// </summary>
      public IEnumerator Buy() {
         if (vd == null)
            yield break;
         if (User.Me.Inventory.HasEnoughResources(vd.Requirement)) {
            User.Me.Inventory.ConsumeItem(vd.Requirement, null, null, "Buy car: " + vd.vehicleID);
            TimerSaveData tsd = new TimerSaveData(eTimerType.car, vd.vehicleID, 0, vd.timer, DateTime.Now.AddSeconds(vd.timer).Ticks, true);
            User.AddTimer(tsd);

            if (GUI_2D.Instance.Get<GUI_Garage>() != null) {
               GUI_2D.Instance.Get<GUI_Garage>().RefreshVehicleInfos();
            }
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_UpgradePanel>());
            var analytics = new Dictionary<string, object> {
               {"VehicleID", vd.vehicleID.ToString() },
               {"Tier", ((int)User.GetMaxLevel().tier).ToString() },
               {"UserLevel", User.GetMaxLevel().levelID.ToString() },
               {"Early", "false" },
            };
            PluginManager.analytics.TrackEvent(eEvent.BuyNewCar, analytics);
         } else {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowWarining(vd.Requirement));
         }
      }
   }

   /// <summary>
   /// View for buying a vehicle part. It shows the icon for the part's placement and performs the
   /// purchase.
   /// </summary>
   [Serializable]
   public class CompPart {

      public GameObject go_icon_fbumper;
      public GameObject go_icon_bbumper;
      public GameObject go_icon_hood;
      public GameObject go_icon_sides;
      public GameObject go_icon_vinyl;
      public GameObject go_icon_wheel;
      public GameObject go_icon_window;

      /// <summary>
      /// Public and set by Init. Buy reads its requirement, ids and upgrade time.
      /// </summary>
      public Part part;

      /// <summary>
      /// One icon per placement is shown. Roof placement lights the hood icon, and Paint lights the
      /// vinyl icon.
      /// </summary>
      public void Init(Part p) {
         part = p;
         go_icon_bbumper.SetActive(p.resourceData.PartPlacement == ePartPlacement.BackBumper);
         go_icon_fbumper.SetActive(p.resourceData.PartPlacement == ePartPlacement.FrontBumper);
         go_icon_hood.SetActive(p.resourceData.PartPlacement == ePartPlacement.Roof);
         go_icon_sides.SetActive(p.resourceData.PartPlacement == ePartPlacement.Side);
         go_icon_vinyl.SetActive(p.resourceData.PartPlacement == ePartPlacement.Paint);
         go_icon_wheel.SetActive(p.resourceData.PartPlacement == ePartPlacement.Wheel);
         go_icon_window.SetActive(p.resourceData.PartPlacement == ePartPlacement.Window);
      }

      /// <summary>
      /// The purchase goes ahead when part.IsProgressCompleted() is true; there is no
      /// HasEnoughResources check on this path. The timer is keyed by both the vehicle id and the
      /// part id. If the garage is open, the part is reselected and the customization view is
      /// refreshed before the panel closes.
      /// </summary>
      public IEnumerator Buy() {
         if (part.IsProgressCompleted()) {
            User.Me.Inventory.ConsumeItem(part.Requirement, null, null, "Buy part: " + part.resourceData.PartID);
            User.OnParamChanged();
            TimerSaveData tsd = new TimerSaveData(eTimerType.car_part, part.resourceData.VehicleID, part.resourceData.PartID, part.UpgradeTime, DateTime.Now.AddSeconds(part.UpgradeTime).Ticks, true);
            User.AddTimer(tsd);

            GUI_Garage guiGarage = GUI_2D.Instance.Get<GUI_Garage>();
            if (guiGarage != null) {
               guiGarage.guiCarCustomization.OnPartSelected(part);
               guiGarage.guiCarCustomization.Refresh();
            }
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_UpgradePanel>());
            // Runs after the close, together with the three achievement counters, which are each
            // raised by 1. The trailing yield waits one more frame before the coroutine ends.
            MenuTutorial.Show(MenuTutorial.eID.customization, 5);
            AchievementSystem.IncreaseValue(eAchievement.BuyCustomParts_Level1, 1);
            AchievementSystem.IncreaseValue(eAchievement.BuyCustomParts_Level2, 1);
            AchievementSystem.IncreaseValue(eAchievement.BuyCustomParts_Level3, 1);
            var analytics = new Dictionary<string, object> {
               {"VehicleID", User.SelectedVehicle.ToString() },
               {"Tier", ((int)User.GetMaxLevel().tier).ToString() },
               {"UserLevel", User.GetMaxLevel().levelID.ToString() },
               {"PartType", part.resourceData.PartID.ToString() },
            };
            PluginManager.analytics.TrackEvent(eEvent.BuyPart, analytics);
            yield return 0;
         } else {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowWarining(part.Requirement));
         }
      }
   }

   /// <summary>
   /// Inspector references. Show toggles the four info groups, the upgrade and buy buttons, and the
   /// coin, gold and token rows with their shortage badges. Update compares taps against the button
   /// transforms.
   /// </summary>
   public GameObject go_anim;
   public TextMesh lbl_title;
   public TextMesh lbl_tokeninfo;
   public Transform btn_close;
   public GameObject go_upgrade_info;
   public GameObject go_vehicle_info;
   public GameObject go_weapon_info;
   public GameObject go_part_info;
   public GameObject go_Coin;
   public GameObject go_Gold;
   public GameObject go_Token;
   public TextMesh lbl_coins;
   public GameObject go_coins_badge;
   public TextMesh lbl_golds;
   public GameObject go_golds_badge;
   public TextMesh lbl_time;
   public TextMesh lbl_token;
   public GameObject go_token_badge;
   public GameObject go_buy;
   public GameObject go_buy_not;
   public Transform btn_upgrade;
   public Transform btn_buy;
   public Transform btn_store;
   public Transform btn_openbox;
   public Transform btn_craft;

   public CompUpgrade compUpgrade;
   public CompWeapon compWeapon;
   public CompVehicle compVehicle;
   public CompPart compPart;

   /// <summary>
   /// Hold the player's counts of the bronze, silver and gold tiers from the token family chosen in
   /// Show.
   /// </summary>
   public TextMesh lbl_tokenHave_bronze;
   public TextMesh lbl_tokenHave_silver;
   public TextMesh lbl_tokenHave_gold;

   /// <summary>
   /// spr_token_req shows the single tier that is charged. The have and convert sprites show every
   /// tier of the family.
   /// </summary>
   public ZZSprite spr_token_req;
   public ZZSprite spr_token_have_bronze;
   public ZZSprite spr_token_have_silver;
   public ZZSprite spr_token_have_gold;
   public ZZSprite spr_token_convert_silver;
   public ZZSprite spr_token_convert_gold;

   /// <summary>
   /// Passed as values[0] to Show. The four upgrade values expect an upgrade logic object in
   /// values[1], vehicle expects an eVehicle, weapon an ePartType, and parts a Part.
   /// </summary>
   public enum eOpenType {
      upgrade_vehicle_fuel,
      upgrade_vehicle_armor,
      upgrade_weapon_damage,
      upgrade_weapon_reload,
      vehicle,
      weapon,
      parts,
   }

   /// <summary>
   /// Written by Show. OnBuy reads it to pick which component's Buy to run; the upgrade types have
   /// no branch there.
   /// </summary>
   private eOpenType openType;
   /// <summary>
   /// Re-entry guard for OnBuy. It is set before the purchase starts and cleared only after the
   /// purchase coroutine ends.
   /// </summary>
   private bool buying;

   /// <summary>
   /// Input is turned off first so no tap reaches Update while the panel is being filled. Setting
   /// OnCloseAction here lets OnStore and OnInventory close this panel through that action before
   /// they open another screen.
   /// </summary>
   public override IEnumerator Show(params object[] values) {
      gameObject.SetActive(true);
      inputEnabled = false;
      OnCloseAction = OnClose;
      openType = (eOpenType)values[0];
      // Sets only the title and token caption. The second switch does the content work.
      switch (openType) {
         case eOpenType.upgrade_vehicle_fuel:
            lbl_title.SetText("UPGRADE VEHICLE FUEL");
            lbl_tokeninfo.SetText("YOUR VEHICLE UPGRADE TOKENS:");
            break;
         case eOpenType.upgrade_vehicle_armor:
            lbl_title.SetText("UPGRADE VEHICLE ARMOR");
            lbl_tokeninfo.SetText("YOUR VEHICLE UPGRADE TOKENS:");
            break;
         case eOpenType.upgrade_weapon_damage:
            lbl_title.SetText("UPGRADE WEAPON DAMAGE");
            lbl_tokeninfo.SetText("YOUR WEAPON UPGRADE TOKENS:");
            break;
         case eOpenType.upgrade_weapon_reload:
            lbl_title.SetText("UPGRADE WEAPON COOLDOWN");
            lbl_tokeninfo.SetText("YOUR WEAPON UPGRADE TOKENS:");
            break;
         case eOpenType.vehicle:
            lbl_title.SetText("BUY A NEW VEHICLE");
            lbl_tokeninfo.SetText("YOUR VEHICLE TOKENS:");
            break;
         case eOpenType.weapon:
            lbl_title.SetText("BUY A NEW WEAPON");
            lbl_tokeninfo.SetText("YOUR WEAPON TOKENS:");
            break;
         case eOpenType.parts:
            lbl_title.SetText("BUY A NEW VEHICLE PART");
            lbl_tokeninfo.SetText("YOUR VEHICLE PART TOKENS:");
            break;
      }
      // Every info group and both action buttons are hidden first, then the case below turns on
      // only its own, so nothing from a previous open stays visible.
      go_vehicle_info.SetActive(false);
      go_weapon_info.SetActive(false);
      go_part_info.SetActive(false);
      go_upgrade_info.SetActive(false);
      btn_upgrade.gameObject.SetActive(false);
      btn_buy.gameObject.SetActive(false);
      // required, timer and the three tier types are filled by the case that matches openType.
      // Each case converts its source requirement into required and chooses the bronze, silver and
      // gold token types for its family.
      ItemRequirement required = new ItemRequirement();
      float timer = 0;
      RewardType token_bronze = RewardType.none;
      RewardType token_silver = RewardType.none;
      RewardType token_gold = RewardType.none;

      RewardType token_type = RewardType.none;
      int token_value = 0;
      switch (openType) {
         case eOpenType.upgrade_vehicle_fuel:
         case eOpenType.upgrade_vehicle_armor:
         case eOpenType.upgrade_weapon_damage:
         case eOpenType.upgrade_weapon_reload:
            GUI_Upgrade_Component.UpgradeLogic ul = (GUI_Upgrade_Component.UpgradeLogic)values[1];
            GUI_Upgrade_Component.UpgradeProperties prop = ul.GetProperties();
            go_upgrade_info.SetActive(true);
            required.Convert(prop.upgradeRequirement);
            timer = prop.upgradeDuration;

            // Fuel and armor draw on vehicle upgrade tokens, and damage and reload draw on weapon
            // upgrade tokens.
            if (openType == eOpenType.upgrade_vehicle_fuel || openType == eOpenType.upgrade_vehicle_armor) {
               token_bronze = RewardType.token_vehicle_upgrade_bronze;
               token_silver = RewardType.token_vehicle_upgrade_silver;
               token_gold = RewardType.token_vehicle_upgrade_gold;
            } else {
               token_bronze = RewardType.token_weapon_upgrade_bronze;
               token_silver = RewardType.token_weapon_upgrade_silver;
               token_gold = RewardType.token_weapon_upgrade_gold;
            }

            btn_upgrade.gameObject.SetActive(true);
            compUpgrade.Init(ul);
            break;
         case eOpenType.vehicle:
            go_vehicle_info.SetActive(true);
            eVehicle vhcId = (eVehicle)values[1];
            required.Convert(VehicleDatas.GetVehicleDatas((int)vhcId).Requirement);
            timer = VehicleDatas.GetVehicleDatas((int)vhcId).timer;
            token_bronze = RewardType.token_vehicle_bronze;
            token_silver = RewardType.token_vehicle_silver;
            token_gold = RewardType.token_vehicle_gold;

            btn_buy.gameObject.SetActive(true);
            compVehicle.Init(vhcId);
            break;
         case eOpenType.weapon:
            go_weapon_info.SetActive(true);
            ePartType partType = (ePartType)values[1];
            required.Convert(WeaponDatas.GetDatas(partType).Requirement);
            timer = WeaponDatas.GetDatas(partType).timer;
            token_bronze = RewardType.token_weapon_bronze;
            token_silver = RewardType.token_weapon_silver;
            token_gold = RewardType.token_weapon_gold;

            btn_buy.gameObject.SetActive(true);
            compWeapon.Init(partType);
            break;
         case eOpenType.parts:
            go_part_info.SetActive(true);
            Vehicle vehicle = CGame.Instance.GetVehicle();
            Part p = (Part)values[1];
            required.Convert(p.Requirement);
            timer = p.UpgradeTime;
            token_bronze = RewardType.token_vehicle_parts_bronze;
            token_silver = RewardType.token_vehicle_parts_silver;
            token_gold = RewardType.token_vehicle_parts_gold;

            btn_buy.gameObject.SetActive(true);
            compPart.Init(p);
            break;
      }
      // Coin and gold labels are filled even for a zero cost. Their rows are hidden further down
      // and shown again only when the cost is above zero.
      lbl_time.SetText(Util.GetFormattedTime3(timer));
      lbl_coins.SetText(Util.FormatCash(required.Get(RewardType.coin)));
      lbl_golds.SetText(Util.FormatCash(required.Get(RewardType.gold)));
      // Picks the first tier with a non-zero cost, checking bronze, then silver, then gold. If a
      // requirement asks for 0 bronze and 5 silver, token_type becomes silver and token_value
      // becomes 5. Only that one tier is charged in the display.
      if (required.Get(token_bronze) > 0) {
         token_type = token_bronze;
         token_value = required.Get(token_bronze);
         spr_token_req.Set(CGame.Instance.storage.GetRewardIcon(token_type));
      } else if (required.Get(token_silver) > 0) {
         token_type = token_silver;
         token_value = required.Get(token_silver);
         spr_token_req.Set(CGame.Instance.storage.GetRewardIcon(token_type));
      } else if (required.Get(token_gold) > 0) {
         token_type = token_gold;
         token_value = required.Get(token_gold);
         spr_token_req.Set(CGame.Instance.storage.GetRewardIcon(token_type));
      } else {
         // go_Token is hidden when no token tier is required.
         go_Token.SetActive(false);
      }
      if (token_type != RewardType.none) {
         go_Token.SetActive(true);
      }
      // Counts and icons for all three tiers are shown whatever tier is charged, so the player can
      // compare them.
      lbl_tokenHave_bronze.SetText(Util.FormatCash(User.Params[token_bronze]));
      lbl_tokenHave_silver.SetText(Util.FormatCash(User.Params[token_silver]));
      lbl_tokenHave_gold.SetText(Util.FormatCash(User.Params[token_gold]));

      spr_token_have_bronze.Set(CGame.Instance.storage.GetRewardIcon(token_bronze));
      spr_token_have_silver.Set(CGame.Instance.storage.GetRewardIcon(token_silver));
      spr_token_have_gold.Set(CGame.Instance.storage.GetRewardIcon(token_gold));

      spr_token_convert_silver.Set(CGame.Instance.storage.GetRewardIcon(token_silver));
      spr_token_convert_gold.Set(CGame.Instance.storage.GetRewardIcon(token_gold));

      lbl_token.SetText(Util.FormatCash(token_value));
      go_Coin.SetActive(false);
      go_Gold.SetActive(false);
      go_coins_badge.SetActive(false);
      go_golds_badge.SetActive(false);
      go_token_badge.SetActive(false);
      // Set non-zero by each shortage: 1 for coins, 2 for gold, 3 for tokens. A later shortage
      // overwrites an earlier one. Only zero versus non-zero is used, to switch between the buy
      // and cannot-buy visuals.
      int error = 0;

      Color colError = new Color(0.8f, 0.2f, 0.2f);
      if (required.Get(RewardType.coin) > 0) {
         go_Coin.SetActive(true);
         // A shortage shows the badge and turns the cost label red. For example, a cost of 500
         // coins with 300 owned marks the coin row.
         if (required.Get(RewardType.coin) > User.Params[RewardType.coin]) {
            go_coins_badge.SetActive(true);
            lbl_coins.color = colError;
            error = 1;
         }
      }
      if (required.Get(RewardType.gold) > 0) {
         go_Gold.SetActive(true);
         if (required.Get(RewardType.gold) > User.Params[RewardType.gold]) {
            go_golds_badge.SetActive(true);
            lbl_golds.color = colError;
            error = 2;
         }
      }
      // This check has no greater-than-zero guard, unlike coin and gold. It runs with whatever
      // token_type the tier selection left.
      if (required.Get(token_type) > User.Params[token_type]) {
         go_token_badge.SetActive(true);
         lbl_token.color = colError;
         error = 3;
      }
      go_buy.SetActive(error == 0);
      go_buy_not.SetActive(!(error == 0));

      // Input is cleared again after the base show so it stays off while the four tutorial steps
      // run in order. It is turned on only once all of them have finished.
      yield return GUI_2D.Instance.StartCoroutine(base.Show());
      inputEnabled = false;

      yield return GUI_2D.Instance.StartCoroutine(MenuTutorial.ShowIE(MenuTutorial.eID.upgradeArmor, 1));
      yield return GUI_2D.Instance.StartCoroutine(MenuTutorial.ShowIE(MenuTutorial.eID.upgradeFuel, 2));
      yield return GUI_2D.Instance.StartCoroutine(MenuTutorial.ShowIE(MenuTutorial.eID.customization, 4));
      yield return GUI_2D.Instance.StartCoroutine(MenuTutorial.ShowIE(MenuTutorial.eID.buyWeapon, 2));

      inputEnabled = true;
      // Keeps this coroutine alive for as long as the panel is shown, so a caller waiting on Show
      // resumes only after the panel has closed.
      while (isShown) {
         yield return 0;
      }
   }

   /// <summary>
   /// The else-if chain means at most one button acts per frame.
   /// </summary>
   protected override void Update() {
      base.Update();
      // Each tap starts its coroutine without waiting and without turning input off. A second tap
      // before the first close finishes can start the same action again, except buy, which OnBuy
      // ignores while one is still running.
      if (GUI_2D.Instance.tappedObject != null) {
         if (GUI_2D.Instance.tappedObject == btn_close) {
            GUI_2D.Instance.StartCoroutine(OnClose());
         } else if (GUI_2D.Instance.tappedObject == btn_upgrade) {
            GUI_2D.Instance.StartCoroutine(OnUpgrade());
         } else if (GUI_2D.Instance.tappedObject == btn_buy) {
            GUI_2D.Instance.StartCoroutine(OnBuy());
         } else if (GUI_2D.Instance.tappedObject == btn_store) {
            // The store opens on index 2 when the coin cost row is visible, and on index 3
            // otherwise.
            GUI_2D.Instance.StartCoroutine(OnStore(go_Coin.activeSelf ? 2 : 3));
         } else if (GUI_2D.Instance.tappedObject == btn_openbox) {
            GUI_2D.Instance.StartCoroutine(OnStore(1));
         } else if (GUI_2D.Instance.tappedObject == btn_craft) {
            // The craft button opens the inventory at index 0, through the same close-then-open
            // path as the store.
            GUI_2D.Instance.StartCoroutine(OnInventory(0));
         }
      }
   }

   #region ANIM
   /// <summary>
   /// All three animation hooks drive the single go_anim root, using the top-edge show and hide
   /// variants.
   /// </summary>
   public override void PrepareShowAnim() {
      GUIAnimation.PrepareAnimation(go_anim);
   }

   public override IEnumerator PlayShowAnim() {
      yield return GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayShowAnim_TOP(go_anim));
   }

   public override IEnumerator PlayHideAnim() {
      yield return GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayHideAnim_TOP(go_anim));
   }
   #endregion

   #region INPUTS
   /// <summary>
   /// Also assigned to OnCloseAction in Show.
   /// </summary>
   public IEnumerator OnClose() {
      yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_UpgradePanel>());
   }

   /// <summary>
   /// Closes the menu highlight before running the upgrade, so the upgrade starts only after that
   /// close has finished. There is no guard here against repeated taps.
   /// </summary>
   public IEnumerator OnUpgrade() {
      SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
      yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_MenuHighlight>());
      yield return GUI_2D.Instance.StartCoroutine(compUpgrade.Upgrade());
   }

   /// <summary>
   /// If a purchase is already running, the call returns immediately. For upgrade open types none
   /// of the branches match, so the flag is simply set and cleared again.
   /// </summary>
   public IEnumerator OnBuy() {
      if (buying)
         yield break;
      buying = true;
      SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
      yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_MenuHighlight>());

      if (openType == eOpenType.vehicle) {
         yield return GUI_2D.Instance.StartCoroutine(compVehicle.Buy());
      } else if (openType == eOpenType.weapon) {
         yield return GUI_2D.Instance.StartCoroutine(compWeapon.Buy());
      } else if (openType == eOpenType.parts) {
         yield return GUI_2D.Instance.StartCoroutine(compPart.Buy());
      }
      buying = false;
   }
   #endregion

   #region CALLBACK
   /// <summary>
   /// Mutes garage sounds when they exist, closes this panel through OnCloseAction, then closes
   /// every menu before opening the store at idx with no reward filter. The store's back button is
   /// hidden while the current level is the garage.
   /// </summary>
   public IEnumerator OnStore(int idx) {
      SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

      if (GarageSounds.instance != null)
         GarageSounds.instance.Mute_Sounds(true);

      yield return GUI_2D.Instance.StartCoroutine(OnCloseAction());
      yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseAllMenu());
      yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowStore(idx, RewardType.none));

      GUI_2D.Instance.Get<GUI_Store>().SetBackButtonVisible(!(CGame.Level == eLevel.Garage));
   }

   /// <summary>
   /// Follows the same sequence as OnStore, but hides the map without waiting and then waits for
   /// the inventory screen to open at idx.
   /// </summary>
   public IEnumerator OnInventory(int idx) {
      SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

      if (GarageSounds.instance != null)
         GarageSounds.instance.Mute_Sounds(true);

      yield return GUI_2D.Instance.StartCoroutine(OnCloseAction());
      yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseAllMenu());
      GUI_2D.Instance.ShowMap(false);
      yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Inventory>(idx));
   }
   #endregion
}
