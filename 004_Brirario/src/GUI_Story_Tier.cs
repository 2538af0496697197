/*
 * Builds and runs the level map for one story chapter or vehicle series. Show sets the title and
 * background for the given tier and lays out a window of level cards along a horizontal scroll
 * list. It then finds the current card and any card just finished, and plays scroll and card
 * animations toward them. InitLevels must run before FindActualLevel, which must run before
 * InitScrollPosition and ScrollToActual, because each step reads the storyLevels list and the
 * actual, justCompleted and hasJustCompleted fields that the step before it fills. Update sends
 * taps to OnClose or to a card's own start coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;

public class GUI_Story_Tier : GUI_Base
{
    /// <summary>
    /// FIRST_POS_X is the x of the first card inside the scroll container. TARGET_POS_X, scaled by
    /// the aspect factor, is where ScrollToLevel tries to bring the chosen card.
    /// </summary>
    public const float FIRST_POS_X = 128f;
    public const float TARGET_POS_X = 300;

    /// <summary>
    /// Horizontal spacing between neighbouring cards. It is also used to size the scroll range and
    /// to place the tier-completed cover.
    /// </summary>
    public const float CARD_WIDTH = 245f;
    /// <summary>
    /// Extra offset that InitScrollPosition adds, so a card starts one card width to the right of
    /// where ScrollToLevel will settle it.
    /// </summary>
    public const float SCROLL_FROM_DIST = CARD_WIDTH;

    public Transform btnClose;
    public TextMesh lblNavigationTitle;
    public GUI_ScrollList_Simple scrollList;
    public Transform pivot;
    public MeshRenderer tierBackground;
    /// <summary>
    /// Indexed by tier minus one, so tier 1 uses element 0. A tier past the end of the array keeps
    /// the renderer's current material.
    /// </summary>
    public Material[] tierBackgroundMaterials;

    [NonSerialized]
    public eTier tier;

    public GUI_Story_Level_Panel pStoryLevel;
    public GUI_Story_Level_Badge pStoryBadge;
    public Transform pStoryPath;

    public GameObject tierCompleted;
    public Transform buttonHighlight;
    public GameObject goMapFX;

    /// <summary>
    /// Set by FindActualLevel from the IsJustCompleted flag of the card before the current one, or
    /// of the last card when no card is current. It decides whether the level-up popup and
    /// completion animation play.
    /// </summary>
    private bool hasJustCompleted = false;
    private GUI_Story_Level_Panel justCompleted;

    [NonSerialized]
    public List<GUI_Story_Level_Panel> storyLevels = new List<GUI_Story_Level_Panel>();

    /// <summary>
    /// First card whose IsActual is true. It stays null when no card in the built window is the
    /// current level.
    /// </summary>
    private GUI_Story_Level_Panel actual = null;
    private bool isTierCompleted = false;

    /// <summary>
    /// Kept so that OnClose can stop a background scroll and HideLevelHighlight can stop a pending
    /// highlight.
    /// </summary>
    private Coroutine _scrollCoroutine;
    private Coroutine crHighlightLevel;

    /// <summary>
    /// Expects values[0] to be an eTier. The same values are passed on to base.Show after the
    /// layout and any level-up popup are done.
    /// </summary>
    public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(true);

        OnCloseAction = OnClose;
        tier = (eTier)values[0];

        // Tiers from veh_1 upwards are vehicle series. The vehicle index is the offset from veh_1,
        // so veh_1 + 2 gives index 2.
        if (tier >= eTier.veh_1)
        {
            //vehicle
            var vehicle = VehicleDatas.GetVehicleDatas(((int)tier) - (int)(eTier.veh_1));
            if (vehicle != null)
            {
                lblNavigationTitle.SetText(vehicle.Name() + " series");
            }
        }
        else
        {
            //story
            lblNavigationTitle.SetText(RC4.Localize("STORY_navigation_title") + " / " + RC4.LocalizeFormatted("LBL_chapter_short", (int)tier));
        }

        // Marks the level recorded for level-up handling as just completed, so FindActualLevel can
        // pick it up when it sits right before the current card.
        var gm = MissionSystem.GetLevel(MissionSystem.needToHandleLevelUp_Tier, MissionSystem.needToHandleLevelUp_LevelID);
        if (gm != null)
        {
            gm.IsJustCompleted = true;
        }

        if (tierBackgroundMaterials.Length > (int)(tier - 1))
            tierBackground.material = tierBackgroundMaterials[(int)(tier - 1)];


        // The list is moved left by half the screen width, and its collider is shifted back by the
        // same amount and widened to the full width. For example, a width of 1000 gives list x =
        // -500, collider offset 500 and size 1000.
        float w = CGame.GetScreenWidth(true);
        float hw = w * 0.5f;

        // setup scrolllist properties to portrait (according to safe area)
        var localPos = scrollList.transform.localPosition;
        scrollList.transform.localPosition = new Vector3(-hw, localPos.y, localPos.z);
        var bc = scrollList.GetComponent<BoxCollider2D>();
        bc.offset = new Vector2(hw, bc.offset.y);
        bc.size = new Vector2(w, bc.size.y);

        InitLevels();
        scrollList.SetScrolling(false);

        FindActualLevel();
        // Snaps to the just-completed card first, so the later animated scroll starts from it
        // rather than from the current card.
        InitScrollPosition(hasJustCompleted ? justCompleted : actual);

        if (hasJustCompleted == true)
        {
            if (gm != null)
            {
                DReward reward = gm.GetReward();
                if (reward != null)
                {
                    // When the finished level has a reward, the level-up popup is awaited before
                    // any scrolling. The top-bar currency animation then runs on its own
                    // coroutine.
                    MissionSystem.IsUserGetRewardButLeveUpNotReset = true;
                    yield return GUI_2D.Instance.ShowIE<GUI_LevelUp>(gm);
                    GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.AnimateTopBarCurrencyIE(reward));
                }
            }
        }

        // Aligns the map effect's x with the current card, or with the last built card when no
        // card in the window is current.
        if (actual != null)
        {
            Vector3 actualMapFXPos = goMapFX.transform.position;
            actualMapFXPos.x = actual.transform.position.x;
            goMapFX.transform.position = actualMapFXPos;
        }
        else if (storyLevels != null && storyLevels.Count > 0)
        {
            //move on because at this tier all level is completed
            var actualMapFX = storyLevels[storyLevels.Count - 1];
            if (actualMapFX != null)
            {
                Vector3 actualMapFXPos = goMapFX.transform.position;
                actualMapFXPos.x = actualMapFX.transform.position.x;
                goMapFX.transform.position = actualMapFXPos;
            }
        }



        yield return base.Show(values);

        inputEnabled = false;

        // During the welcome tutorial or after a completion, the scroll is awaited so the tutorial
        // call below comes after it. Otherwise the scroll runs in the background and input comes
        // back at once.
        if (User.Me.ActualTutorialId == MenuTutorial.eID.welcome || hasJustCompleted == true)
        {
            yield return ScrollToActual();
        }
        else
        {
            _scrollCoroutine = GUI_2D.Instance.StartCoroutine(ScrollToActual());
        }

        // The highlight is only shown on tier1 cards with levelID up to 5 outside the welcome
        // tutorial. It appears after a one-second delay.
        if (User.Me.ActualTutorialId != MenuTutorial.eID.welcome
            && actual != null
            && actual.GameMode != null
            && actual.GameMode.tier == eTier.tier1
            && actual.GameMode.levelID <= 5)
        {
            crHighlightLevel = GUI_2D.Instance.StartCoroutine(HighlightLevel(actual.transform, 1f));
        }

        MenuTutorial.Show(MenuTutorial.eID.welcome, 3, false);
        inputEnabled = true;
    }

    /// <summary>
    /// Scans for the first card with IsActual. If the card before it was flagged just completed, it
    /// records that card and clears the flag. With no current card, it checks the last card
    /// instead. When both a just-completed and a current card exist, the current card's lock
    /// overlay is switched on, and ScrollToActual later hides it after the unlock animation.
    /// </summary>
    private void FindActualLevel()
    {
        // actual level is the first that is not completed yet
        if (storyLevels != null)
        {
            for (int i = 0; i < storyLevels.Count; ++i)
            {
                if (storyLevels[i].IsActual == true)
                {
                    actual = storyLevels[i];
                    if (i > 0)
                    {
                        if (storyLevels[i - 1].GameMode.IsJustCompleted == true)
                        {
                            hasJustCompleted = true;
                            justCompleted = storyLevels[i - 1];
                            storyLevels[i - 1].GameMode.IsJustCompleted = false;
                        }
                    }
                    break;
                }
            }
        }

        if (actual == null && storyLevels.Count > 0)
        {
            if (storyLevels[storyLevels.Count - 1].GameMode.IsJustCompleted == true)
            {
                hasJustCompleted = true;
                justCompleted = storyLevels[storyLevels.Count - 1];
                storyLevels[storyLevels.Count - 1].GameMode.IsJustCompleted = false;
            }
        }

        if (hasJustCompleted == true && actual != null)
        {
            actual.goLocked.SetActive(true);
        }

    }

    /// <summary>
    /// First scrolls to the just-completed card and plays the completion clip picked by reward
    /// count clamped to 1..3, so 0 rewards uses _01 and 5 uses _03. Then it scrolls to the current
    /// card and plays the unlock or select clip, waits 0.1 s and hides the lock overlay.
    /// </summary>
    private IEnumerator ScrollToActual()
    {
        if (hasJustCompleted == true)
        {
            justCompleted.GameMode.IsJustCompleted = false;
            yield return ScrollToLevel(justCompleted);
            Animation cardAnim = justCompleted.GetComponent<Animation>();
            int rewardCount = Mathf.Clamp(justCompleted.ShownRewardCount, 1, 3);
            cardAnim.Play("GUI_Story_Tier_Complete_Card_0" + rewardCount);
            while (cardAnim.isPlaying)
            {
                yield return null;
            }
        }

        if (actual != null)
        {
            // Passing null when the tier is completed makes ScrollToLevel run to minContainerPos,
            // the far end where the completed cover sits.
            yield return ScrollToLevel(isTierCompleted ? null : actual);
            Animation cardAnim = actual.GetComponent<Animation>();
            cardAnim.Play(hasJustCompleted == true ? "GUI_Story_Tier_Unlock_Card_01" : "GUI_Story_Tier_Select");
            while (cardAnim != null && cardAnim.isPlaying)
            {
                yield return null;
            }
            yield return new WaitForSeconds(0.1f);
            if (actual != null && actual.goLocked != null)
            {
                actual.goLocked.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The target puts the card at TARGET_POS_X times the aspect factor plus FIRST_POS_X. At factor
    /// 1, a card at local x 863 gives 428 - 863 = -435, then clamped to the scroll range. t rises
    /// by twice the frame time, so the eased move via Util.Sinerp takes about half a second. The
    /// final assignment lands exactly on the target. The parameter hides the field of the same
    /// name.
    /// </summary>
    private IEnumerator ScrollToLevel(GUI_Story_Level_Panel actual)
    {
        Vector3 cp = scrollList.container.localPosition;
        if (actual != null)
        {
            float x1 = ((TARGET_POS_X * CGame.GetWidthAspectScale_WildScreen()) + FIRST_POS_X) - (actual.transform.localPosition.x);
            x1 = Mathf.Clamp(x1, scrollList.minContainerPos, scrollList.maxContainerPos);

            float x0 = Mathf.Clamp(cp.x, scrollList.minContainerPos, scrollList.maxContainerPos);


            float t = 0f;
            while (t < 1f)
            {
                t = Mathf.Clamp01(t + Time.deltaTime * 2f);
                cp.x = Util.Sinerp(x0, x1, t);
                scrollList.container.localPosition = cp;
                yield return 0;
            }
            cp.x = x1;
            scrollList.container.localPosition = cp;
        }
        else
        {
            float x1 = scrollList.minContainerPos;
            float x0 = Mathf.Clamp(cp.x, scrollList.minContainerPos, scrollList.maxContainerPos);
            float t = 0f;
            while (t < 1f)
            {
                t = Mathf.Clamp01(t + Time.deltaTime * 2f);
                cp.x = Util.Sinerp(x0, x1, t);
                scrollList.container.localPosition = cp;
                yield return 0;
            }
            cp.x = x1;
            scrollList.container.localPosition = cp;
        }
    }

    private void InitScrollPosition(GUI_Story_Level_Panel actual)
    {
        Vector3 cp = scrollList.container.localPosition;
        // 428 equals TARGET_POS_X + FIRST_POS_X. A card at 863 gives 428 - 863 + 245 = -190, so
        // the later ScrollToLevel moves it on to -435 at aspect factor 1. Without a card it starts
        // at minContainerPos.
        cp.x = actual != null ? Mathf.Clamp(428f - actual.transform.localPosition.x + SCROLL_FROM_DIST, scrollList.minContainerPos, scrollList.maxContainerPos) : scrollList.minContainerPos;
        scrollList.container.localPosition = cp;
    }

    protected override void Update()
    {
        base.Update();

        // button actions:
        if (inputEnabled && GUI_2D.Instance.tappedObject != null && MissionSystem.needToHandleLevelUp == false)
        {
            if (GUI_2D.Instance.tappedObject == btnClose)
            {
                GUI_2D.Instance.StartCoroutine(OnClose());
                return;
            }
            foreach (GUI_Story_Level_Panel s in storyLevels)
            {
                if (GUI_2D.Instance.tappedObject == s.btnBgr)
                {
                    scrollList.SetScrolling(false);
                    GUI_2D.Instance.StartCoroutine(s.OnStart());
                }
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Clears the top-bar selection when this screen comes back to the front.
    /// </summary>
    public override void OnReactivate()
    {
        base.OnReactivate();
        if (GUI_2D.Instance.guiTopBar != null)
        {
            GUI_2D.Instance.guiTopBar.SetSelection(GUI_TopBar.eIndex.none);
        }
    }

    /// <summary>
    /// Seeding with tier * 1000 makes the card heights and path flips the same on every visit to a
    /// tier. The clock reseed afterwards stops that fixed sequence from leaking into other random
    /// use.
    /// </summary>
    private void InitLevels()
    {
        for (int s = 0; s < storyLevels.Count; s++)
        {
            Destroy(storyLevels[s].gameObject);
        }
        storyLevels.Clear();

        List<Transform> parents = new List<Transform>();
        int missionCount = 0;
        Vector3 levelPos;
        Vector3 badgePos;
        Vector3 pathPos;
        Vector3 pathPos0 = Vector3.zero;
        float x = FIRST_POS_X;

        UnityEngine.Random.InitState((int)tier * 1000);

        int lvlID = 0;
        int lastLvlInTier = 0;
        bool found = false;
        // Finds the index in MissionLevels of the user's current level in this tier and of the
        // tier's last level. The last level is used when the current one is not found.
        for (int m = 0; m < MissionSystem.MissionLevels.Count; m++)
        {
            if (MissionSystem.MissionLevels[m].tier == tier)
            {
                lastLvlInTier = m;
                if (User.Me.GetActualmissionLevel(tier) == MissionSystem.MissionLevels[m].levelID)
                {
                    found = true;
                    lvlID = m;
                }
            }
        }

        if (!found)
        {
            lvlID = lastLvlInTier; // ha nincs kezdetnek levelID akkor nem vettek be a listába
        }

        // Takes a window of up to ten indices starting four before the current one. lvlID 12 gives
        // 8..17 and lvlID 2 gives 0..9. Only entries of this tier become cards, so there are fewer
        // cards near tier boundaries.
        int startLvlID = Mathf.Max((lvlID - 4), 0);
        int endLvlID = startLvlID + 10;

        for (int m = startLvlID; m < endLvlID; m++)
        {
            if ((MissionSystem.MissionLevels.Count > m) && (MissionSystem.MissionLevels[m].tier == tier))
            {
                // unlocked
                GUI_Story_Level_Badge levelBadge = Instantiate(pStoryBadge, scrollList.container);
                GUI_Story_Level_Panel levelPanel = Instantiate(pStoryLevel, scrollList.container);
                Transform path = (m == 0) ? null : Instantiate(pStoryPath, scrollList.container);

                levelBadge.gameObject.SetActive(true);
                levelPanel.gameObject.SetActive(true);
                if (path != null)
                {
                    path.gameObject.SetActive(true);
                }

                // Cards go at 128, 373, 618 and so on. One random y offset in ±50 is shared by the
                // card and its badge.
                levelPos = pStoryLevel.transform.localPosition;
                levelPos.x = x;
                x += CARD_WIDTH;
                float yOffsetVariant = UnityEngine.Random.Range(-50f, 50f);
                levelPos.y += yOffsetVariant;
                levelPanel.transform.localPosition = levelPos;

                badgePos = pStoryBadge.transform.localPosition;
                badgePos.x = levelPos.x;
                badgePos.y += yOffsetVariant;
                levelBadge.transform.localPosition = badgePos;

                // Each path piece starts at the previous badge, or at the container origin for the
                // first one. It is rotated toward the current badge, stretched by distance / 200
                // in x and randomly mirrored in y.
                pathPos = pStoryPath.transform.localPosition;
                pathPos.x = badgePos.x;
                pathPos.y = badgePos.y;
                if (path != null)
                {
                    path.transform.localPosition = pathPos0;
                    path.transform.localRotation = Quaternion.Euler(0f, 0f, Util.Angle(Vector3.right, (pathPos - pathPos0).normalized));
                    path.localScale = new Vector3(Vector3.Distance(pathPos, pathPos0) / 200f, UnityEngine.Random.value < 0.5f ? 1f : -1f, 1f);
                }
                pathPos0 = pathPos;

                levelPanel.mapBadge = levelBadge;
                levelPanel.Refresh(MissionSystem.MissionLevels[m]);
                this.storyLevels.Add(levelPanel);
                parents.Add(levelPanel.transform);
                missionCount++;
            }
        }
        UnityEngine.Random.InitState((int)DateTime.Now.Ticks);

        pStoryLevel.gameObject.SetActive(false);
        pStoryBadge.gameObject.SetActive(false);
        pStoryPath.gameObject.SetActive(false);

        // The tier counts as completed when the user's current level in the tier is past the last
        // card's levelID. It also counts when the user is on that level and every mission there
        // has type NoMoreMissions.
        isTierCompleted = false;
        if (storyLevels.Count > 0)
        {
            GameMode gmd = storyLevels[storyLevels.Count - 1].GameMode;
            isTierCompleted = (User.Me.GetActualmissionLevel(gmd.tier) > gmd.levelID);

            //position TierCompleted cover
            levelPos = tierCompleted.transform.localPosition;
            // The cover is placed half a card past the last card; five cards give 128 + 245 × 5.5
            // = 1475.5.
            levelPos.x = FIRST_POS_X + (CARD_WIDTH * (missionCount + 0.5f));
            tierCompleted.transform.localPosition = levelPos;

            if (gmd.missions != null)
            {
                if (User.Me.GetActualmissionLevel(gmd.tier) == gmd.levelID)
                {
                    bool noNextMission = false;
                    for (int i = 0; i < gmd.missions.Count; i++)
                    {
                        if (gmd.missions[i].type != Mission.eType.NoMoreMissions)
                        {
                            noNextMission = true;
                            break;
                        }
                    }
                    if (noNextMission == false)
                    {
                        isTierCompleted = true;
                    }
                }
            }
        }
        tierCompleted.SetActive(isTierCompleted);

        // The minimum lets the last card's right edge reach the screen edge: 1000 - 245 × 10 =
        // -1450. It is capped by the maximum from before that is reset to 545. A completed tier
        // extends the range by 490 more to reveal the cover.
        scrollList.minContainerPos = Mathf.Min(CGame.GetScreenWidth(true) - (CARD_WIDTH * missionCount), scrollList.maxContainerPos);
        scrollList.maxContainerPos = 545f;
        if (isTierCompleted == true) // ha kicserélték a szegélyt akkor hozzá kell adni ezt is
        {
            scrollList.minContainerPos -= 490f;
        }

    }

    public void RefreshProgress()
    {
        if (storyLevels != null)
        {
            foreach (GUI_Story_Level_Panel s in storyLevels)
            {
                s.RefreshProgress();
            }
        }
    }

    /// <summary>
    /// Only runs while input is on, and it turns input off at once, so repeated taps do nothing. If
    /// any of tier2 to tier4 is available, it opens the main menu when no GUI is left. Otherwise it
    /// also closes GUI_Story and goes to the map unless a main menu exists.
    /// </summary>
    public IEnumerator OnClose()
    {
        if (inputEnabled)
        {
            inputEnabled = false;

            if (_scrollCoroutine != null)
            {
                GUI_2D.Instance.StopCoroutine(_scrollCoroutine);
            }

            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

            yield return GUI_CrossFader.Show();
            yield return GUI_2D.Instance.CloseIE<GUI_Story_Tier>();

            if (User.Me.IsTierAvalilable(eTier.tier2) || User.Me.IsTierAvalilable(eTier.tier3) || User.Me.IsTierAvalilable(eTier.tier4))
            {
                if (GUI_2D.Instance.GetGUICount() == 0)
                {
                    yield return GUI_2D.Instance.ShowIE<GUI_MainMenu>();
                }
            }
            else
            {
                yield return GUI_2D.Instance.CloseIE<GUI_Story>();

                if (GUI_2D.Instance.Get<GUI_MainMenu>() == null)
                {
                    yield return GUI_2D.Instance.OnMap();
                }
            }

        }
    }

    /// <summary>
    /// After the delay, reparents the highlight to the given card and places it 200 units above the
    /// card's origin.
    /// </summary>
    public IEnumerator HighlightLevel(Transform parent, float wait)
    {
        yield return new WaitForSeconds(wait);

        if (buttonHighlight != null)
        {
            buttonHighlight.parent = parent;
            buttonHighlight.localPosition = new Vector3(0, 200, -1.5f);
            buttonHighlight.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Stops a highlight still waiting on its delay and hides one already shown.
    /// </summary>
    private void HideLevelHighlight()
    {
        if (crHighlightLevel != null)
        {
            StopCoroutine(crHighlightLevel);
            crHighlightLevel = null;
        }
        if (buttonHighlight != null)
        {
            buttonHighlight.gameObject.SetActive(false);
        }
    }
}
