/*
 * Reward panel for one tier of a guild war event. Show activates the object and loads the event's
 * data, then SetTier clamps the tier and redraws the title and the user-reward slots. Show must
 * run before the refresh methods, because they read data.
 */
using UnityEngine;

public class GUI_GuildWarEventResults_Ranking_Rewards : MonoBehaviour
{
    public TextMesh lbl_Title;
    public GUI_ItemDisplaySlot[] user_reward_slots;

    private GuildWarEvent_Data data;
    private int tier;

    public void Show(int eventID, int tier)
    {
        this.tier = tier;
        gameObject.SetActive(true);
        data = GuildWarEventDatas.GetDatas(eventID);
        SetTier(tier);
    }

    private void SetTier(int tier)
    {
        // A tier of 0 or below becomes 1 and anything above MaxTier becomes MaxTier, so the
        // lookups get a tier in range.
        this.tier = Mathf.Clamp(tier, 1, GuildWarEvent_Data.MaxTier);
        RefreshTitle();
        RefreshItems();
    }

    private void RefreshTitle()
    {
        lbl_Title.SetText(data.GetRewardTitleByTier(tier), eFont.Font1, true);
    }

    private void RefreshItems()
    {
        int index = 0;
        var reward = data.GetRewardByTier(tier);

        foreach (var item in reward.user_reward.Items)
        {
            // Items beyond the slot count are skipped but still counted, so index can pass the
            // slot length and the hiding loop below then does nothing.
            if (user_reward_slots.Length > index)
            {
                user_reward_slots[index].gameObject.SetActive(true);
                user_reward_slots[index].SetItem(item.Key, item.Value, false, true, true, true);
            }
            ++index;
        }

        // Hides the slots left over after the items; e.g. 2 items in 5 slots hides slots 2 to 4.
        for (; index < user_reward_slots.Length; ++index)
        {
            user_reward_slots[index].gameObject.SetActive(false);
        }

    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
