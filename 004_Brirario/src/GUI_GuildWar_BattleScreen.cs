/*
 * Drives the guild war battle screen: Init builds the two battle cards from the attacker and
 * defender info, fills both guild headers and prepares a pool of socket effects, and
 * ShowGuildInfos plays the intro before it enables taps. A tap on the fight button hides the
 * screen and switches the game to the guild cinematic state. Each cutscene step is then passed to
 * PlayCardAnim, which plays its clip, shows each side's damage after a per-clip delay and, one
 * second later, runs UpdateCarStats. params_A and params_B hold the last committed HP and chances,
 * so each step's damage and stat-gain effects are measured against the previous step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_GuildWar_BattleScreen : MonoBehaviour
{
	/// <summary>
	/// Seconds from the start of a cutscene clip until the struck side's damage number and HP
	/// appear; critical hits and counter-attacks land later, at 1.5 seconds.
	/// </summary>
	private const float ATTACK_DELAY = 1f;
	private const float CRITICAL_ATTACK_DELAY = 1.5f;
	private const float COUNTER_ATTACK_DELAY = 1.5f;

	private const string ITEM_VFX_CRITICAL = "GUI_Socket_Item_Critical";
	private const string ITEM_VFX_DODGE = "GUI_Socket_Item_Dodge";
	private const string ITEM_VFX_COUNTER = "GUI_Socket_Item_Counter";
	private const string ITEM_VFX_HEALTH = "GUI_Socket_Item_Health";

	/// <summary>
	/// Animation names passed to BattleSocketVFX when UpdateCarStats finds that a stat has risen.
	/// </summary>
	private const string VFX_CRITICAL = "GUI_Socket_Item_Critical_Temp";
	private const string VFX_DODGE = "GUI_Socket_Item_Dodge_Temp";
	private const string VFX_COUNTER = "GUI_Socket_Item_Counter_Temp";
	private const string VFX_HEALTH = "GUI_Socket_Item_Health_Temp";

	[Header("GuildInfo")]
	public GameObject go_guildInfo;

	public TextMesh lbl_guildName_A;
	public TextMesh lbl_guildTag_A;
	public TextMesh lbl_prestige_A;
	public ZZSprite zzs_regionFlag_A;
	public TextMesh lbl_regionName_A;
	public TextMesh lbl_vipLevel_A;
	public GuildFlag guildFlag_A;

	public TextMesh lbl_guildName_B;
	public TextMesh lbl_guildTag_B;
	public TextMesh lbl_prestige_B;
	public ZZSprite zzs_regionFlag_B;
	public TextMesh lbl_regionName_B;
	public TextMesh lbl_vipLevel_B;
	public GuildFlag guildFlag_B;

	public MeshRenderer warLogo;
	public Animation anim;
	public GameObject go_gradient;

	[Header ("BattleCards")]
	public GUI_BattleCard_Combined p_battleCard;
	public Transform tr_battleCard1Pos;
	public Transform tr_battleCard2Pos;

	public TextMesh lbl_damage_A;
	public TextMesh lbl_damage_B;

	[Space (20)]
	public Transform btn_fight;

	public Transform btn_speedUp;

	[Space (20)]
	public GameObject go_anim;

	[Header ("Socket VFX")]
	public BattleSocketVFX socketVFX;
	public Transform tr_vfxCriticalPos1;
	public Transform tr_vfxDodgePos1;
	public Transform tr_vfxCounterPos1;
	public Transform tr_vfxHealthPos1;

	public Transform tr_vfxCriticalPos2;
	public Transform tr_vfxDodgePos2;
	public Transform tr_vfxCounterPos2;
	public Transform tr_vfxHealthPos2;

	/// <summary>
	/// Cloned from p_battleCard in Init; A is the attacker and B the defender, matching index 0 and
	/// 1 of the battle points.
	/// </summary>
	private GUI_BattleCard_Combined battleCard_A;
	private GUI_BattleCard_Combined battleCard_B;

	private Guild guild_A;
	private Guild guild_B;

	/// <summary>
	/// inputEnabled becomes true only after the show animation in ShowGuildInfos; fightStarting
	/// blocks a second fight tap while the hide animation is still running.
	/// </summary>
	private bool inputEnabled;
	private bool fightStarting;

	/// <summary>
	/// Baselines of HP and chances, first taken from the start params and then overwritten by
	/// UpdateCarStats after each cutscene step.
	/// </summary>
	private GuildWar_PlayerInfo.StartParams params_A;
	private GuildWar_PlayerInfo.StartParams params_B;

	private GameObjectPool socketVfxPool;

	private GUI_GuildWar_BattleScreen_Tutorial battleScreenTutorial;

	public Animation tutorialAnimation;

	public GUI_BattleCard_Combined BattleCard_A
	{
		get { return battleCard_A; }
	}

	public GUI_BattleCard_Combined BattleCard_B
	{
		get { return battleCard_B; }
	}

	public void Init (GuildWar_BattleInfo battleInfo)
	{
		gameObject.SetActive (true);

		go_guildInfo.SetActive (false);
		go_gradient.SetActive (false);

		btn_speedUp.gameObject.SetActive (false);


		// The start params are written onto each player info before its card is initialised from
		// it, and they are read back below as the damage and stat baselines.
		battleInfo.AttackerPlayerInfo.startParams = battleInfo._AttackerStartParams;

		battleCard_A = Instantiate (p_battleCard, tr_battleCard1Pos);
		battleCard_A.transform.localScale = V3.one;
		battleCard_A.transform.localPosition = V3.zero;
		battleCard_A.Init (battleInfo.AttackerPlayerInfo, true, true);
		battleCard_A.SetMaskEnabled (false);
		battleCard_A.SetStatsEnabled (true);
		
		battleInfo.DefenderPlayerInfo.startParams = battleInfo._DefenderStartParams;

		battleCard_B = Instantiate (p_battleCard, tr_battleCard2Pos);
		battleCard_B.transform.localScale = V3.one;
		battleCard_B.transform.localPosition = V3.zero;
		battleCard_B.Init (battleInfo.DefenderPlayerInfo, true, true);
		battleCard_B.SetMaskEnabled (false);
		battleCard_B.SetStatsEnabled (true);

		// Index 0 holds the attacker's HP/AP data and index 1 the defender's, in the same order as
		// the two info arguments.
		HPAndAPData[] battlePoints = UserInfo.GetBattlePoints (battleInfo.AttackerPlayerInfo.BuildingID,
			                             battleInfo.AttackerPlayerInfo,
			                             battleInfo.DefenderPlayerInfo,
			                             false);
		battleCard_A.HpAndApData = battlePoints[0];
		battleCard_B.HpAndApData = battlePoints[1];

		tr_battleCard1Pos.gameObject.SetActive (false);
		tr_battleCard2Pos.gameObject.SetActive (false);



		// In a live battle, side A is the local player's guild and side B the current opponent; a
		// replay instead matches each side's GuildID against the local guild, so either side can
		// be the local guild.
		guild_A = User.Me.guildData;
		guild_B = GuildWarManager.Instance.actualGuildWar_opponentGuildInfo;

		if (battleInfo.isReplay == true)
		{
			guild_A = battleInfo.AttackerPlayerInfo.GuildID == User.Me.GuildID ? User.Me.guildData : GuildWarManager.Instance.actualGuildWar_opponentGuildInfo;
			guild_B = battleInfo.DefenderPlayerInfo.GuildID == User.Me.GuildID ? User.Me.guildData : GuildWarManager.Instance.actualGuildWar_opponentGuildInfo;

			UserInfo userInfo_A = guild_A.GetMemberInfo (battleInfo.AttackerPlayerInfo.ID);

			guildFlag_A.SetFlag (guild_A.logo);
			lbl_guildName_A.SetText ("[" + guild_A.abbrev + "] " + battleInfo.AttackerPlayerInfo.Name);
			lbl_guildTag_A.SetText (string.Empty);
			// Prestige is left blank when the attacker isn't found among the guild's members or
			// has no inventory.
			lbl_prestige_A.SetText (userInfo_A != null && userInfo_A.Inventory != null ? Util.FormatCash (userInfo_A.Inventory.Get (eItemID.prestigePoint)) : string.Empty);
			var countryFlag_A = CountryDatas.GetCountryFlag (guild_A.region);
			zzs_regionFlag_A.Set (countryFlag_A);
			lbl_regionName_A.SetText (CountryDatas.GetCountryName (countryFlag_A));
			lbl_vipLevel_A.SetText ("" + battleInfo.AttackerPlayerInfo.GetVipLevel ());
		}
		else
		{
			// Live battles take the name, prestige and VIP level from the local user rather than
			// from the attacker info.
			guildFlag_A.SetFlag (guild_A.logo);
			lbl_guildName_A.SetText (User.Me.GetFullName ());
			lbl_guildTag_A.SetText (string.Empty);
			lbl_prestige_A.SetText (Util.FormatCash (User.Me.Inventory.Get (eItemID.prestigePoint)));
			var countryFlag_A = CountryDatas.GetCountryFlag (guild_A.region);
			zzs_regionFlag_A.Set (countryFlag_A);
			lbl_regionName_A.SetText (CountryDatas.GetCountryName (countryFlag_A));

			lbl_vipLevel_A.SetText ("" + VIPSystem.Instance.Level);
		}

		// With no opponent guild loaded, side B's labels keep whatever the prefab holds.
		if (guild_B != null)
		{
			UserInfo userInfo_B = guild_B.GetMemberInfo (battleInfo.DefenderPlayerInfo.ID);

			guildFlag_B.SetFlag (guild_B.logo);
			lbl_guildName_B.SetText ("[" + guild_B.abbrev + "] " + battleInfo.DefenderPlayerInfo.Name);
			lbl_guildTag_B.SetText (string.Empty);
			lbl_prestige_B.SetText (userInfo_B != null && userInfo_B.Inventory != null ? Util.FormatCash (userInfo_B.Inventory.Get (eItemID.prestigePoint)) : string.Empty);
			var countryFlag_B = CountryDatas.GetCountryFlag (guild_B.region);
			zzs_regionFlag_B.Set (countryFlag_B);
			lbl_regionName_B.SetText (CountryDatas.GetCountryName (countryFlag_B));
			lbl_vipLevel_B.SetText ("" + battleInfo.DefenderPlayerInfo.GetVipLevel ());
		}

		params_A = battleInfo.AttackerPlayerInfo.startParams;
		params_B = battleInfo.DefenderPlayerInfo.startParams;

		// The two plain attack clips run at 1.5 times their current speed, so a speed of 1 becomes
		// 1.5; each Init call on this instance multiplies the current value again.
		anim["GUI_01__A_ATTACK_B"].speed = anim["GUI_01__A_ATTACK_B"].speed * 1.5f;
		anim["GUI_01__B_ATTACK_A"].speed = anim["GUI_01__B_ATTACK_A"].speed * 1.5f;

		// Copies of socketVFX are spawned under anim.transform; the template itself is hidden so
		// that only spawned copies show.
		socketVfxPool = new GameObjectPool ();
		socketVfxPool.Init (anim.transform, socketVFX.gameObject, 3, 12);
		socketVFX.gameObject.SetActive (false);

		// Counts one battle toward the play-battles mission on every Init, replays included.
		QuestSystem.OnEvent (Mission.eType.GW_PlayXBattles, 1f, true);
	}

	/// <summary>
	/// Polls the tap recorded by GUI_2D each frame; taps are ignored until ShowGuildInfos has
	/// finished the show animation.
	/// </summary>
	private void Update ()
	{
		if (inputEnabled && GUI_2D.Instance.tappedObject != null)
		{
			if (GUI_2D.Instance.tappedObject == btn_fight)
			{
				// The coroutine runs on GUI_2D, so it keeps going even if this screen is disabled
				// mid-animation.
				GUI_2D.Instance.StartCoroutine (OnBtnFight ());
			}
			else if (GUI_2D.Instance.tappedObject == btn_speedUp)
			{
				btn_speedUp.gameObject.SetActive (false);
				// Doubles scaled time, which also halves the real length of every WaitForSeconds
				// in this screen's coroutines.
				Time.timeScale = 2f;
			}
		}
	}

	/// <summary>
	/// Restores normal time whenever the screen is disabled or destroyed, so the speed-up never
	/// outlasts the battle screen.
	/// </summary>
	private void OnDisable ()
	{
	    Time.timeScale = 1f;
	}

	/// <summary>
	/// Waits two seconds of scaled time, which is one real second after a speed-up, before
	/// destroying the screen.
	/// </summary>
	public IEnumerator PlayHideAnim ()
	{
		btn_speedUp.gameObject.SetActive (false);
		yield return new WaitForSeconds (2f);
		Destroy (gameObject);
	}

	/// <summary>
	/// Releases the pooled socket effects when the screen goes away.
	/// </summary>
	private void OnDestroy ()
	{
		if (socketVfxPool != null)
			socketVfxPool.Clear ();
		socketVfxPool = null;
	}

	private IEnumerator OnBtnFight ()
	{
		// The tutorial step is completed on every tap, even when the guard below refuses to start
		// the fight.
		MenuTutorial.Complete (MenuTutorial.eID.guildwar_battlescreen_fight, true);

		// Skips when a start is already in progress or the cinematic state is already active, so
		// repeated taps start the fight only once.
		if (!fightStarting && GameLogic.Instance.State != GameLogic.eState.guildcinematic)
		{
			fightStarting = true;
			SoundManager.Instance.Play2D (SoundManager.eSoundClip2D.GUI_Button_01);

			battleCard_A.SetInfoEnabled (false);
			battleCard_A.SetTooltipEnabled (false);
			battleCard_B.SetInfoEnabled (false);
			battleCard_B.SetTooltipEnabled (false);

			anim.Play ("GUI_Battle_Screen_Hide");
			yield return new WaitForSeconds (anim["GUI_Battle_Screen_Hide"].length);
			
			go_guildInfo.SetActive (false);
			// The state change happens only after the hide animation has finished, and the
			// speed-up button appears only once the fight is under way.
			GameLogic.Instance.ChangeState (GameLogic.eState.guildcinematic);
			fightStarting = false;

			btn_speedUp.gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Optionally waits delay seconds and plays the show animation; when it ends, it enables taps,
	/// closes the validating popup and shows the HP tutorial step.
	/// </summary>
	public IEnumerator ShowGuildInfos(float delay = 0f)
	{
		if (delay > 0f)
			yield return new WaitForSeconds (delay);
		
		go_guildInfo.SetActive (true);
		go_gradient.SetActive (true);
		
		anim.Play ("GUI_Battle_Screen_Show");
		
		yield return new WaitForSeconds (anim["GUI_Battle_Screen_Show"].length);
		
		inputEnabled = true;


		yield return GUI_2D.Instance.CloseIE <GUI_Validating> ();


		MenuTutorial.Show (MenuTutorial.eID.guildwar_battlescreen_my_hp, 0, false);
	}

	/// <summary>
	/// Leaves inputEnabled unchanged, so taps are still accepted after the header is hidden.
	/// </summary>
	public IEnumerator HideGuildInfos()
	{
		anim.Play ("GUI_Battle_Screen_Hide");
		yield return new WaitForSeconds (anim["GUI_Battle_Screen_Hide"].length);
		go_guildInfo.SetActive (false);
	}

	/// <summary>
	/// Maps one cutscene step to its clip and to a per-side delay, which is when that side's damage
	/// number appears. For A_ATTACK_B_AND_B_COUNTERATTACK_A, B's damage shows at 1 s and A's, from
	/// the counter, at 1.5 s; a side with delay 0 updates at once. A null step does nothing.
	/// </summary>
	public void PlayCardAnim (Brirario.Game.GuildWar.CutSceneData csData)
	{
		if (csData == null)
			return;

		float delay_A = 0;
		float delay_B = 0;

		switch (csData.CutSceneID)
		{
			case DradeLix.Enums.eCutScene.A_ATTACK_B:
				anim.Play ("GUI_01__A_ATTACK_B");
				delay_B = ATTACK_DELAY;
				break;
			case DradeLix.Enums.eCutScene.B_ATTACK_A:
				anim.Play ("GUI_01__B_ATTACK_A");
				delay_A = ATTACK_DELAY;
				break;
			case DradeLix.Enums.eCutScene.A_CRITICALHIT_B:
				anim.Play ("GUI_01__A_CRITICALHIT_B");
				delay_B = CRITICAL_ATTACK_DELAY;
				break;
			case DradeLix.Enums.eCutScene.B_CRITICALHIT_A:
				anim.Play ("GUI_01__B_CRITICALHIT_A");
				delay_A = CRITICAL_ATTACK_DELAY;
				break;
			case DradeLix.Enums.eCutScene.A_ATTACK_B_AND_B_COUNTERATTACK_A:
				anim.Play ("GUI_01__A_ATTACK_B_AND_B_COUNTERATTACK_A");
				delay_B = ATTACK_DELAY;
				delay_A = COUNTER_ATTACK_DELAY;
				break;
			case DradeLix.Enums.eCutScene.B_ATTACK_A_AND_A_COUNTERATTACK_B:
				anim.Play ("GUI_01__B_ATTACK_A_AND_A_COUNTERATTACK_B");
				delay_A = ATTACK_DELAY;
				delay_B = COUNTER_ATTACK_DELAY;
				break;
			case DradeLix.Enums.eCutScene.A_ATTACK_B_AND_B_DODGE:
				anim.Play ("GUI_01__A_ATTACK_B_AND_B_DODGE");
				delay_B = ATTACK_DELAY;
				break;
			case DradeLix.Enums.eCutScene.B_ATTACK_A_AND_A_DODGE:
				anim.Play ("GUI_01__B_ATTACK_A_AND_A_DODGE");
				delay_A = ATTACK_DELAY;
				break;
			case DradeLix.Enums.eCutScene.A_KILL_B:
				anim.Play ("GUI_01__A_KILL_B");
				delay_B = ATTACK_DELAY;
				break;
			case DradeLix.Enums.eCutScene.B_KILL_A:
				anim.Play ("GUI_01__B_KILL_A");
				delay_A = ATTACK_DELAY;
				break;
			case DradeLix.Enums.eCutScene.A_ATTACK_B_AND_B_COUNTERATTACK_KILL_A:
				anim.Play ("GUI_01__A_ATTACK_B_AND_B_COUNTERATTACK_KILL_A");
				delay_B = ATTACK_DELAY;
				delay_A = COUNTER_ATTACK_DELAY;
				break;
			case DradeLix.Enums.eCutScene.B_ATTACK_A_AND_A_COUNTERATTACK_KILL_B:
				anim.Play ("GUI_01__B_ATTACK_A_AND_A_COUNTERATTACK_KILL_B");
				delay_A = ATTACK_DELAY;
				delay_B = COUNTER_ATTACK_DELAY;
				break;
			case DradeLix.Enums.eCutScene.A_CRITICALHIT_KILL_B:
				anim.Play ("GUI_01__A_CRITICALHIT_KILL_B");
				delay_B = CRITICAL_ATTACK_DELAY;
				break;
			case DradeLix.Enums.eCutScene.B_CRITICALHIT_KILL_A:
				anim.Play ("GUI_01__B_CRITICALHIT_KILL_A");
				delay_A = CRITICAL_ATTACK_DELAY;
				break;
			// Sudden death plays its clip and leaves both delays at 0.
			case DradeLix.Enums.eCutScene.SUDDEN_DEATH:
				anim.Play ("GUI_01__SUDDEN_DEATH");
				break;
			// Idle plays no clip and updates both sides after 0.1 s.
			case DradeLix.Enums.eCutScene.IDLE:
				delay_A = delay_B = 0.1f;
				break;
			default:
				anim.Play ("GUI_01_EXTRA_DAMAGE_A");
				anim.Play ("GUI_01_EXTRA_DAMAGE_B");
				break;
		}

		// lastHP is passed by value here, before UpdateCarStats overwrites the baselines one
		// second later, so each damage figure is relative to the previous step.
		GUI_2D.Instance.StartCoroutine (ShowDamage (battleCard_A, lbl_damage_A, params_A.startHP, csData.CarA_HP, delay_A));
		GUI_2D.Instance.StartCoroutine (ShowDamage (battleCard_B, lbl_damage_B, params_B.startHP, csData.CarB_HP, delay_B));

		// Update cars after the hit reaction
		GUI_2D.Instance.StartCoroutine (UpdateCarStats (csData, 1f));
	}

	/// <summary>
	/// Clears the label, waits, then shows lastHP minus newHP and sets the card's HP; for example,
	/// going from 500 to 420 shows -80, and no change leaves the label blank.
	/// </summary>
	private IEnumerator ShowDamage (GUI_BattleCard_Combined card, TextMesh lbl_damage, int lastHP, int newHP, float delay)
	{
		lbl_damage.SetText (string.Empty);
		yield return new WaitForSeconds (Mathf.Max (delay, 0f));

		int damage = lastHP - newHP;
		if (damage == 0)
			lbl_damage.SetText (string.Empty);
		else
			lbl_damage.SetText ((damage > 0 ? "-" : "+") + damage);

		card.SetHp (newHP);
	}

	/// <summary>
	/// Pushes the current step's counter, critical and dodge chances to both cards.
	/// </summary>
	private void SetChanceValues (Brirario.Game.GuildWar.CutSceneData csData)
	{
		battleCard_A.SetCounterChance (csData.CarA_counterChance);
		battleCard_A.SetCriticalChance (csData.CarA_critChance);
		battleCard_A.SetDodgeChance (csData.CarA_dodgeChance);

		battleCard_B.SetCounterChance (csData.CarB_counterChance);
		battleCard_B.SetCriticalChance (csData.CarB_critChance);
		battleCard_B.SetDodgeChance (csData.CarB_dodgeChance);
	}

	private IEnumerator PlayItemVFX (GUI_BattleCard_Combined card, string animName)
	{
		anim.Play (animName);

		if (card.vehicleSocketSlots != null)
		{
			foreach (GUI_ItemDisplaySlot slot in card.vehicleSocketSlots)
			{
				if (slot.Item != null && slot.Item.Category != eItemCategory.socketableGeneralItem && slot.Item.Category == eItemCategory.socketableWarItem)
				{
				}
			}
		}

		yield return new WaitForSeconds (2f);
		yield return null;
	}

	/// <summary>
	/// Clears the previous step's effects, then, for each side, spawns a socket effect for every
	/// stat that rose above its baseline, and commits the new values as baselines. For example, a
	/// critChance baseline of 10 and a step value of 15 spawns the critical effect at
	/// tr_vfxCriticalPos1; a later step still at 15 spawns nothing. A drop in a stat spawns no
	/// effect.
	/// </summary>
	private IEnumerator UpdateCarStats (Brirario.Game.GuildWar.CutSceneData csData, float delay = 0f)
	{
		if (delay > 0f)
			yield return new WaitForSeconds (delay);

		// Despawning first keeps effects from earlier steps from piling up.
		socketVfxPool.DeSpawnAll ();

		if (params_A.startHP < csData.CarA_HP)
		{
			// Play HEALTH VFX
			AddSocketVFX (anim.transform, tr_vfxHealthPos1, VFX_HEALTH);
		}

		if (params_A.counterChance < csData.CarA_counterChance)
		{
			// Play COUNTER VFX
			AddSocketVFX (anim.transform, tr_vfxCounterPos1, VFX_COUNTER);
		}

		if (params_A.critChance < csData.CarA_critChance)
		{
			// Play CRITICAL VFX
			AddSocketVFX (anim.transform, tr_vfxCriticalPos1, VFX_CRITICAL);
		}

		if (params_A.dodgeChance < csData.CarA_dodgeChance)
		{
			// Play DODGE VFX
			AddSocketVFX (anim.transform, tr_vfxDodgePos1, VFX_DODGE);
		}

		if (params_B.startHP < csData.CarB_HP)
		{
			// Play HEALTH VFX
			AddSocketVFX (anim.transform, tr_vfxHealthPos2, VFX_HEALTH);
		}

		if (params_B.counterChance < csData.CarB_counterChance)
		{
			// Play COUNTER VFX
			AddSocketVFX (anim.transform, tr_vfxCounterPos2, VFX_COUNTER);
		}

		if (params_B.critChance < csData.CarB_critChance)
		{
			// Play CRITICAL VFX
			AddSocketVFX (anim.transform, tr_vfxCriticalPos2, VFX_CRITICAL);
		}

		if (params_B.dodgeChance < csData.CarB_dodgeChance)
		{
			// Play DODGE VFX
			AddSocketVFX (anim.transform, tr_vfxDodgePos2, VFX_DODGE);
		}

		// Committing after the comparisons makes the next step compare against this one.
		params_A.startHP = csData.CarA_HP;
		params_A.counterChance = csData.CarA_counterChance;
		params_A.critChance = csData.CarA_critChance;
		params_A.dodgeChance = csData.CarA_dodgeChance;

		params_B.startHP = csData.CarB_HP;
		params_B.counterChance = csData.CarB_counterChance;
		params_B.critChance = csData.CarB_critChance;
		params_B.dodgeChance = csData.CarB_dodgeChance;

		SetChanceValues (csData);
	}

	/// <summary>
	/// Spawns one pooled effect that travels from start to target; nothing is spawned when either
	/// transform is null, the name is empty or the pool yields nothing.
	/// </summary>
	private void AddSocketVFX (Transform start, Transform target, string animName)
	{
		if (start != null && target != null && !string.IsNullOrEmpty (animName))
		{
			GameObject cur = socketVfxPool.Spawn (false);
			if (cur != null)
			{
				// The effect is moved under the target's grandparent, so the target needs at least
				// two ancestors.
				cur.transform.SetParent (target.parent.parent);

				BattleSocketVFX vfx = cur.GetComponent <BattleSocketVFX> ();
				if (vfx != null)
				{
					vfx.Init (start, target);
					vfx.PlayAnimation (animName);
				}
			}
		}
	}
}
