/*
 * Draws one daily bonus card. It hides itself when given no bonus; otherwise it shows the big
 * layout on special days and the normal one on other days, labels both with the day number, and
 * writes each reward item to both slots in turn.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUI_DailyBonusItem : MonoBehaviour
{
    public GameObject goNormal;
    public GameObject goBig;

    public GUI_ItemDisplaySlot slotBig;
    public GUI_ItemDisplaySlot slotNormal;

    public TextMesh lblNormalDay;
    public TextMesh lblBigDay;

    public void Init(int idx, DailyBonus db)
    {
        if (db == null)
        {
            gameObject.SetActive(false);   
            return;            
        }
        gameObject.SetActive(true);

        goBig.SetActive(db.IsSpecialDay);
        goNormal.SetActive(!goBig.activeSelf);

        // ID counts from zero, so ID 0 is labelled as day 1.
        lblNormalDay.SetText(RC4.LocalizeFormatted("DAILYREWARD_day", db.ID + 1));
        lblBigDay.SetText(RC4.LocalizeFormatted("DAILYREWARD_day", db.ID + 1));

        foreach (KeyValuePair<DItem, int> kv in db.Reward.Items)
        {
            slotNormal.SetItem(kv.Key, kv.Value, false, true, true, true);
            slotBig.SetItem(kv.Key, kv.Value, false, true, true, true);
        }
    }
}
