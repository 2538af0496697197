/*
 * Fills a vertical ranking list from a score list. The first entry reuses the existing slot, and
 * each further entry is a clone placed further down. Each slot plays a shake and appears 0.05
 * seconds after the one before it. The entry for the signed-in social user is drawn highlighted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_RankingList : MonoBehaviour
{
    public GUI_RankingListSlot rankSlot;
    /// <summary>
    /// Spacing in world units between slots. At the default of 20, entry i = 3 sits 60 units below
    /// the first.
    /// </summary>
    public int rankSlotHeight = 20;
    List<GUI_RankingListSlot> slots = new List<GUI_RankingListSlot>();
    public IEnumerator Set(List<Score> scores)
    {
        Vector3 basePos = rankSlot.transform.position;
        for (int i = 0; i < scores.Count; ++i)
        {
            GUI_RankingListSlot slot = null;
            if (i == 0)
            {
                slot = rankSlot;
            }
            else
            {
                // Clones go under the template's parent so they share its hierarchy.
                slot = Instantiate(rankSlot, rankSlot.transform.parent);
                slot.transform.position = basePos + V3.down * rankSlotHeight * i;
            }
            // Without a social plugin or a signed-in user, no entry can match the current user, so
            // no slot is highlighted.
            if (PluginManager.social == null || PluginManager.social.GetMe() == null)
            {
                slot.Set(i, "#" + Util.FormatCash((int)scores[i].rank, false), scores[i].friend.name, "" + Util.FormatCash((int)scores[i].score, false), false);
            }
            else
            {
                slot.Set(i, "#" + Util.FormatCash((int)scores[i].rank, false), scores[i].friend.name, "" + Util.FormatCash((int)scores[i].score, false), scores[i].friend == PluginManager.social.GetMe());
            }
            slots.Add(slot);
            StartCoroutine(GUIAnimation.PlayShake(slot.gameObject, 10f, 5f));
            yield return new WaitForSeconds(.05f);
        }
    }
    void OnDestroy()
    {
        // Starts at 1 because slot 0 is the original template, not a clone.
        for (int i = 1; i < slots.Count; i++)
        {
            Destroy(slots[i]);
        }
        slots.Clear();
    }
}
