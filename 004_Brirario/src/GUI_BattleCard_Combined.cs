/*
 * Shows one player's card with vehicle and weapon names, levels, HP and AP, ability texts,
 * socketed items, optional percentage stats and a rendered vehicle image. Init must run first: it
 * stores the player info and flags, resets the card to its front side with placeholder labels,
 * then calls Refresh, which reads everything from that player info. Update polls the shared GUI_2D
 * tapped object every frame and starts the info flip and tooltip coroutines on GUI_2D. The vehicle
 * image loads asynchronously through VehicleImageLoader, and OnVehicleLoaded applies it only if
 * the card still exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Brirario.Game.VehicleManaging;

public class GUI_BattleCard_Combined : MonoBehaviour
{
    public Transform btnBgr; 
    [Header("GameObjects")]
    public GameObject go_normal;
    public GameObject go_info;
    public GameObject go_highlight;
    public GameObject go_mask;
    [Header("Buttons")]
    public Transform btn_info;
    public Transform btn_info_back;
    [Header("Datas")]
    public TextMesh lbl_vhcName;
    public TextMesh lbl_vhcLevel;
    public TextMesh lbl_wpnName;
    public TextMesh lbl_wpnLevel;
    public TextMesh lbl_attack;
    public TextMesh lbl_hp;
    public MeshRenderer mshCar;
    public GameObject goSelected;
    public GameObject goLoading;
    public GameObject goLevelCar;
    public GameObject goLevelGun;
    [Header("Infos")]
    public TextMesh lbl_vhcName2;
    public TextMesh lbl_wpnName2;
    public TextMesh[] vehicle_basic_abilities;
    public TextMesh[] vehicle_item_abilities;
    public TextMesh[] weapon_basic_abilities;
    public TextMesh[] weapon_item_abilities;
    [Header("Slots")]
    public GUI_ItemDisplaySlot[] vehicleSocketSlots;
    public GUI_ItemDisplaySlot[] weaponSocketSlots;
    [Header("Stats")]
    public GameObject go_stats;
    public TextMesh lbl_stats_critical;
    public TextMesh lbl_stats_dodge;
    public TextMesh lbl_stats_counter;
    [Header("VFX")]
    public GameObject go_VFX;
    [Header("Tooltip")]
    public GameObject go_tooltip;
    public Transform btn_tooltip_hp;
    public Transform btn_tooltip_ap;
    public Transform btn_tooltip_level;
    public Transform btn_tooltip_level2;

    /// <summary>
    /// Source of all displayed data; Refresh and RenderVehicle dereference it without a null check,
    /// so Init must have set it first.
    /// </summary>
    private GuildWar_PlayerInfo playerInfo;
    /// <summary>
    /// Chooses between the battle start parameters and the plain defense and attack points in
    /// Refresh, and whether the card's Animation runs.
    /// </summary>
    private bool isInBattle;
    // Data that should be displayed for HP and AP Tooltips
    private HPAndAPData hpAndApData;

    /// <summary>
    /// When false, Refresh skips the image request and a caller has to call RenderVehicle itself.
    /// </summary>
    private bool autoRenderVehicle = true;

    /// <summary>
    /// A sentinel below any clamped HP (which is 0 or more), so the first SetHp after Init always
    /// writes the label.
    /// </summary>
    private int _lastHp = -100;

    /// <summary>
    /// The card never fills this itself; whatever a caller stored here is passed to the HP and AP
    /// tooltips when they are tapped.
    /// </summary>
    public HPAndAPData HpAndApData
    {
        get { return hpAndApData; }
        set { hpAndApData = value; }
    }

    public void Init(GuildWar_PlayerInfo playerInfo, bool isInBattle = false, bool autoRenderVehicle = true)
    {
        this.playerInfo = playerInfo;
        this.isInBattle = isInBattle;

        goSelected.SetActive (false);
        go_highlight.SetActive (false);

        go_normal.SetActive(true);
        go_info.SetActive(false);
        go_stats.SetActive(false);

        // Must be reset together with the "-" placeholder. Otherwise a SetHp with the same value
        // as before Init would be skipped and the label would keep showing "-".
        _lastHp = -100;
        lbl_hp.SetText ("-", eFont.Font1);
        lbl_attack.SetText ("-", eFont.Font1);

        // The Animation component is optional; when present it only plays while the card is used
        // in battle.
        Animation selectAnim = GetComponent<Animation>();
        if (selectAnim != null) {
            selectAnim.enabled = isInBattle;
        }

        this.autoRenderVehicle = autoRenderVehicle;

        Refresh ();
    }

    /// <summary>
    /// Every active card runs this check, but each one only reacts when the tapped object is one of
    /// its own buttons. The coroutines run on GUI_2D, so they do not depend on this card's own
    /// active state.
    /// </summary>
    void Update()
    {
        if (GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.IsInputEnabled())
        {
            if (GUI_2D.Instance.tappedObject == btn_info)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(OnInfo());
            }
            else if (GUI_2D.Instance.tappedObject == btn_info_back)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(OnInfoBack());
            }
            else if (GUI_2D.Instance.tappedObject == btn_tooltip_level)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                // The level tooltip is anchored to the car level object so it appears next to that
                // label.
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Tooltip>(new GUI_Tooltip.TooltipData_CarLevel() { parent = goLevelCar.transform }));
            }
            else if (GUI_2D.Instance.tappedObject == btn_tooltip_level2)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Tooltip>(new GUI_Tooltip.TooltipData_GunLevel() { parent = goLevelGun.transform }));
            }
            else if (GUI_2D.Instance.tappedObject == btn_tooltip_hp)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(OnToolTipHP()); 
            }
            else if (GUI_2D.Instance.tappedObject == btn_tooltip_ap)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(OnToolTipAP());
            }
        }
    }

    /// <summary>
    /// Negative HP is clamped to 0, and unchanged values skip SetText. For example, SetHp(-5) shows
    /// "0", and a following SetHp(0) does nothing.
    /// </summary>
    public void SetHp(int hp)
    {
        hp = Mathf.Max(0, hp);
        if (hp != _lastHp)
        {
            _lastHp = hp;
            lbl_hp.SetText(Util.FormatCash(hp), eFont.Font1);
        }
    }

    /// <summary>
    /// Unlike SetHp there is no cache, so the label is rewritten on every call.
    /// </summary>
    public void SetAp(int ap)
    {
        lbl_attack.SetText(Util.FormatCash(Mathf.Max(0, ap)), eFont.Font1);
    }

    public void Refresh()
    {
        DVehicle vehicle = playerInfo.Vehicle;
        DWeapon weapon = playerInfo.Weapon;

        lbl_vhcName.SetText(vehicle != null && vehicle.Data != null ? vehicle.Data.Name() : "Unknown vehicle", eFont.Font1);
        lbl_vhcName2.SetText(vehicle != null && vehicle.Data != null ? vehicle.Data.Name() : "Unknown vehicle", eFont.Font1);

        lbl_wpnName.SetText(weapon != null && weapon.Data != null ? weapon.Data.Name() : "Unknown weapon", eFont.Font1);
        lbl_wpnName2.SetText(weapon != null && weapon.Data != null ? weapon.Data.Name() : "Unknown weapon", eFont.Font1);

        // Evolve levels are shown one higher, so a stored level of 0 displays as "1".
        lbl_vhcLevel.SetText((playerInfo.VehicleEvolveLevel + 1).ToString(), eFont.Font1);
        lbl_wpnLevel.SetText((playerInfo.WeaponEvolveLevel + 1).ToString(), eFont.Font1);
        // The percentage stats are only written in battle; whether go_stats is visible is left to
        // SetStatsEnabled.
        if (isInBattle)
        {
            SetCounterChance(playerInfo.startParams.counterChance);
            SetCriticalChance(playerInfo.startParams.critChance);
            SetDodgeChance(playerInfo.startParams.dodgeChance);

            SetHp(playerInfo.startParams.startHP);
            SetAp(playerInfo.startParams.startAP);
        }
        else
        {
            SetHp((int)playerInfo.DefensePoints);
            SetAp((int)playerInfo.AttackPoints);
        }

        // Refresh the Model of the Vehicle
        if (vehicle != null)
        {
            if (autoRenderVehicle)
            {
                RenderVehicle();
            }
        }

        #region Refresh Datas
        // The counter carries over into the following loop, so labels past the last ability show
        // "-". For example, 2 abilities and 4 labels give texts at 0 and 1 and "-" at 2 and 3.
        int i = 0;
        if (vehicle != null && vehicle.Data != null && vehicle.Data.stockParameters != null && vehicle.Data.stockParameters.abilities != null)
        {
            foreach (var item in vehicle.Data.stockParameters.abilities.Items)
            {
                vehicle_basic_abilities[i].SetText(item.Key.Description, eFont.Font1);
                i++;
            }
        }
        else
        {
            // A missing vehicle also ends up here, and its labels still fall through to "-".
            Debug.LogError("Missing abilities: " + vehicle);
        }

        for (; i < vehicle_basic_abilities.Length; i++)
        {
            vehicle_basic_abilities[i].SetText("-", eFont.Font1);
        }

        // The same fill-then-pad pattern for the weapon's stock abilities.
        i = 0;
        if (weapon != null && weapon.Data.stockParameters.abilities != null)
        {
            foreach (var item in weapon.Data.stockParameters.abilities.Items)
            {
                weapon_basic_abilities[i].SetText(item.Key.Description, eFont.Font1);
                i++;
            }
        }
        for (; i < weapon_basic_abilities.Length; i++)
        {
            weapon_basic_abilities[i].SetText("-", eFont.Font1);
        }

        i = 0;
        // Modifiers are keyed by socket index. A filled socket is always shown, while an empty one
        // is shown only if its index is below the vehicle's socketSlotCount. With 4 slots, a count
        // of 2 and a modifier at key 0, slot 0 shows the item, slot 1 an empty socket, and slots 2
        // and 3 are hidden.
        for (; i < vehicleSocketSlots.Length; i++)
        {
            if (vehicle != null && vehicle.modifiers != null && vehicle.modifiers.ContainsKey(i) && vehicle.modifiers[i] != null)
            {
                vehicleSocketSlots[i].gameObject.SetActive(true);
                vehicleSocketSlots[i].SetItem(vehicle.modifiers[i], 1, false, false, false);
                // There may be fewer item ability labels than slots, hence the length guard.
                if (vehicle_item_abilities.Length > i) vehicle_item_abilities[i].SetText(vehicle.modifiers[i].Description, eFont.Font1);
            }
            else
            {
                vehicleSocketSlots[i].gameObject.SetActive(vehicle != null && vehicle.Data != null && i < vehicle.Data.socketSlotCount);
                vehicleSocketSlots[i].SetEmptySocket(true, false);
                if (vehicle_item_abilities.Length > i) vehicle_item_abilities[i].SetText("-", eFont.Font1);
            }
        }

        // Here i equals the slot count, so only item ability labels beyond the number of slots are
        // cleared.
        for (; i < vehicle_item_abilities.Length; i++)
        {
            vehicle_item_abilities[i].SetText("-", eFont.Font1);
        }

        // Adjust Position, to center the row
        int slotCount = vehicle != null && vehicle.Data != null ? vehicle.Data.socketSlotCount : 0;
        if (slotCount > 0)
        {
            // widthPerSlot always comes out as 55, so x = -27.5·count + 27.5 + 55·s. With 3 slots
            // this gives -55, 0 and 55, centred on the parent; y and z are kept.
            float totalWidth = slotCount * 55;
            float widthPerSlot = totalWidth / slotCount;
            for (int s = 0; s < slotCount; s++)
            {
                Vector3 pos = vehicleSocketSlots[s].transform.localPosition;
                pos.x = (-totalWidth / 2.0f) + (widthPerSlot / 2.0f) + (s * widthPerSlot);

                vehicleSocketSlots[s].transform.localPosition = pos;
            }
        }

        i = 0;
        // Weapon sockets follow the same visibility rules as the vehicle sockets above.
        for (; i < weaponSocketSlots.Length; i++)
        {
            if (weapon != null && weapon.modifiers != null && weapon.modifiers.ContainsKey(i) && weapon.modifiers[i] != null)
            {
                weaponSocketSlots[i].gameObject.SetActive(true);
                weaponSocketSlots[i].SetItem(weapon.modifiers[i], 1, false, false, false);
                if (weapon_item_abilities.Length > i) weapon_item_abilities[i].SetText(weapon.modifiers[i].Description, eFont.Font1);
            }
            else
            {
                weaponSocketSlots[i].gameObject.SetActive(weapon != null && weapon.Data != null && i < weapon.Data.socketSlotCount);
                weaponSocketSlots[i].SetEmptySocket(true, false);
                if (weapon_item_abilities.Length > i) weapon_item_abilities[i].SetText("-", eFont.Font1);
            }
        }
        for (; i < weapon_item_abilities.Length; i++)
        {
            weapon_item_abilities[i].SetText("-", eFont.Font1);
        }

        // Adjust Position, to center the row
        slotCount = weapon != null && weapon.Data != null ? weapon.Data.socketSlotCount : 0;
        if (slotCount > 0)
        {
            // The same centring as for the vehicle row; with 2 slots the x positions are -27.5 and
            // 27.5.
            float totalWidth = slotCount * 55;
            float widthPerSlot = totalWidth / slotCount;
            for (int s = 0; s < slotCount; s++)
            {
                Vector3 pos = weaponSocketSlots[s].transform.localPosition;
                pos.x = (-totalWidth / 2.0f) + (widthPerSlot / 2.0f) + (s * widthPerSlot);

                weaponSocketSlots[s].transform.localPosition = pos;
            }
        }
        #endregion
    }

    /// <summary>
    /// The render list holds the player's own parts plus one extra DPart pairing the vehicle ID
    /// with the weapon's part ID, added only when both exist. The loading indicator stays on until
    /// an image arrives.
    /// </summary>
    public void RenderVehicle()
    {
        DVehicle vehicle = playerInfo.Vehicle;
        DWeapon weapon = playerInfo.Weapon;
        List<DPart> fullPartList = new List<DPart>();
        
        if(playerInfo.Parts != null)
        {
            fullPartList.AddRange(playerInfo.Parts);
        }

        if(vehicle != null && weapon != null)
        {
            fullPartList.Add(new DPart(vehicle.VehicleID, weapon.PartID));
        }

        if (vehicle != null)
        {
            goLoading.SetActive(true);
            RenderVehicle(vehicle.VehicleID, fullPartList);
        }
    }

    /// <summary>
    /// The request runs as a coroutine on GUI_2D with a memory-only cache and 256 resolution, and
    /// it reports back through OnVehicleLoaded.
    /// </summary>
    private void RenderVehicle(int vehicleID, List<DPart> partList = null)
    {
        GUI_2D.Instance.StartCoroutine(
            VehicleImageLoader.Load(
                vehicleID,
                parts: partList,
                cacheMode: VehicleImageLoader.eCacheMode.OnlyMemory,
                onImageLoaded: OnVehicleLoaded,
                vehicleSource: VehicleImageLoader.eVehicleSource.Opponent,
                imageResolution: 256)
        );
    }

    /// <summary>
    /// The callback can arrive after the card has been destroyed or re-initialised. Unity's
    /// overloaded equality makes a destroyed component compare equal to null, which is why this ==
    /// null is tested. A null sprite leaves the loading indicator visible.
    /// </summary>
    private void OnVehicleLoaded(Sprite sp)
    {
        // Is scene still present?
        if (this == null || gameObject == null || playerInfo == null || playerInfo.Vehicle == null) return;

        // Render vehicle
        if (sp != null)
        {
            goLoading.SetActive(false);
            SetVehicleTexture(sp);
        }
    }

    /// <summary>
    /// Reading material gives this renderer its own material instance, so changing shader, texture
    /// and colour affects only this card. The negative x scale mirrors the image horizontally, and
    /// the 384 by 192 scale makes the quad twice as wide as it is high.
    /// </summary>
    private void SetVehicleTexture(Sprite sprite)
    {
        if (sprite != null)
        {
            //set picture from sprite
            mshCar.material.shader = Shader.Find("DorleVio/GUI/cgTransparentAlphablended");
            mshCar.material.mainTexture = sprite.GetTexture();
            mshCar.material.color = Color.white;
            mshCar.gameObject.SetActive(true);
            mshCar.transform.localScale = new Vector3(-384, 192, 1);

            goLoading.SetActive(false);
        }
    }

    #region GUI Interface
    /// <summary>
    /// Flips the card to its info side; it yields once so it can be started as a coroutine.
    /// </summary>
    public IEnumerator OnInfo()
    {
        go_info.SetActive(true);
        go_normal.SetActive(false);

        yield return 0;
    }
    public IEnumerator OnInfoBack()
    {
        go_info.SetActive(false);
        go_normal.SetActive(true);
        yield return 0;
    }
    #endregion

    /// <summary>
    /// A null-tolerant toggle, since the mask object is optional.
    /// </summary>
    public void SetMaskEnabled(bool enable)
    {
        if (go_mask != null)
        {
            go_mask.SetActive(enable);
        }
    }

    /// <summary>
    /// Turning info off also flips an open info side back to the front. Otherwise the card could
    /// stay on the info side while the button that opened it is hidden.
    /// </summary>
    public void SetInfoEnabled (bool enable)
    {
        if (btn_info != null)
        {
            btn_info.gameObject.SetActive(enable);
        }

        if (!enable && go_info.activeSelf)
        {
            GUI_2D.Instance.StartCoroutine(OnInfoBack());
        }
    }

    /// <summary>
    /// The tooltip object and the socket item tooltips are switched together.
    /// </summary>
    public void SetTooltipEnabled (bool enable)
    {
        if (go_tooltip != null)
        {
            go_tooltip.SetActive(enable);
        }

        SetSocketTooltipsEnabled(enable);
    }

    public void SetSocketTooltipsEnabled(bool enable)
    {
        SetSocketTooltipsEnabled(weaponSocketSlots, enable);
        SetSocketTooltipsEnabled(vehicleSocketSlots, enable);
    }

    /// <summary>
    /// Leaves the slots visible and only turns off the BoxCollider2D on each slot's item display.
    /// Null arrays, null slots, slots without a display and displays without a collider are all
    /// skipped.
    /// </summary>
    private void SetSocketTooltipsEnabled(GUI_ItemDisplaySlot[] socketSlots , bool enable)
    {
        if (socketSlots != null)
        {
            GUI_ItemDisplay display = null;
            BoxCollider2D boxCollider = null;
            foreach (var slot in socketSlots)
            {
                if (slot != null)
                {
                    display = slot.GetItemDisplay();
                    if (display != null)
                    {
                        boxCollider = display.GetComponent<BoxCollider2D>();

                        if (boxCollider != null)
                        {
                            boxCollider.enabled = enable;
                        }
                    }
                }
            }
        }
    }

    public void SetStatsEnabled(bool enable)
    {
        if (go_stats != null)
        {
            go_stats.SetActive(enable);
        }
    }

    /// <summary>
    /// The raw integer is shown with "%" appended and no clamping, so 15 shows as "15%".
    /// </summary>
    public void SetCriticalChance(int val)
    {
        if (lbl_stats_critical != null)
        {
            lbl_stats_critical.SetText(val + "%", eFont.Font1);
        }
    }

    public void SetDodgeChance(int val)
    {
        if (lbl_stats_dodge != null)
        {
            lbl_stats_dodge.SetText(val + "%", eFont.Font1);
        }
    }

    public void SetCounterChance(int val)
    {
        if (lbl_stats_counter != null)
        {
            lbl_stats_counter.SetText(val + "%", eFont.Font1);
        }
    }

    /// <summary>
    /// Started from Update when the HP button is tapped; the tooltip gets the hpAndApData reference
    /// held at that moment.
    /// </summary>
    private IEnumerator OnToolTipHP()
    {
        // The tutorial steps run only after the tooltip coroutine has finished. Of the two HP hints
        // only the current one completes; showing the next hints then moves the tutorial chain on,
        // whichever card's HP was tapped.
        yield return GUI_2D.Instance.ShowIE<GUI_Tooltip>(new GUI_Tooltip.TooltipData_Battlecard_HP() { hpAndApData = hpAndApData });

        MenuTutorial.Complete(MenuTutorial.eID.guildwar_battlescreen_my_hp, true);
        MenuTutorial.Complete(MenuTutorial.eID.guildwar_battlescreen_opponent_hp, true);
        MenuTutorial.Show(MenuTutorial.eID.guildwar_battlescreen_opponent_hp);
        MenuTutorial.Show(MenuTutorial.eID.guildwar_battlescreen_my_ap);
    }

    /// <summary>
    /// Started from Update when the AP button is tapped, with the same hpAndApData hand-off as the
    /// HP tooltip.
    /// </summary>
    private IEnumerator OnToolTipAP()
    {
        // This is the same chain for attack points. It finishes the current AP hint, then moves on
        // to the opponent AP and fight hints.
        yield return GUI_2D.Instance.ShowIE<GUI_Tooltip>(new GUI_Tooltip.TooltipData_Battlecard_AP() { hpAndApData = hpAndApData });

        MenuTutorial.Complete(MenuTutorial.eID.guildwar_battlescreen_my_ap, true);
        MenuTutorial.Complete(MenuTutorial.eID.guildwar_battlescreen_opponent_ap, true);
        MenuTutorial.Show(MenuTutorial.eID.guildwar_battlescreen_opponent_ap);
        MenuTutorial.Show(MenuTutorial.eID.guildwar_battlescreen_fight);
    }
}
