/*
 * Renders the state of one main-menu button: lock overlay and text, energy counter, gold info row,
 * timed progress rows, forge counts, attention badge and an unlock animation. Other code pushes
 * state in through the public setters, and most of them call SetActive only when the active state
 * would change. ResetComponents has to run before SetProgress, because it allocates lastTimeLeft
 * and fills it with -1 so that each row's first update always draws. Whether the energy counter
 * shows depends on the lock overlay and on the user's unlimited-energy purchases.
 * SetProgressVisible clears the latch that limits SetProgressIcon to one lookup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_MainMenu_Button : MonoBehaviour
{
    public GameObject go_main;
    public GameObject go_pin;
    public GameObject go_locked;
    public TextMesh lbl_lockinfo;

    [Header("Energy")]
    public GameObject go_energy;
    public TextMesh lbl_energy;

    [Header("General info")]
    public GameObject go_info;
    public TextMesh lbl_info_left;
    public TextMesh lbl_info_right;
    public GameObject go_info_2;
    public TextMesh lbl_info_2_left;
    public TextMesh lbl_info_2_right;
    public GameObject go_info_3;
    public TextMesh lbl_info_3_left;
    public TextMesh lbl_info_3_right;

    [Header("Important info")]
    public GameObject go_info_gold;
    public TextMesh lbl_info_gold;
    public ZZSprite zz_info_icon;

    [Header("Progress info")]
    public List<GameObject> go_info_progress;
    public List<TextMesh> lbl_info_duration;
    public List<Progressbar> pb_info;
    public ZZSprite zz_progress_icon;

    [Header("Forge")]
    public GameObject go_forge_inprogress;
    public TextMesh lbl_forge_inprogress;
    public GameObject go_forge_finished;
    public TextMesh lbl_forge_finished;

    [Header("Attention badge")]
    public GameObject go_attention;
    public Transform btn;

    [Header("Animation")]
    public GameObject go_main_animation;
    /// <summary>
    /// Last timeLeft drawn for each progress row, indexed like go_info_progress; it stays null
    /// until ResetComponents runs, so calling SetProgress before that throws.
    /// </summary>
    int[] lastTimeLeft;
    bool isInfoActive;
    bool isProgressIconSet;

    bool isJustUnlockedAnimPlayed;

    #region PUBLIC

    /// <summary>
    /// A null text hides the gold row; any non-null text, even an empty one, shows the row and is
    /// written to the label.
    /// </summary>
    public void SetCompleted(string text)
    {
        isInfoActive = null != text;
        if (go_info_gold.activeSelf != isInfoActive)
        {
            go_info_gold.SetActive(null != text);
        }

        if (null != text)
        {
            lbl_info_gold.SetText(text);
        }
    }



    /// <summary>
    /// Redraws a row only when timeLeft differs from the value last drawn for that index. The fill
    /// is 1 - clamp01(timeLeft / duration): 30 s left of 120 gives 0.75, and a timeLeft above
    /// duration clamps to 0. A timeLeft of zero or less hides the row.
    /// </summary>
    public void SetProgress(int idx, int timeLeft, int duration)
    {
        if (timeLeft > 0)
        {
            if (lastTimeLeft[idx] != timeLeft)
            {
                go_info_progress[idx].SetActive(true);
                lbl_info_duration[idx].SetText(Util.GetFormattedTime3(timeLeft));
                pb_info[idx].SetProgress((1f - Mathf.Clamp01((float)timeLeft / (float)duration)));
                lastTimeLeft[idx] = timeLeft;
            }
        }
        else
        {
            go_info_progress[idx].SetActive(false);
        }
    }



    public void SetProgressVisible(int idx, bool visible)
    {
        GameObject go = go_info_progress[idx];
        if (go.activeSelf != visible)
        {
            go.SetActive(visible);
        }

        // Clearing the latch lets the next SetProgressIcon call apply the level texture again.
        isProgressIconSet = false;
    }



    public void SetProgressIcon(TimerSaveData tsd)
    {
        if (!isProgressIconSet)
        {
            // The latch is set before the lookup, so a level that is not found is not looked up
            // again until SetProgressVisible clears the latch.
            isProgressIconSet = true;
            GMExplore lvl = (GMExplore)MissionSystem.GetLevel(eTier.gm_explore, tsd.id);

            if (null != lvl)
            {
                if (null != zz_progress_icon)
                {
                    zz_progress_icon.offset = lvl.TextureOffset;
                    zz_progress_icon.Init();
                }

                if (null != zz_info_icon)
                {
                    zz_info_icon.offset = lvl.TextureOffset;
                    zz_info_icon.Init();
                }
            }
        }
    }



    /// <summary>
    /// The label reads "x" plus the count, so 3 gives "x3". The badge shows only for counts above
    /// zero, though the label is still rewritten at zero. Either reference may be left unassigned.
    /// </summary>
    public void SetForgeInProgress(int count)
    {
        if (null != lbl_forge_inprogress)
        {
            lbl_forge_inprogress.SetText("x" + count);
        }
        if (null != go_forge_inprogress)
        {
            go_forge_inprogress.SetActive(0 < count);
        }
    }



    public void SetForgeFinished(int count)
    {
        if (null != lbl_forge_finished)
        {
            lbl_forge_finished.SetText("x" + count);
        }
        if (null != go_forge_finished)
        {
            go_forge_finished.SetActive(0 < count);
        }
    }



    /// <summary>
    /// go_attention must be assigned before this is called.
    /// </summary>
    public void SetAttetionVisible(bool visible)
    {
        if (go_attention.activeSelf != visible)
            go_attention.SetActive(visible);
    }



    /// <summary>
    /// Story tiers are the range from tier1 up to but not including tier_MAX, so one
    /// purchase hides energy for all of them.
    /// </summary>
    public void SetEnergyVisible(eTier t)
    {
        if ((t >= eTier.tier1 && t < eTier.tier_MAX) && User.Me.HasIAP_UnlimitedStoryEnergy)
        {
            SetEnergyVisible(false);
            return;
        }
        else
        {
            // Each listed mode returns from its case whether or not its purchase is owned. For
            // these modes this call can only hide the counter, never show it.
            switch (t)
            {
                case eTier.gm_challenge:
                    if (User.Me.HasIAP_UnlimitedChallengeEnergy)
                    {
                        SetEnergyVisible(false);
                    }
                    return;
                case eTier.gm_endurance:
                    if (User.Me.HasIAP_UnlimitedEnduranceEnergy)
                    {
                        SetEnergyVisible(false);
                    }
                    return;
                case eTier.gm_pvp:
                    if (User.Me.HasIAP_UnlimitedPVPEnergy)
                    {
                        SetEnergyVisible(false);
                    }
                    return;
                case eTier.gm_turret:
                    if (User.Me.HasIAP_UnlimitedTurretEnergy)
                    {
                        SetEnergyVisible(false);
                    }
                    return;
                case eTier.gm_guild:
                    if (User.Me.HasIAP_UnlimitedGuildEnergy)
                    {
                        SetEnergyVisible(false);
                    }
                    return;
            }
        }
        // Reached by story tiers without the purchase and by tiers not listed above. The counter
        // shows unless the lock overlay is active, and a missing overlay counts as unlocked.
        SetEnergyVisible(null == go_locked || !go_locked.activeSelf);
    }



    public void SetEnergyVisible(bool visible)
    {
        if (null != go_energy && go_energy.activeSelf != visible)
        {
            go_energy.SetActive(visible);
        }
    }



    /// <summary>
    /// The overlay ends up active only when the user's actual mission level for the tier does not
    /// exceed levelId. Example: actual level 5 with levelId 3 gives locked = true, so the overlay
    /// is hidden, the collider enabled and energy shown. With levelId 5 or higher the overlay is
    /// shown, the collider disabled and energy hidden.
    /// </summary>
    public void SetLocked(eTier t, int levelId)
    {
        bool locked = User.Me.GetActualmissionLevel(t) > levelId;
        if (go_locked.activeSelf == locked)
        {
            go_locked.SetActive(!locked);
        }

        Collider2D col = GetComponent<Collider2D>();
        if (null != col)
        {
            col.enabled = locked;
        }

        // The lock text is set only when tier data exists; it is formatted with the tier's enum
        // value as an int and with levelId.
        TierData tierData = CGame.Instance.storage.GetTierData(t);
        if (null != tierData)
        {
            lbl_lockinfo.SetText(RC4.LocalizeFormatted("LBL_chapter_stage", (int)t, levelId));
        }

        // Calls the bool overload directly, so unlimited-energy purchases are not considered here;
        // the eTier overload, reached through SetEnergy, applies them.
        SetEnergyVisible(locked);
    }



    /// <summary>
    /// Always shows the overlay with the coming-soon text and hides energy; the collider is left as
    /// it was.
    /// </summary>
    public void SetLocked()
    {
        go_locked.SetActive(true);
        lbl_lockinfo.SetText(RC4.Localize("LBL_coming_soon"));
        SetEnergyVisible(false);
    }



    /// <summary>
    /// Appending string.Empty turns the int into text, so 7 gives "7". Visibility is then worked
    /// out again for the tier.
    /// </summary>
    public void SetEnergy(eTier t, int val)
    {
        lbl_energy.SetText(val + string.Empty);
        SetEnergyVisible(t);
    }

    #endregion



    #region DEBUG

    /// <summary>
    /// Reallocates lastTimeLeft with one -1 per entry of lbl_info_duration, so the next positive
    /// timeLeft for each row always draws. go_info_progress and pb_info need at least as many
    /// entries as the indexes callers pass.
    /// </summary>
    public void ResetComponents()
    {
        if (null != go_attention)
        {
            go_attention.SetActive(false);
        }

        if (null != go_main_animation)
        {
            go_main_animation.SetActive(false);
        }

        lastTimeLeft = new int[lbl_info_duration.Count];
        for (int i = 0; i < lastTimeLeft.Length; i++)
        {
            lastTimeLeft[i] = -1;
        }
    }



    /// <summary>
    /// After the first call this ends at once. Otherwise, if an Animation component exists and the
    /// unlock clip is not already playing, it plays the clip and waits for the clip's length. It
    /// then turns on the new-content animation object.
    /// </summary>
    public IEnumerator PlayJustUnlockedAnimation()
    {
        if (isJustUnlockedAnimPlayed)
        {
            yield break;
        }
        isJustUnlockedAnimPlayed = true;

        Animation anim = gameObject.GetComponent<Animation>();
        if (null != anim && !anim.IsPlaying("GUI_GameModeUnlock"))
        {
            float wait = anim.GetClip("GUI_GameModeUnlock").length;
            anim.Play("GUI_GameModeUnlock");
            yield return new WaitForSeconds(wait);
        }

        PlayNewContentAvailable(true);
    }



    public void PlayNewContentAvailable(bool play)
    {
        if (null != go_main_animation)
        {
            go_main_animation.SetActive(play);
        }
    }

    #endregion
}
