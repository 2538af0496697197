/*
 * Renders the state of a menu button: lock overlay and text, gold info row, timed progress rows,
 * attention badge and an unlock animation. Other code calls the setters, which mostly call
 * SetActive only when the state changes. ResetComponents must run before SetProgress, since it
 * allocates lastTimeLeft and fills it with -1 so each row's first update draws. SetProgressVisible
 * clears the latch that lets SetProgressIcon apply its texture only once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_Menu_Button : MonoBehaviour
{
    public GameObject go_main;

    public GameObject go_pin;

    public GameObject go_locked;
    public TextMesh lbl_lockinfo;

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

    [Header("Attention badge")]
    public GameObject go_attention;

    public Transform btn;

    [Header("Animation")]
    public GameObject go_main_animation;

    /// <summary>
    /// Last drawn timeLeft per progress row; null until ResetComponents runs.
    /// </summary>
    int[] lastTimeLeft;
    bool isInfoActive;
    bool isProgressIconSet;

    bool isJustUnlockedAnimPlayed;

    #region PUBLIC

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
    /// Skips redrawing when timeLeft matches the last drawn value. The fill is 1 - clamp01(timeLeft
    /// / duration), so 60 s left of 240 fills 0.75. Zero or negative time hides the row.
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

        isProgressIconSet = false;
    }



    public void SetProgressIcon(TimerSaveData tsd)
    {
        if (!isProgressIconSet)
        {
            // Set before the lookup, so a level that is not found is not retried until
            // SetProgressVisible clears this latch.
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



    public void SetAttetionVisible(bool visible)
    {
        if (go_attention.activeSelf != visible)
            go_attention.SetActive(visible);
    }



    /// <summary>
    /// locked is true when the actual mission level for the tier exceeds levelId (for example 4
    /// against 2). In that case the overlay is hidden and the collider enabled; otherwise the
    /// overlay shows and the collider is disabled. Unlike the main-menu button, this class has no
    /// energy counter to update.
    /// </summary>
    public void SetLocked(eTier t, int levelId)
    {
        bool locked = User.Me.GetActualmissionLevel(t) > levelId;
        if (go_locked.activeSelf == locked)
        {
            // Flips the overlay only when it does not already equal !locked.
            go_locked.SetActive(!locked);
        }

        Collider2D col = GetComponent<Collider2D>();
        if (null != col)
        {
            col.enabled = locked;
        }

        TierData tierData = CGame.Instance.storage.GetTierData(t);
        if (null != tierData)
        {
            lbl_lockinfo.SetText(RC4.LocalizeFormatted("LBL_chapter_stage", (int)t, levelId));
        }
    }



    /// <summary>
    /// Shows the overlay with the coming-soon text; the collider is left untouched.
    /// </summary>
    public void SetLocked()
    {
        go_locked.SetActive(true);
        lbl_lockinfo.SetText(RC4.Localize("LBL_coming_soon"));
    }

    #endregion



    #region DEBUG

    /// <summary>
    /// Each of the lbl_info_duration.Count slots starts at -1, so the first positive timeLeft on
    /// every row draws.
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
    /// Runs at most once per instance. If it finds an Animation component whose unlock clip is not
    /// already playing, it plays the clip and waits for its length before turning on the
    /// new-content object.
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
