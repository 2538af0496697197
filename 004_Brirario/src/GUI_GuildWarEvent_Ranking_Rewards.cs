/*
 * Reward popup that shows one tier's guild and user rewards for an event and, when arrows are
 * enabled, lets the player step between tiers. Show stores the arrow setting, activates the
 * object, loads the event data and calls SetTier. SetTier clamps the tier and redraws the title,
 * the item slots and the arrow states. PrevTier and NextTier also go through SetTier, so the clamp
 * keeps stepping within 1 to MaxTier.
 */
using UnityEngine;

public class GUI_GuildWarEvent_Ranking_Rewards : MonoBehaviour
{
    public TextMesh lbl_Title;
    public Transform btn_prev;
    public Transform btn_next;
    public GameObject go_btn_prev_disabled;
    public GameObject go_btn_next_disabled;

    [Header("Rewards")]
    public GUI_ItemDisplaySlot[] userRewardSlots;
    public GUI_ItemDisplaySlot[] guildRewardSlots;

    private GuildWarEvent_Data data;
    private int tier;
    private bool needArrows = true;

    /// <summary>
    /// needArrows defaults to true; the results summary passes false so that only one tier is
    /// shown.
    /// </summary>
    public void Show(int eventID, int tier, bool needArrows = true)
    {
        this.tier = tier;
        this.needArrows = needArrows;
        gameObject.SetActive(true);
        data = GuildWarEventDatas.GetDatas(eventID);
        SetTier(tier);
    }

    /// <summary>
    /// Unity calls Update only on active behaviours, so the arrows respond only while the popup is
    /// shown.
    /// </summary>
    private void Update()
    {
        if (GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btn_prev)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                PrevTier();
            }
            else if (GUI_2D.Instance.tappedObject == btn_next)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                NextTier();
            }
        }
    }

    private void SetTier(int tier)
    {
        this.tier = Mathf.Clamp(tier, 1, GuildWarEvent_Data.MaxTier);
        RefreshTitle();
        RefreshItems();

        // These checks use the parameter, not the clamped field. A request for tier 0 shows tier 1
        // and marks prev as disabled, because 0 <= 1. With needArrows false, both disabled
        // overlays and both arrows are hidden.
        go_btn_next_disabled.SetActive(tier >= GuildWarEvent_Data.MaxTier && needArrows);
        go_btn_prev_disabled.SetActive(tier <= 1 && needArrows);
        btn_next.gameObject.SetActive(needArrows);
        btn_prev.gameObject.SetActive(needArrows);
    }

    private void PrevTier()
    {
        SetTier(tier - 1);
    }

    private void NextTier()
    {
        SetTier(tier + 1);
    }

    private void RefreshTitle()
    {
        lbl_Title.SetText(data.GetRewardTitleByTier(tier), eFont.Font1, true);
    }

    private void RefreshItems()
    {
        int index = 0;
        var reward = data.GetRewardByTier(tier);

        // guild_reward may be null; then the loop below hides every guild slot.
        if (reward.guild_reward != null)
        {
            foreach (var item in reward.guild_reward.Items)
            {
                if (guildRewardSlots.Length > index)
                {
                    guildRewardSlots[index].gameObject.SetActive(true);
                    // The old item display is destroyed before the new item is set, because the
                    // same slots are reused whenever the tier changes.
                    guildRewardSlots[index].DestroyItemDisplay();
                    guildRewardSlots[index].SetItem(item.Key, item.Value, false, true, true, false);
                    guildRewardSlots[index].RemoveLock();
                }
                ++index;
            }
        }

        for (; index < guildRewardSlots.Length; ++index)
        {
            guildRewardSlots[index].gameObject.SetActive(false);
        }

        // index is reset so the user rewards fill their own slots from the first one.
        index = 0;

        if (reward.user_reward != null)
        {
            foreach (var item in reward.user_reward.Items)
            {
                if (userRewardSlots.Length > index)
                {
                    userRewardSlots[index].gameObject.SetActive(true);
                    userRewardSlots[index].DestroyItemDisplay();
                    userRewardSlots[index].SetItem(item.Key, item.Value, false, true, true, false);
                    userRewardSlots[index].RemoveLock();
                }
                ++index;

            }
        }

        for (; index < userRewardSlots.Length; ++index)
        {
            userRewardSlots[index].gameObject.SetActive(false);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
