/*
 * Renders one player slot of a guild war building, in an attacker view or a defender view. Refresh
 * takes the building info and its player, which may be null for an empty slot. It compares the
 * player's guild with the local user's guild to choose the view, creates or updates a battle card
 * with HP and AP, and starts a penalty countdown when that opponent was attacked recently. Update
 * dispatches button taps and ticks the countdown label. In the attack flow, OnAttack checks
 * destruction and energy, then asks GuildWarManager for the opponent's info. The public
 * OnPlayerInfoArrived entry point then closes the overlays and opens the attack popup.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class GUI_GuildWar_Defender : MonoBehaviour {
	public Transform btnBgr;

    public TextMesh lbl_name;

	[Header("Attacker")]
    public GameObject go_attack;
	public GameObject go_attacked;
    public Transform tr_battlecardSlot;
    public GameObject go_notAttacked;
    public Transform btn_attack;
	public GameObject go_penaltyTimer;
	public TextMesh lbl_penaltyTimer;

    [Header("Defender")]
    public GameObject go_defend;
    public Transform tr_defendBattlecardSlot;
    public Transform btn_change;
    public Transform btn_useItem;

    public Transform btn_occupying;
    public GameObject go_occupying;
    public GameObject go_emptySlot;

    [Space(20)]
    public GUI_BattleCard_Combined p_battleCard;

	/// <summary>
	/// Returns the player passed to the last Refresh, which is null when the slot is empty.
	/// </summary>
	public GuildWar_PlayerInfo PlayerInfo { get { return playerInfo; } }
    GuildWar_PlayerInfo playerInfo;
    /// <summary>
    /// Created on the first Refresh that shows a card; later refreshes call battleCard.Refresh
    /// instead, so battleCard.Init receives only the first player.
    /// </summary>
    GUI_BattleCard_Combined battleCard;

    /// <summary>
    /// BuildingID 0 marks the central building; both flags are updated only when a player is
    /// present.
    /// </summary>
    bool isCentralBuilding;
    bool isAttacking;

    GuildWar_BuildingInfo buildingInfo;

    public void RenderVehicle()
    {
        if (battleCard != null)
        {
            battleCard.RenderVehicle();
        }
    }

    public void Refresh (GuildWar_BuildingInfo buildingInfo, GuildWar_PlayerInfo _playerInfo)
    {
        playerInfo = _playerInfo;
        this.buildingInfo = buildingInfo;

        if (playerInfo != null)
        {
            isCentralBuilding = (buildingInfo.BuildingID == 0);
            // The attacker view applies when the slot's player is in a different guild from the
            // local user.
            isAttacking = (playerInfo.GuildID != User.Me.GuildID);

			lbl_name.SetText( playerInfo.Name );

            go_attack.SetActive(isAttacking);
			// For incognito players the attacked panel is hidden and the not-attacked panel is
			// shown instead.
			go_attacked.SetActive(false == playerInfo.Incognito);
			go_notAttacked.SetActive(playerInfo.Incognito);
			go_defend.SetActive(!isAttacking);
            go_occupying.SetActive(false);
            go_emptySlot.SetActive(false);

            btn_change.gameObject.SetActive(playerInfo.ID == User.Me.ID);
            btn_useItem.gameObject.SetActive(playerInfo.ID != User.Me.ID);
			btn_useItem.gameObject.SetActive(false);

			// Enemy cards go in the attack slot and cards of the local user's own guild go in the
			// defend slot.
			Transform trSlot = isAttacking ? tr_battlecardSlot : tr_defendBattlecardSlot;

            // A card is built for own-guild players at all times, and for enemies only when they
            // are not incognito.
            if(isAttacking == false || playerInfo.Incognito == false) {
	            if (battleCard == null)
	            {
	                battleCard = Instantiate(p_battleCard, trSlot) as GUI_BattleCard_Combined;
	                battleCard.transform.localScale = V3.one;
	                battleCard.transform.localPosition = V3.zero;
	                battleCard.Init(playerInfo);
	            }
	            else 
	            {
	                battleCard.Refresh();
	            }

                // hp and ap
				HPAndAPData hpAndAp = UserInfo.GetBattlePoints( playerInfo.BuildingID, playerInfo, null, false )[0];

                // The first entry returned by GetBattlePoints for this player's building is stored
                // on the card and also drives its HP and AP display.
                battleCard.HpAndApData = hpAndAp;

                battleCard.SetHp(hpAndAp.HP);
                battleCard.SetAp(hpAndAp.AP);

				battleCard.go_highlight.SetActive( playerInfo.ID == User.Me.ID );
            }
            

			if (isAttacking) {
				// DateTime.MinValue means no earlier attack on this player and building, so no
				// penalty applies.
				DateTime lastAttack = GuildWarManager.Instance.GetLastAttackTime( PlayerInfo.ID, playerInfo.BuildingID );
				
				if (lastAttack > DateTime.MinValue) {
					// For example, a last attack at 12:00:00 with a penalty of 300 seconds gives a
					// next attack time of 12:05:00. The timer shows only while that moment is
					// still ahead of the server time.
					nextAttackTime = lastAttack.AddSeconds( GameDatas.GUILD_WAR_ATTACKING_SAME_OPPONENT_PENALTY_SEC );
					
					go_penaltyTimer.SetActive( nextAttackTime > ServerCommunication.Instance.GetServerTime() );
					
					// Shifted by the server time difference so that Update can compare it against
					// the local DateTime.Now.
					nextAttackTime -= ServerCommunication.Instance.GetServerTimeDiff();
				} else {
					go_penaltyTimer.SetActive( false );
				}
			}
        }
        else 
        {
            go_attack.SetActive(false);
            go_defend.SetActive(false);

			lbl_name.SetText( string.Empty );

            // Set when the local user's own entry sits at BuildingID 0 in the current war's player
            // list. In that case the empty-slot marker is shown instead of the occupying option.
            bool opponentNotFound = false;
            if (GuildWarManager.Instance.actualGuildWar_playerInfos != null)
            {
                foreach (GuildWar_PlayerInfo pInfo in GuildWarManager.Instance.actualGuildWar_playerInfos)
                {
                    if (pInfo.BuildingID == 0 && pInfo.ID == User.Me.ID)
                    {
                        opponentNotFound = true;
                        break;
                    }
                }
            }

            go_occupying.SetActive(!opponentNotFound);
            go_emptySlot.SetActive(opponentNotFound);
        }

    }

	public void Update() 
	{
		// Taps are handled only while GUI_2D reports that input is enabled.
		if (GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.IsInputEnabled() ) {
            if (GUI_2D.Instance.tappedObject == btn_attack) {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(OnAttack());
            } else if (GUI_2D.Instance.tappedObject == btn_change) {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(OnChange());
            } else if (GUI_2D.Instance.tappedObject == btn_useItem) {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(OnUseItem());
            } else if (GUI_2D.Instance.tappedObject == btn_occupying) {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(OnOccupying());
            }
        }

        // DateTime.MinValue means no penalty countdown is running.
        if (nextAttackTime > DateTime.MinValue) {
            remainingTime = nextAttackTime - DateTime.Now;
            
            // The label is rewritten only when the seconds component changes, so roughly once per
            // second. _lastTime starts at -1 so that the first tick always writes.
            if (_lastTime != remainingTime.Seconds) {
	            lbl_penaltyTimer.SetText( remainingTime.TotalSeconds.ToTimeString( true ) );
                _lastTime = remainingTime.Seconds;

                // Checked only on frames where the displayed second changes. When time is up, the
                // countdown stops and the timer is hidden.
                if (remainingTime.TotalSeconds <= 0.0d) {
                    nextAttackTime = DateTime.MinValue;
                    go_penaltyTimer.SetActive( false );
                }
            }
        }
    }

    public IEnumerator OnSelect()
    {
        yield return 0;
    }

	/// <summary>
	/// Holds the last seconds component that was written to the penalty label.
	/// </summary>
	int _lastTime = -1;

	/// <summary>
	/// The local-clock time at which the same-opponent penalty ends, set by Refresh and cleared by
	/// Update.
	/// </summary>
	DateTime nextAttackTime = DateTime.MinValue;

	TimeSpan remainingTime = TimeSpan.Zero;

    IEnumerator OnAttack()
    {
        // The checks run in order: a destroyed target building, then a destroyed own building when
        // GUILD_WAR_USE_ATTACKER_PENALTY is on, then the energy of the first entry in
        // myPlayerInfos. Any failing check shows a popup and stops the attack.
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();

		if (playerInfo != null) {
			if (playerInfo != null && GuildWarManager.Instance.IsPlayerBuildingDestroyed(playerInfo) == true) {
				yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>("Building destroyed", "The building has been destroyed.\nIt can't be attacked now.");
				yield break;
			}

			if (GameDatas.GUILD_WAR_USE_ATTACKER_PENALTY && GuildWarManager.Instance.IsMyPlayerBuildingDestroyed() == true) {
				yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>("INFO", "You can't attack now!\n\nYour defensive building has been destroyed and it is being rebuilt.");
                yield break;
            }

			if (GuildWarManager.Instance.myPlayerInfos != null && GuildWarManager.Instance.myPlayerInfos.Count > 0 && GuildWarManager.Instance.myPlayerInfos[0] != null && GuildWarManager.Instance.myPlayerInfos[0].Energy > 0) {
				// The validating overlay stays up until OnPlayerInfoArrived_IE closes it after the
				// requested info comes back.
				yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
				GuildWarManager.Instance.GuildWar_GetPlayerInfo( playerInfo.ID, playerInfo.GuildID, playerInfo.BuildingID );
			} else {
				yield return GUI_2D.Instance.ShowIE<GUI_OutOfBattleEnergy_Popup>();
			}
		}
    }

    public void OnPlayerInfoArrived(GuildWar_PlayerInfo playerInfo)
    {
        GUI_2D.Instance.StartCoroutine(OnPlayerInfoArrived_IE(playerInfo));
    }

    public IEnumerator OnPlayerInfoArrived_IE(GuildWar_PlayerInfo playerInfo)
    {
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return GUI_2D.Instance.CloseIE<GUI_GuildWar_BuildingPopup>();
        // Started on GUI_2D rather than on this component, so the popup's coroutine does not
        // depend on this slot's object staying active.
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_GuildWar_AttackPopup>(playerInfo.ID, playerInfo.GuildID, playerInfo.BuildingID));
        yield break;
    }

    IEnumerator OnChange()
    {
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return GUI_2D.Instance.CloseIE<GUI_GuildWar_BuildingPopup>();

        // Opening the change flow completes the tutorial step for changing the defensive vehicle.
        MenuTutorial.Complete(MenuTutorial.eID.guildwar_change_defensive_vehicle);

        // Each case passes a different single true flag to the car select popup: central building,
        // attacking, or defending. All three pass the building's ID.
        if (isCentralBuilding)
        {
            yield return GUI_2D.Instance.ShowIE<GUI_CarSelect_Popup>(GuildManager.gameMode, false, false, true, buildingInfo.BuildingID);
        }
        else
        {
            if (isAttacking)
            {
                yield return GUI_2D.Instance.ShowIE<GUI_CarSelect_Popup>(GuildManager.gameMode, false, true, false, buildingInfo.BuildingID);
            }
            else
            {
                yield return GUI_2D.Instance.ShowIE<GUI_CarSelect_Popup>(GuildManager.gameMode, true, false, false, buildingInfo.BuildingID);
            }
        }
    }

    IEnumerator OnOccupying()
    {
        // Does nothing when the local user already holds BuildingID 0 in the current war.
        // Otherwise it closes the building popup and opens car select with the central-building
        // flag.
        if (buildingInfo != null && GuildWarManager.Instance.actualGuildWar_playerInfos != null)
        {
            foreach (GuildWar_PlayerInfo pInfo in GuildWarManager.Instance.actualGuildWar_playerInfos)
            {
                if (pInfo.BuildingID == 0 && pInfo.ID == User.Me.ID)
                {
                    yield break;
                }
            }
        }

        yield return GUI_2D.Instance.CloseIE<GUI_GuildWar_BuildingPopup>();
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_CarSelect_Popup>(GuildManager.gameMode, false, false, true, buildingInfo.BuildingID));
    }

	IEnumerator OnUseItem()
	{
        dUseItem useItem = OnUseUserItem;

        // The item list is limited to the guild war building item category, and OnUseUserItem runs
        // as the selection callback.
        yield return GUI_2D.Instance.ShowIE<GUI_ItemList_Popup>(new System.Collections.Generic.HashSet<eItemCategory>(default(eItemCategoryComparer)) { eItemCategory.userGuildWarBuildingActiveItem },
                                                                useItem, 0, false);
            
		yield break;
	}

	IEnumerator OnUseUserItem(DItem item, int slot)
	{
		// A null selection does nothing. Otherwise one unit of the item is wrapped in a reward and
		// sent to GuildWarManager for this slot's player, with the validating overlay shown first.
		if (item != null) {
			DReward items = new DReward(){ Items = new Dictionary<DItem, int>(){ {item, 1} } };

		yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
			GuildWarManager.Instance.GuildWar_AddUserItemToPlayer( playerInfo.ID, playerInfo.GuildID, items );
		}
	}
}
