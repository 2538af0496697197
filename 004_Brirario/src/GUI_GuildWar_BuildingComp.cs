/*
 * Draws one guild-war building in the UI and keeps it in step with server data. Spawn builds and
 * configures an instance, and Init stores the building info, hooks the manager's arrival and
 * failure events and captures the sprite's base tint. Each later RefresBuildingInfo recolors the
 * building by owning guild, toggles the hit-point, timer and bonus widgets, and plays damage,
 * destroy or repair effects by comparing the new health fraction with the last one. Update polls
 * for taps, tracks the rebuild timer and refreshes the attack-bonus label. A tap sends a
 * building-info request guarded by a static in-progress flag, and the answer comes back through
 * the manager's event, which opens either the building popup or a car-select popup.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class GUI_GuildWar_BuildingComp : MonoBehaviour
{
    public TextMesh lbl_name;
    public GameObject go_title;
    public GameObject go_info;
    public GameObject go_mybuildingselect_guild1;
    public GameObject go_mybuildingselect_guild2;
    public GameObject go_hitpoints;
    public GameObject go_timer;
    public Progressbar pb_hitpoints;
    public Progressbar pb_damageBar;
    public Progressbar pb_repairBar;
    public Progressbar pb_timer;

    public GameObject go_attackbonus;
    public TextMesh lbl_attackbonus;

    // --- Building ---
    public ZZSprite zz_building;
    public Transform tr_damageVFX;
    public GameObject go_decorationObjects;

    // --- Animations ---
    [Header("Animations")]
    public GameObject go_vfx;
	public GameObject go_animWait;
    public GameObject go_animRepair;
    public GameObject go_animRevive;
    public GameObject go_animDestroy;
	public GameObject go_animAttack;

    // --- Damage Indicator ---
    [Header("Damage Indicator")]
    public float damageFlashTime = .2f;
    public Color damageColor = Color.red;
    public float hpChangeTime = .25f;
    public float damageHideDelay = .2f;

    /// <summary>
    /// Maps the 0..1 flash time to the 0..1 blend between the base tint and damageColor; the result
    /// is clamped to 0..1 before use.
    /// </summary>
    public AnimationCurve damageColorCurve;

    // --- Private Members ---
    private DateTime endTime = DateTime.MinValue;

    private bool isClickable;
    private GuildWar_BuildingInfo buildingInfo;

    /// <summary>
    /// Starts at -1 so the first RefreshDamageLevel always sets the sprite, since the VFX level
    /// lookup only returns 0 to 6.
    /// </summary>
    private int _lastDamageLevel = -1;

    /// <summary>
    /// _HP and _lastHP hold health as the fraction from GetProgress; -1 in _lastHP marks that no
    /// refresh has happened yet, so the first refresh plays no damage or repair effect.
    /// </summary>
    private float _HP = -1;
    private float _lastHP = -1;
    /// <summary>
    /// Base tint read from the building material in Init and restored after each damage flash.
    /// </summary>
    private Color tintColor = Color.gray;
    /// <summary>
    /// Shared by AddDecorationObjects and AddCarAnim, so each method's maxCount limit also counts
    /// the objects the other one added.
    /// </summary>
    private List<GameObject> decorationObjects = new List<GameObject>();

    // Coroutine
    Coroutine cr_damage;

    int _lastTime = -1;

    private int _remainingTime;
    /// <summary>
    /// Real-time moment of the next attack-bonus label refresh; -1 makes the first Update refresh
    /// it at once.
    /// </summary>
    float _nextAttackBonusUpdateTime = -1;

    public GuildWar_BuildingInfo BuildingInfo
    {
        get { return buildingInfo; }
    }

    #region Init & Destroy
    /// <summary>
    /// Instantiates the prefab under parent and sets which parts show. With autoScale false the
    /// scale is forced to one and any GUI_Scaler is disabled so it cannot rescale the instance.
    /// isLeft picks which of the two selection markers is used when showSelected is true. Init must
    /// still be called with building data.
    /// </summary>
    public static GUI_GuildWar_BuildingComp Spawn(Transform parent, bool autoScale = true, bool needDecoration = true, bool showHP = true, bool showSelected = true, bool showTitle = true, bool isLeft = true)
    {
        GUI_GuildWar_BuildingComp ret = Instantiate<GUI_GuildWar_BuildingComp>(CGame.Instance.storage.pGuildWarBuildingComponent, parent);
        ret.transform.localPosition = V3.zero;
        if (!autoScale) { ret.transform.localScale = V3.one; }
        ret.go_title.SetActive(showTitle);
        ret.go_hitpoints.SetActive(showHP);
        ret.go_mybuildingselect_guild1.SetActive(showSelected && isLeft);
        ret.go_mybuildingselect_guild2.SetActive(showSelected && !isLeft);
        if (!autoScale)
        {
            GUI_Scaler scaler = ret.gameObject.GetComponent<GUI_Scaler>();
            if (scaler != null)
            {
                scaler.enabled = false;
            }
        }
        if (ret.go_decorationObjects != null)
        {
            ret.go_decorationObjects.SetActive(needDecoration);
        }
        return ret;
    }     

    void Update ()
    {
        // Reacts only while clickable and when the tapped transform is this object's own; the
        // request coroutine runs on GUI_2D, so disabling this object does not stop it.
        if (GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.tappedObject == transform && isClickable)
        {
            GUI_2D.Instance.StartCoroutine(OnBuilding());
        }

        if (go_timer.activeSelf && buildingInfo != null)
        {
            float progress = buildingInfo.GetDestroyTimeProgress();

            pb_timer.SetProgress(progress);

            // Progress at or below zero means the rebuild wait is over: the building is refreshed
            // from the stored info, the wait effects are hidden, and the revive effect is
            // restarted by switching it off and on so it re-enters its enable cycle even if it was
            // already active.
            if (progress <= 0)
            {
                RefresBuildingInfo(buildingInfo);
                go_timer.SetActive(false);
                go_animWait.SetActive(false);
                go_animRevive.SetActive(false);
                go_animRevive.SetActive(true);
            }
        }

        if (go_attackbonus.activeSelf && GuildWarManager.Instance.actualGuildWar_WarInfo != null)
        {
            // Throttled to one label update every five real-time seconds.
            if (Time.realtimeSinceStartup >= _nextAttackBonusUpdateTime)
            {
                _nextAttackBonusUpdateTime = Time.realtimeSinceStartup + 5.0f;
                // Blends the two bonus constants by war progress; for example, bounds of 10 and 30
                // at progress 0.5 give 20, and the int cast truncates, so 19.8 shows as +19%.
                float bonusPercent = Mathf.Lerp(GameDatas.GUILD_WAR_BUILDING_ATTACK_BONUS_0_PERCENT, GameDatas.GUILD_WAR_BUILDING_ATTACK_BONUS_1_PERCENT, GuildWarManager.Instance.GetWarProgress());
                lbl_attackbonus.SetText(string.Format("+{0}%", (int)bonusPercent), eFont.Font1, true, true);
            }
        }
	}
    #endregion

    #region Refresh BuildingInfo
    /// <summary>
    /// Must run after Spawn before the component is used; _isClickable false keeps taps from
    /// sending requests.
    /// </summary>
    public void Init(GuildWar_BuildingInfo buildingInfo, bool _isClickable=true)
    {
        isClickable = _isClickable;
        this.buildingInfo = buildingInfo;

        lbl_name.SetText(buildingInfo.Name, eFont.Font1, true, true);

        RefresBuildingInfo(buildingInfo);

        // Removing each handler before adding it keeps a repeated Init from subscribing twice;
        // OnDestroy removes them again.
        GuildWarManager.Instance.OnBuildingInfoArrived -= OnBuildingInfoArrived;
        GuildWarManager.Instance.OnBuildingInfoArrived += OnBuildingInfoArrived;
        GuildWarManager.Instance.OnBuildingInfoFailed -= OnBuildingInfoFailed;
        GuildWarManager.Instance.OnBuildingInfoFailed += OnBuildingInfoFailed;

        // The tint is read once here as the color the damage flash fades from and returns to;
        // without a MeshRenderer it stays gray.
        MeshRenderer mr = zz_building.GetComponent<MeshRenderer>();
        if (mr != null)
        {
            tintColor = mr.material.GetColor(ShProperties._Tint);
        }

        // Hides every effect so a fresh Init shows none, including the wait effect that
        // RefresBuildingInfo may have just enabled for a building at zero hit points.
        pb_repairBar.gameObject.SetActive(false);
        go_animWait.SetActive(false);
        go_animRepair.SetActive(false);
        go_animRevive.SetActive(false);
        go_animDestroy.SetActive(false);
		go_animAttack.SetActive(false);
    }

    public void ShowSelected(bool selected, bool isLeft)
    {
        go_mybuildingselect_guild1.SetActive(selected && isLeft);
        go_mybuildingselect_guild2.SetActive(selected && !isLeft);
    }

    private bool IsUserDefendingThisBuilding(List<GuildWar_PlayerInfo> players)
    {
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].ID == User.Me.ID)
                {
                    return true;
                }
            }
        }

        return false;
    }
    
    private void OnDisable()
    {
        // Unity stops this object's coroutines on disable, so the handle is cleared with them.
        cr_damage = null;
    }

    private void OnDestroy()
    {
        GuildWarManager.Instance.OnBuildingInfoArrived -= OnBuildingInfoArrived;
        GuildWarManager.Instance.OnBuildingInfoFailed -= OnBuildingInfoFailed;
    }

    /// <summary>
    /// Can be called repeatedly with fresh data. Each call compares the new health fraction with
    /// the one from the previous call to choose which effect to play, so the effect shown depends
    /// on the order of calls.
    /// </summary>
    public void RefresBuildingInfo(GuildWar_BuildingInfo buildingInfo)
    {
        this.buildingInfo = buildingInfo;

        Color color = GuildWarManager.centerColor;
        // GuildID 0 keeps the neutral center color; a match with the first guild of the current
        // war gives the left color, and any other guild, or a missing guild list, gives the right
        // color.
        if (buildingInfo.GuildID != 0)
        {
            if (GuildWarManager.Instance.actualGuildWar_guildInfos != null && buildingInfo.GuildID == GuildWarManager.Instance.actualGuildWar_guildInfos[0].GuildID)
            {
                color = GuildWarManager.leftColor;
            }
            else
            {
                color = GuildWarManager.rightColor;
            }
        }
        
        zz_building.UpdateColor(color);

        lbl_attackbonus.color = buildingInfo.GuildID == 0 ? Color.white : color;

        // BuildingID 0 always shows hit points and the attack bonus and never the rebuild timer;
        // other buildings swap the hit-point bar for the timer and wait effect once hit points
        // reach zero.
        go_hitpoints.SetActive(buildingInfo.HitPoints > 0 || buildingInfo.BuildingID == 0);
        go_timer.SetActive(buildingInfo.HitPoints <= 0 && buildingInfo.BuildingID != 0);
        go_animWait.SetActive(buildingInfo.HitPoints <= 0 && buildingInfo.BuildingID != 0);
        go_attackbonus.SetActive(buildingInfo.BuildingID == 0);

        _HP = buildingInfo.GetProgress();

        // On the first refresh after spawning, copying the value makes the comparisons below
        // equal, so no effect plays.
        if (_lastHP < 0)
        {
            _lastHP = _HP;
        }

        if (_HP < _lastHP)
        {
            // DamageIndicator
            if (cr_damage == null)
            {
                cr_damage = StartCoroutine(DamageIndicator(_lastHP));
            }

			// Switching off and on restarts the attack effect on every drop, even if it is still
			// playing.
			go_animAttack.SetActive(false);
			go_animAttack.SetActive(true);
        }
        else
        {
            pb_hitpoints.SetProgress(_HP);
            pb_damageBar.SetProgress(_HP);
        }

        // Effects only follow a building that still had health. For example, 0.6 to 0 plays the
        // destroy effect (except for BuildingID 0), 0.4 to 0.7 plays repair, and a rise from 0
        // plays neither.
        if (_lastHP > 0)
		{
			if (_HP <= 0 && buildingInfo.BuildingID != 0)
			{
				go_animDestroy.SetActive(false);
				go_animDestroy.SetActive(true);
			}
			else if (_HP > _lastHP)
            {
                go_animRepair.SetActive(false);
                go_animRepair.SetActive(true);
            }
        }

        _lastHP = _HP;
        RefreshDamageLevel();
    }
    #endregion

    /// <summary>
    /// Swaps the sprite and rebuilds the damage particles only when the level from the VFX lookup
    /// changes, so repeated refreshes at the same level keep the existing particles; BuildingID 0
    /// gets the sprite change but no particles.
    /// </summary>
    public void RefreshDamageLevel()
    {
        int level = CGame.Instance.storage.pGuildWarBuildingVFX.GetDamageVFXLevel(buildingInfo);
        if (level != _lastDamageLevel)
        {
            _lastDamageLevel = level;
            zz_building.Set(buildingInfo.GetActualSprite());
            if (buildingInfo.BuildingID != 0)
            {
                RefreshVFX();
            }
        }
    }

    void RefreshVFX()
    {
        // Counts down while destroying the existing particle children; new particles are then
        // parented to the same transform.
        for (int i = tr_damageVFX.childCount - 1; i >= 0; i--)
        {
            Destroy(tr_damageVFX.GetChild(i).gameObject);
        }

        GameObject[] particles = CGame.Instance.storage.pGuildWarBuildingVFX.GetDamageParticles(buildingInfo);
        Transform[] positions = CGame.Instance.storage.pGuildWarBuildingVFX.GetDamageParticlePositions(buildingInfo);
        if (particles != null && positions != null)
        {
            GameObject ps = null;
            // Particles and positions pair by index up to the shorter array, and a null in either
            // skips that pair. Each copy takes the position transform's local position, placed
            // under tr_damageVFX.
            for (int i = 0; i < particles.Length && i < positions.Length; i++)
            {
                if (particles[i] != null && positions[i] != null)
                {
                    ps = Instantiate<GameObject>(particles[i], tr_damageVFX);
                    ps.transform.localPosition = positions[i].localPosition;
                    ps.transform.localScale = V3.one;
                    ps.SetActive(true);
                }
            }
        }

    }

    /// <summary>
    /// Linear search for userID; the list must not be null, because a foreach over null throws.
    /// </summary>
    public bool IsPlayerInBuilding(List<GuildWar_PlayerInfo> playerInfos, int userID)
    {
        foreach (GuildWar_PlayerInfo player in playerInfos)
        {
            if (player.ID == userID)
            {
                return true;
            }
        }

        return false;
    }

	/// <summary>
	/// Every subscribed component receives each answer, so only the one whose BuildingID matches
	/// reacts.
	/// </summary>
	private void OnBuildingInfoArrived(GuildWar_BuildingInfo buildingInfo)
	{
        if (buildingInfo == null)
        {
            return;
        }

		List<GuildWar_PlayerInfo> playerInfos = GuildWarManager.Instance.GetActualPlayerInfos(buildingInfo.GuildID, buildingInfo.BuildingID);
		if (this.buildingInfo.BuildingID == buildingInfo.BuildingID)
		{
            // BuildingID 0 with no players opens the car-select popup for that building instead of
            // the info popup, and closes the waiting dialog at once.
            if (buildingInfo.BuildingID != 0 || (buildingInfo.BuildingID == 0 && playerInfos.Count > 0))
            {
                GUI_2D.Instance.StartCoroutine(OnBuildingInfoArrived_IE(buildingInfo, playerInfos));
            }
            else
            {
                GUI_2D.Instance.CloseImmediate<GUI_Validating>();
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_CarSelect_Popup>(GuildManager.gameMode, false, false, true, buildingInfo.BuildingID));
            }
        }
	}

    /// <summary>
    /// After the waiting dialog closes, the answer is checked again against the stored info, now by
    /// guild as well as building. On a mismatch the in-progress flag is reset so taps work again;
    /// otherwise the popup is shown and the flag is left unchanged.
    /// </summary>
    private IEnumerator OnBuildingInfoArrived_IE(GuildWar_BuildingInfo _buildingInfo, List<GuildWar_PlayerInfo> _playerInfos)
    {
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        if (buildingInfo != null && _buildingInfo != null && _buildingInfo.GuildID == buildingInfo.GuildID && _buildingInfo.BuildingID == buildingInfo.BuildingID)
        {
            yield return GUI_2D.Instance.ShowIE<GUI_GuildWar_BuildingPopup>(_buildingInfo);
        }
        else
        {
            isBuildingInfoInProgress = false;
        }
    }

    /// <summary>
    /// A failed request closes the waiting dialog and releases the flag so any building can be
    /// tapped again.
    /// </summary>
    private void OnBuildingInfoFailed(int errorCode)
	{
		GUI_2D.Instance.Close<GUI_Validating>();
        isBuildingInfoInProgress = false;
    }

    /// <summary>
    /// Destroys everything added by AddDecorationObjects and AddCarAnim and empties the list, which
    /// frees room under their maxCount limits.
    /// </summary>
    public void ClearDecoration()
    {
        if (decorationObjects != null)
        {
            for (int i = 0; i < decorationObjects.Count; i++)
            {
                Destroy(decorationObjects[i].gameObject);
            }
            decorationObjects.Clear();
        }
    }

    /// <summary>
    /// Adds a copy of prefab only while fewer than maxCount objects of either kind are in the list;
    /// a null prefab does nothing.
    /// </summary>
    public void AddDecorationObjects(GameObject prefab, int maxCount = 1)
    {
        if (prefab != null && decorationObjects.Count < maxCount)
        {
            GameObject newObj = Instantiate<GameObject>(prefab, go_decorationObjects.transform);
            newObj.transform.localPosition = V3.zero;
            newObj.transform.localScale = V3.one;
            newObj.SetActive(true);
            decorationObjects.Add(newObj);
        }
    }

    /// <summary>
    /// Uses the same shared limit as AddDecorationObjects but places the copy at localPosition. A
    /// named clip starts at a random normalized time so several copies do not move in step, and the
    /// Animation is then set to play automatically.
    /// </summary>
    public void AddCarAnim(GameObject prefab, Vector3 localPosition, string animName = null, int maxCount = 2)
    {
        if (prefab != null && decorationObjects.Count < maxCount)
        {
            GameObject newObj = Instantiate<GameObject>(prefab, go_decorationObjects.transform);
            newObj.transform.localPosition = localPosition;
            newObj.transform.localScale = V3.one;
            newObj.SetActive(true);
            decorationObjects.Add(newObj);
            Animation anim = newObj.GetComponent<Animation>();
            if (anim != null)
            {
                if (string.IsNullOrEmpty(animName))
                {
                    anim.Play();
                }
                else
                {
                    anim[animName].normalizedTime = UnityEngine.Random.Range(0f, 1f);
                    anim.Play(animName);
                }
                anim.playAutomatically = true;
            }
        }
    }
    
    /// <summary>
    /// Shared by every instance: while one request is pending, taps on any building are ignored. It
    /// is set in OnBuilding and cleared on failure or on a mismatched answer.
    /// </summary>
    public static bool isBuildingInfoInProgress = false;
    /// <summary>
    /// Shows the waiting dialog before sending the request, so the dialog is already up when the
    /// answer or failure event closes it.
    /// </summary>
    public IEnumerator OnBuilding()
	{
        if (isBuildingInfoInProgress)
        {
            yield break;
        }
        isBuildingInfoInProgress = true;

        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

        yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
		GuildWarManager.Instance.GuildWar_GetBuildingInfo(buildingInfo.WarID, buildingInfo.GuildID, buildingInfo.BuildingID);
	}

    private IEnumerator ShowSomeDamage()
    {
        go_timer.SetActive(false);
        _HP = 1f;
        while (true)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.75f, 1.5f));

            if (_HP < 0.1f)
            {
                _HP = 1f;
                pb_hitpoints.SetProgress(_HP);
            }

            _lastHP = _HP;
            _HP -= 0.25f;

            yield return DamageIndicator(_lastHP);
        }
    }

    /// <summary>
    /// Animates a hit from lastHP down to the current _HP. The damage bar holds lastHP while the
    /// hit-point bar blinks and the tint flashes, then the hit-point bar eases down and both bars
    /// settle. With the default timings this takes about 0.2 + 0.1 + 0.1 + 0.25 + 0.2 = 0.85
    /// seconds.
    /// </summary>
    private IEnumerator DamageIndicator(float lastHP)
    {
        // Without a MeshRenderer there is nothing to tint, so both bars jump straight to the new
        // value.
        MeshRenderer mr = zz_building.GetComponent<MeshRenderer>();
        if (mr == null)
        {
            pb_hitpoints.SetProgress(_HP);
            pb_damageBar.SetProgress(_HP);
            // Waits a frame so the handle stored by the caller is the one cleared here.
            yield return null;
            cr_damage = null;
            yield break;
        }

        float startTime = Time.time;
        float halfTime = damageFlashTime * .5f;

        float endTime = startTime + damageFlashTime;
        float midTime = startTime + halfTime;

        float t = 0;

        bool setHP = false;

        // The hit-point bar is emptied while the damage bar shows the old health, then refilled at
        // the flash midpoint, which gives a blink.
        pb_damageBar.SetProgress(lastHP);
        pb_hitpoints.SetProgress(0);

        while (Time.time < endTime)
        {
            t = Mathf.Clamp01((Time.time - startTime) / damageFlashTime);
            t = Mathf.Clamp01(damageColorCurve.Evaluate(t));

            mr.material.SetColor(ShProperties._Tint, Color.Lerp(tintColor, damageColor, t));

            if (!setHP && Time.time >= midTime)
            {
                setHP = true;
                pb_hitpoints.SetProgress(lastHP);
            }

            yield return null;
        }

        // The tint is restored, then the bar blinks once more: empty for half the flash time, then
        // back at the old health for the other half.
        mr.material.SetColor(ShProperties._Tint, tintColor);

        pb_hitpoints.SetProgress(0);

        yield return new WaitForSeconds(halfTime);

        pb_hitpoints.SetProgress(lastHP);

        yield return new WaitForSeconds(halfTime);

        startTime = Time.time;
        endTime = startTime + hpChangeTime;

        while (Time.time < endTime)
        {
            t = Mathf.Clamp01((Time.time - startTime) / hpChangeTime);
            // Sine ease-out: at half the duration t is about 0.71, so a drop from 0.8 to 0.4 shows
            // about 0.52.
            t = Mathf.Sin(t * Mathf.PI * .5f);
            pb_hitpoints.SetProgress(Mathf.Lerp(lastHP, _HP, t));

            yield return null;
        }

        yield return new WaitForSeconds(damageHideDelay);

        // Both bars end on the latest _HP, which hides the damage bar's extra length.
        pb_hitpoints.SetProgress(_HP);
        pb_damageBar.SetProgress(_HP);

        // Clearing the handle lets the next drop in RefresBuildingInfo start a new indicator.
        cr_damage = null;
    }
}
