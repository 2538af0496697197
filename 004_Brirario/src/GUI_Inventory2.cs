/*
 * Hosts the inventory screen's tabs: garage, weapons, items and forge. An optional first argument
 * to Show picks the tab that opens first. SetDefaultTabs binds the four tab pages and sets the
 * forge tab's badge to the number of forge timers that have finished recharging. RefreshBadges
 * recomputes that badge by running the same setup again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Inventory2 : GUI_TabBase 
{
	public override IEnumerator Show(params object[] values)
	{
		if (values.Length > 0)
		{
			// The first argument must be a boxed int, or this cast throws.
			this.FirstSelectedTab = (int)values[0];
		}

		yield return base.Show(values);
	}

	protected override void SetDefaultTabs()
	{
		GetManager.GetTab(0).Set<GUI_Garage>();
		GetManager.GetTab(1).Set<GUI_Weapons>();
		GetManager.GetTab(2).Set<GUI_Inventory_ItemsPage>();
		GetManager.GetTab(3).Set<GUI_Inventory_ForgePage>();

		// Each of the three forge timers that exists and has a countdown at or below zero adds one
		// to the count. For example, if two timers are ready and one is still running or absent,
		// the badge gets 2.
		int countTrue = 0;

		TimerSaveData timerData = null;
		timerData = User.Me.GetTimerSaveData(eTimerType.forge);
		if (timerData != null && timerData.GetRechargeCountdown() <= 0)
		{
			countTrue += 1;
		}
		timerData = User.Me.GetTimerSaveData(eTimerType.forge2);
		if (timerData != null && timerData.GetRechargeCountdown() <= 0)
		{
			countTrue += 1;
		}

		timerData = User.Me.GetTimerSaveData(eTimerType.forge3);
		if (timerData != null && timerData.GetRechargeCountdown() <= 0)
		{
			countTrue += 1;
		}

		GetManager.GetTab(3).SetBadgeVisible(countTrue);
	}

	public void HideTabs()
	{
		GetManager.HideTabs();
	}

	public void ShowTabs()
	{
		GetManager.ShowTabs();
	}

	public void RefreshBadges()
	{
		SetDefaultTabs();
	}
}
