/*
 * One day's cell in the daily-bonus strip. Init takes a zero-based day index and compares it with
 * the current bonus day and with whether today's bonus is claimed, to choose which state objects
 * show. It then draws that day's reward into the icon.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUI_Profile_DailyBonus_Item : MonoBehaviour
{
    [Space(10)]
    public GameObject go_notHave;
    public GameObject go_active;
    public GameObject go_alreadyHave;

    [Space(10)]
    public GameObject goIcon;
    public ZZSprite zzIcon;

    public GameObject goChestIcon;
    public ZZSprite zzChestIcon;

	//localdata
	private DailyBonus _dailyBonus;
	
	//init
	public void Init(int Day)
	{
        _dailyBonus = DailyBonus.GetDailyBonus(Day);

        int dailyBonusCount = DailyBonus.DailyBonuses.Count;

        // dayId is the one-based current day in the bonus cycle. For example, 7 bonuses and actual
        // day 9 give 9 % 7 + 1 = 3. So Day 0 and 1 are already had, Day 2 is active until claimed,
        // and Days 3 to 6 are not had yet.
        int dayId = (DailyBonus.GetActualDay() % dailyBonusCount + 1);
        bool isBonusClaimed = DailyBonus.isActualBonusClaimed;

        go_notHave.SetActive(Day + 1 > (dayId));
        go_active.SetActive((Day + 1 == (dayId) || (dayId) > dailyBonusCount && Day + 1 == dailyBonusCount) && !isBonusClaimed);

        if (dayId < dailyBonusCount + 1)
        {
            go_alreadyHave.SetActive(Day + 1 < (dayId) || (Day + 1 == (dayId) && isBonusClaimed));
        }
        else
        {
            go_alreadyHave.SetActive(Day + 1 < dailyBonusCount || isBonusClaimed);
        }

        DReward rewards = _dailyBonus.GetReward();


        goIcon.gameObject.SetActive(true);
        goChestIcon.gameObject.SetActive(false);


        foreach (KeyValuePair<DItem, int> item in rewards.Items)
        {
            GUI_2D.Instance.SetRewardGUI(item.Key, 0, zzIcon, goIcon.transform.Find("lbl").GetComponent<TextMesh>(), null, false, false);
        }
    }
}
