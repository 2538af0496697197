/*
 * Drives the badges on the mission map. A MonoBehaviour base class holds the game mode, and nested
 * serializable component classes switch each badge's child objects between locked, active,
 * selected and completed looks. A typical Refresh first clears the four state frames in the base
 * CompButton, then the subclass turns one back on from the mode's progress, and finally a shown
 * selected frame suppresses the active one. The level component also owns an optional new-feature
 * card and the completion and unlock effects. The explore component keeps a timer record from
 * Refresh and redraws its countdown label on each OnUpdate.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Base for the per-mode map buttons. The virtual hooks do nothing here; a subclass overrides the
/// ones it needs, normally forwarding them to its own CompButton.
/// </summary>
public class GUI_MapButton : MonoBehaviour
{
    #region Vars
    /// <summary>
    /// Each subclass's Init sets this to its own component, so callers can reach it without knowing
    /// the concrete type. NonSerialized keeps the inspector from storing it.
    /// </summary>
    [System.NonSerialized]
    public CompButton currentComp;
    /// <summary>
    /// Private to this class, so subclasses keep their own copy of the mode.
    /// </summary>
    private GameMode gameMode;
    #endregion Vars

    #region Public_Inits
    /// <summary>
    /// Only stores the mode. Subclasses call this first and then initialize and refresh their
    /// component.
    /// </summary>
    public virtual void Init(GameMode gm)
    {
        gameMode = gm;
    }

    public virtual void Refresh()
    {
        
    }

    /// <summary>
    /// Empty defaults for the completion and unlock sequence. Only the level button overrides them,
    /// so the other modes skip these effects.
    /// </summary>
    public virtual void PrepareForCompleted()
    {
        
    }

    public virtual void PrepareForJustUnlocked()
    {
        
    }

    /// <summary>
    /// Yields once, so the default still acts as a one-frame coroutine for callers that wait on it.
    /// </summary>
    public virtual IEnumerator PlayCompleted()
    {
        yield return 0;
    }

    public virtual IEnumerator PlayJustUnlocked()
    {
        yield return 0;
    }
    #endregion Public_Inits

    #region Tool_Functions
    public GameMode GetLevel()
    {
        return gameMode;
    }

    /// <summary>
    /// GetLevelId and GetTier dereference the stored mode, so they throw if called before Init.
    /// </summary>
    public int GetLevelId()
    {
        return gameMode.levelID;
    }

    public eTier GetTier()
    {
        return gameMode.tier;
    }
    #endregion Tool_Functions

    #region Classes
    /// <summary>
    /// A plain serializable class, not a component. Its references are wired in the inspector, and
    /// its methods are driven by the owning button.
    /// </summary>
    [System.Serializable]
    public class CompButton
    {
        public eLevelMode levelMode;
        public GameObject go;
        public GameObject goGeneral;
        public GameObject goLocked;
        public GameObject goActive;
        public GameObject goSelected;
        public GameObject goCompleted;
		public GameObject goCompletedPipe;
		public Animation animUnlock;

		public ParticleSystem ps_active_flash;
		public ParticleSystem ps_active_smoke;

		/// <summary>
		/// Set by Init and read by every subclass's Refresh, so Init must run before the first
		/// Refresh.
		/// </summary>
		protected GameMode gameMode;

		public virtual void Init(GameMode gm)
		{
			gameMode = gm;

			// Turns the badge root on and starts with the flash and smoke effects hidden.
			go.SetActive(true);

			SetFlashParticleActive(false);
		}

		/// <summary>
		/// Clears only the four state frames. goGeneral and goCompletedPipe keep whatever a
		/// subclass or a prepare step set last.
		/// </summary>
		public virtual void Refresh()
		{
			goLocked.SetActive(false);
			goActive.SetActive(false);
			goSelected.SetActive(false);
			goCompleted.SetActive(false);
		}

		/// <summary>
		/// Runs only when the clip exists, because Animation.Play returns false for an unknown
		/// name. It shows the flash effects for the clip's length, then calls Refresh to restore
		/// the frame that matches current progress.
		/// </summary>
		public virtual IEnumerator PlayUnlockAnim()
		{
			if (animUnlock != null && animUnlock.Play("GUI_Map_Special_Unlock"))
			{
				goSelected.SetActive(false);
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_MapBadge_Special_01);

				SetFlashParticleActive(true);
				float len = animUnlock.GetClip("GUI_Map_Special_Unlock").length;
				yield return new WaitForSeconds(len);
				SetFlashParticleActive(false);
				Refresh();
			}
		}

		/// <summary>
		/// Either effect may be unassigned, so each one is checked on its own.
		/// </summary>
		public virtual void SetFlashParticleActive(bool a)
		{
			if(ps_active_flash != null) ps_active_flash.gameObject.SetActive(a);
			if(ps_active_smoke != null) ps_active_smoke.gameObject.SetActive(a);
		}

		/// <summary>
		/// Per-frame hook called from the owning button's Update. It is empty unless a subclass
		/// needs ticking.
		/// </summary>
		public virtual void OnUpdate()
		{
		}
    }

    [System.Serializable]
    public class CompButton_Level : CompButton
    {
		#region Vars
		[Space(10)]
        public TextMesh lbl_id;
        public GameObject goNewFeature_active;
        public GameObject goNewFeature_inactive;
        public GUI_MapButton_NewFeature p_MapMission_NewFeature;
		public ParticleSystem psJustUnlocked;
		public Animation animCompleted;
		/// <summary>
		/// Tinted with the tier's active sprite when the completion effect plays.
		/// </summary>
		public ZZSpriteParticle[] particleSprites;

		/// <summary>
		/// Local position the inactive card holder had at Init. Every card offset is measured from
		/// it.
		/// </summary>
		private Vector3 oPos = Vector3.zero;
		/// <summary>
		/// Card instance made by RefreshNewFeature. It is null while the level has no pending
		/// feature.
		/// </summary>
		private GUI_MapButton_NewFeature newFeature;
		#endregion Vars

		#region Public_Functions
        public override void Init(GameMode gm)
        {
            base.Init(gm);

			// Captured before any PositionNewFeatureCard call moves the holder, so repeated calls
			// do not add up their offsets.
			oPos = goNewFeature_inactive.transform.localPosition;
			
			// Concatenating with an empty string turns the numeric id into the label text.
			lbl_id.SetText(gm.levelID + "", eFont.Font1);

            RefreshNewFeature(gm);

            goActive.SetActive(false);
			goSelected.SetActive(false);
        }

		/// <summary>
		/// Last arguments passed to PositionNewFeatureCard. Both start at zero.
		/// </summary>
		Vector3 tPos = Vector3.zero;
		Vector3 lPos = Vector3.zero;

		/// <summary>
		/// Places both card holders halfway toward the previous badge, at a fixed height. Example:
		/// oPos (0,0,0), thisPos (10,0,0) and lastPos (30,20,0) give (10,10,0); y is then forced to
		/// 15, giving (10,15,0). Repeating the same pair returns at once. So does a first call with
		/// two zero vectors, because the cache starts at zero.
		/// </summary>
		public void PositionNewFeatureCard(Vector3 thisPos, Vector3 lastPos)
		{
			if (tPos == thisPos && lPos == lastPos)
				return;

			tPos = thisPos;
			lPos = lastPos;

			goNewFeature_inactive.transform.localPosition = oPos + (lastPos - thisPos)/2;
			Vector3 v = goNewFeature_inactive.transform.localPosition;
			v.y = 15;
			goNewFeature_inactive.transform.localPosition = v;
			goNewFeature_active.transform.localPosition = v;
		}

        public override void Refresh()
        {
			bool goSelected_prerefresh = goSelected.activeInHierarchy;
            base.Refresh();

            RefreshNewFeature(gameMode);

            // Id of the current mission in this badge's tier; ids below it are done.
            var currentLevel = User.ActualMissionLevel[gameMode.tier];

            var textColor = lbl_id.color;
            textColor.a = 1f;

            // Example with current level 5: id 3 shows completed, id 5 shows active if unlocked,
            // and id 7 shows locked with its number at half alpha.
            if (gameMode.levelID < currentLevel) // Completed
            {
                goCompleted.SetActive(true);

                if (newFeature != null)
                {
                    // SetParent with false keeps the card's local values. The position is then
                    // zeroed so the card sits exactly on the chosen holder.
                    newFeature.transform.SetParent(goNewFeature_inactive.transform, false);
                    newFeature.transform.localPosition = Vector3.zero;
                }

                textColor.a = 1f;
            }
            else if (currentLevel == gameMode.levelID && gameMode.IsUnlocked()) // Active
            {
                goActive.SetActive(true);

                if (newFeature != null)
                {
                    newFeature.transform.SetParent(goNewFeature_active.transform, false);
                    newFeature.transform.localPosition = Vector3.zero;
                }

                textColor.a = 1f;
            }
            else // Locked
            {
                goLocked.SetActive(true);

                if (newFeature != null)
                {
                    newFeature.transform.SetParent(goNewFeature_inactive.transform, false);
                    newFeature.transform.localPosition = Vector3.zero;
                }

                textColor.a = 0.5f;
            }

            // Selection needs both tier and id to match, because ids repeat across tiers.
            goSelected.SetActive((User.LastSelectedTier == gameMode.tier && User.LastSelectedLevelId == gameMode.levelID));

			// if need to show selected frame in this level, deactive the go_active frame
			goActive.SetActive(
				goActive.activeSelf &&
				!goSelected.activeSelf);

            lbl_id.color = textColor;

			PositionNewFeatureCard(tPos, lPos);
        }

        /// <summary>
        /// Keeps the card in step with progress. An existing card is destroyed when the mode's
        /// feature type differs from it or the tier has reached this level. A new card is created
        /// when a feature is set and the level is still ahead, or when it is the current level
        /// while a level-up is pending. Example: id 6, current 6, level-up pending: the first check
        /// removes the card and the second builds a new one.
        /// </summary>
        private void RefreshNewFeature(GameMode gm)
        {
            if (gm != null)
            {
                if (newFeature != null)
                {
                    if (gm.newFeature != newFeature.newFeature || User.ActualMissionLevel[gm.tier] >= gm.levelID)
                    {
                        Destroy(newFeature.gameObject);
                        newFeature = null;
                    }
                }

                if (gm.newFeature != NewFeatureType_v2.None &&
                    newFeature == null && 
                    (User.ActualMissionLevel[gm.tier] < gm.levelID || 
                    (User.ActualMissionLevel[gm.tier] == gm.levelID && MissionSystem.needToHandleLevelUp)))
                {
                    // New cards start under the inactive holder. Refresh moves them to the active
                    // holder when this level is current.
                    newFeature = Instantiate(p_MapMission_NewFeature);
                    newFeature.transform.SetParent(goNewFeature_inactive.transform, false);
                    newFeature.transform.localPosition = Vector3.zero;
                    newFeature.Init(gm.newFeature);
                }
            }
        }

        /// <summary>
        /// Sets the completed-only look before PlayCompleted runs, and hides the pipe when one is
        /// assigned.
        /// </summary>
        public void PrepareForCompleted()
        {
            goCompleted.SetActive(true);

            goLocked.SetActive(false);
            goActive.SetActive(false);
            goSelected.SetActive(false);

			if (goCompletedPipe != null)
			{
				goCompletedPipe.SetActive(false);
			}
        }

        public void PrepareForJustUnlocked()
        {
            goLocked.SetActive(true);

            goCompleted.SetActive(false);
            goActive.SetActive(false);
            goSelected.SetActive(false);
        }

        /// <summary>
        /// Plays the sound, retints the sprite particles with the tier's active badge sprite in
        /// additive mode, and starts animCompleted. It waits one frame, not for the animation to
        /// end.
        /// </summary>
        public IEnumerator PlayCompleted()
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_MapBadge_Complete_01);

            var data = CGame.Instance.storage.GetTierData(gameMode.tier);

            for(int i=0; i < particleSprites.Length; i++)
			{
				particleSprites[i].Set(data.map_sprite_active, ZZSpriteData.eZZSpriteRenderMode.Additive);
			}

			animCompleted.Play();

			yield return 0;
        }

        /// <summary>
        /// Loads the badge effect from Resources on each call and spawns it under the badge root at
        /// the prefab's own local position. It tints the effect with the tier colour and, after
        /// half a second, switches the badge to the active frame.
        /// </summary>
        public IEnumerator PlayJustUnlocked()
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_MapBadge_Unlock_01);

            ParticleSystem ps = Resources.Load<ParticleSystem>("Particle_Badge_Fx");
            psJustUnlocked = Instantiate(ps);
            psJustUnlocked.transform.parent = go.transform;
            psJustUnlocked.transform.localPosition = ps.transform.localPosition;

            // The list covers the root and its children, so every emitter gets the tint.
            var psList = new System.Collections.Generic.List<ParticleSystem>();
            psList.Add(psJustUnlocked);
            psList.AddRange(psJustUnlocked.gameObject.GetComponentsInChildren<ParticleSystem>());

            foreach (var item in psList)
            {
                // main is a module wrapper that writes through to the system, but startColor is a
                // struct, so it is edited as a copy and assigned back. Only RGB change, so each
                // end keeps its authored alpha.
                var main = item.main;
                var mmgColor = item.main.startColor;
                Color minColor = mmgColor.colorMin;
                Color maxColor = mmgColor.colorMax;
                var data = CGame.Instance.storage.GetTierData(gameMode.tier);
                minColor.r = data.levelupBadgeParticleColor.r;
                minColor.g = data.levelupBadgeParticleColor.g;
                minColor.b = data.levelupBadgeParticleColor.b;
                maxColor.r = data.levelupBadgeParticleColor.r;
                maxColor.g = data.levelupBadgeParticleColor.g;
                maxColor.b = data.levelupBadgeParticleColor.b;
                mmgColor.colorMin = minColor;
                mmgColor.colorMax = maxColor;
                main.startColor = mmgColor;
            }

            psJustUnlocked.Play();

            // The locked frame stays up for half a second under the burst before the active frame
            // replaces it.
            yield return new WaitForSeconds(0.5f);

            goLocked.SetActive(false);
            goCompleted.SetActive(false);
            goActive.SetActive(true);
            goSelected.SetActive(false);

            yield return 0;
        }
		#endregion Public_Functions
    }

    [System.Serializable]
    public class CompButton_Challenge : CompButton
    {
		#region Vars
		[Space(10)]
        public TextMesh lbl_title;

        public GameObject goTimer;
        public TextMesh lbl_time;

		public TextMesh lbl_level_req;

        public GameObject go_stars_parent;
        public GameObject[] go_stars;
        public ZZSprite zzTier;

        /// <summary>
        /// Typed view of the mode. The cast in Init throws if the mode is not a challenge.
        /// </summary>
        private GMChallenge gmChallenge;
		#endregion Vars
		
		#region Public_Functions		
        public override void Init(GameMode gm)
        {
            base.Init(gm);

            gmChallenge = (GMChallenge)gm;
			
			lbl_title.SetText(gm.Name, eFont.Font1);

			// The localized string is a format pattern, filled with the required level.
			lbl_level_req.SetText(string.Format(Localization.Localize("MAP_lock_stage"), 
				gm.RequiredLevel), eFont.Font1);
		}

        /// <summary>
        /// Picks one state in order. Maxed shows completed. Unlocked shows active, plus a timer
        /// while the challenge is not yet available. Anything else shows locked with the general
        /// art hidden.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            goTimer.SetActive(false);
            goGeneral.SetActive(true);

            if(gmChallenge != null)
            {
                if(gmChallenge.IsMaxed())
                {
                    goCompleted.SetActive(true);
                }
                else if(gmChallenge.IsUnlocked())
                {
                    goActive.SetActive(true);

                    if (!gmChallenge.IsAvailable())
                        goTimer.SetActive(true);
                }
                else
                {
                    goGeneral.SetActive(false);
                    goLocked.SetActive(true);
                }

                go_stars_parent.SetActive(true);

                // Lights one star per earned level: with ActualLevel 2 and three stars, the first
                // two show.
                for (int i = 0; i < go_stars.Length; i++)
                {
                    go_stars[i].SetActive(i < gmChallenge.ActualLevel);
                }

                // A maxed challenge is never drawn as selected, so it keeps its completed look.
                goSelected.SetActive((User.LastSelectedLevelId == gameMode.levelID) && !gmChallenge.IsMaxed());

                // if need to show selected frame in this level, deactive the go_active frame
                goActive.SetActive(
                    goActive.activeSelf &&
                    !goSelected.activeSelf);

                // The tier icon follows the required tier. Missing tier data leaves the sprite
                // unchanged.
                var data = CGame.Instance.storage.GetTierData(gmChallenge.RequiredTier);
                if (data != null)
                {
                    zzTier.Set(data.spriteId);
                }
            }
        }
		#endregion Public_Functions
    }

    [System.Serializable]
    public class CompButton_Endurance : CompButton
    {
		#region Vars
		[Header("Endurance")]
		public TextMesh lbl_title;

		public GameObject goTimer;
		public TextMesh lbl_time;

		public TextMesh lbl_level_req;

		public ZZSprite zzTier;

		private GMEndurance gmEndurance;

		private bool needToRefreshAfterTimeIsUp;
		#endregion Vars

		#region Public_Functions		
        public override void Init(GameMode gm)
        {
            base.Init(gm);

            // Cast from the field that base.Init just set; it throws if the mode is not endurance.
            gmEndurance = (GMEndurance)gameMode;

			lbl_title.SetText(gm.Name, eFont.Font1);

			lbl_level_req.SetText(string.Format(Localization.Localize("MAP_lock_stage"), 
				gm.RequiredLevel), eFont.Font1);

            // The tier icon is set once here, whereas the challenge badge sets it on every
            // Refresh.
            var data = CGame.Instance.storage.GetTierData(gm.RequiredTier);
            if (data != null)
            {
                zzTier.Set(data.spriteId);
            }
        }

        /// <summary>
        /// The timer is always hidden here, and the state is only active or locked. The selected
        /// frame is checked even when the typed mode is missing.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            goTimer.SetActive(false);
            goGeneral.SetActive(true);

            if(gmEndurance != null)
            {
                if (gmEndurance.IsUnlocked())
                {
                    goActive.SetActive(true);
                }
                else
                {
                    goGeneral.SetActive(false);
                    goLocked.SetActive(true);
                }
            }

			goSelected.SetActive((User.LastSelectedLevelId == gameMode.levelID));

			// if need to show selected frame in this level, deactive the go_active frame
			goActive.SetActive(
				goActive.activeSelf &&
				!goSelected.activeSelf);
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
		}

        #endregion Public_Functions
	}

    [System.Serializable]
    public class CompButton_Explore : CompButton
    {
        #region Vars
        [Header("Explore")]
        public TextMesh lbl_title;

        public GameObject goTimer;
        public TextMesh lbl_time;

        public TextMesh lbl_level_req;
        public ZZSprite zzActive;
        public ZZSprite zzSelected;
        public ZZSprite zzLocked;
        public ZZSprite zzTier;
        public ParticleSystem psActive;

        private GMExplore gmExplore;
        /// <summary>
        /// Timer record fetched in Refresh and read by OnUpdate every frame. It is null when this
        /// level has no explore timer.
        /// </summary>
        private TimerSaveData timerSaveData;
        #endregion Vars

        #region Public_Functions		
        public override void Init(GameMode gm)
        {
            base.Init(gm);

            gmExplore = (GMExplore)gameMode;

            lbl_title.SetText(gm.Name, eFont.Font1);

            lbl_level_req.SetText(string.Format(Localization.Localize("MAP_lock_stage"),
                gm.RequiredLevel), eFont.Font1);

            if (gmExplore != null)
            {
                // All three badge sprites and the active particle get the same texture offset from
                // the mode.
                zzActive.offset = gmExplore.TextureOffset;
                zzActive.Init();

                zzSelected.offset = gmExplore.TextureOffset;
                zzSelected.Init();

                zzLocked.offset = gmExplore.TextureOffset;
                zzLocked.Init();

                // Reading Renderer.material gives this renderer its own material instance, so the
                // offset does not change other users of the shared material.
                psActive.GetComponent<Renderer>().material.mainTextureOffset = gmExplore.TextureOffset;

                var data = CGame.Instance.storage.GetTierData(gmExplore.RequiredTier);
                if (data != null)
                {
                    zzTier.Set(data.spriteId);
                }
            }
        }

        public override void Refresh()
        {
            base.Refresh();

            // Timer states: with no record the timer is hidden. A countdown of 30 gives a running
            // timer, and a countdown of 0 or less gives the ready state; both of these show
            // goTimer.
            timerSaveData = User.GetTimerSaveData(eTimerType.explore, gmExplore.levelID);
            bool readyExplore = timerSaveData != null && timerSaveData.GetRechargeCountdown() <= 0;
            bool timerActive = timerSaveData != null && !readyExplore;

            goTimer.SetActive(timerActive || readyExplore);
            goGeneral.SetActive(true);
            goActive.SetActive(false);

            if (gmExplore != null)
            {
                if (gmExplore.IsUnlocked())
                {
                    goActive.SetActive(true);
                }
                else
                {
                    goGeneral.SetActive(false);
                    goLocked.SetActive(true);
                }
            }

            goSelected.SetActive((User.LastSelectedLevelId == gameMode.levelID));

            // if need to show selected frame in this level, deactive the go_active frame
            goActive.SetActive(
                goActive.activeSelf &&
                !goSelected.activeSelf);
        }

        /// <summary>
        /// Redraws the countdown from the record cached by Refresh. It shows the finished text at
        /// zero or below; otherwise it formats whole seconds, so 59.7 becomes 59.
        /// </summary>
        public override void OnUpdate()
        {
            base.OnUpdate();

            if (timerSaveData != null)
            {
                if (timerSaveData.GetRechargeCountdown() <= 0)
                {
                    lbl_time.SetText(Localization.Localize("MAP_explore_finished"), eFont.Font1);
                }
                else
                {
                    lbl_time.SetText(Util.GetFormattedTime3((int)timerSaveData.GetRechargeCountdown()), eFont.Font1);
                }
            }
        }

        #endregion Public_Functions
    }
    #endregion Classes
}
