/*
 * A settings screen with four tabs, in order: options, notifications, FAQ and support. Show can
 * pick a tab by the index in values[0], and the support tab shows an unread-message badge.
 */
using System.Collections;
using System.Collections.Generic;
using BrirarioUnity.Billing;
using Xft;
using ZenFulcrum.EmbeddedBrowser;
using BrirarioUnity;	

public class GUI_Settings : GUI_TabBase {

	public override IEnumerator Show(params object[] values)
	{   
		yield return base.Show(values);

		// The tab is selected only after the base Show has finished, and only when an index was
		// passed.
		if (values.Length > 0)
			GetManager.SelectTab((int)values[0]);
	}

	protected override void SetDefaultTabs()
	{
		GetManager.GetTab(0).Set<GUI_Settings_OptionsPage>();
		GetManager.GetTab(1).Set<GUI_Settings_NotificationsPage>();
		GetManager.GetTab(2).Set<GUI_Settings_FAQPage>();
		GetManager.GetTab(3).Set<GUI_Settings_SupportPage>();
		RefreshHelpShift();
	}

	public void RefreshHelpShift()
	{
		// The badge is shown only when the unread count is above 0, and the label shows that
		// count.
		GetManager.GetTab(3).goBadge.SetActive(HelpshiftCallback.UnReadMessageCount > 0);
		GetManager.GetTab(3).lblBadge.SetText(HelpshiftCallback.UnReadMessageCount + string.Empty, eFont.Font1, true, true);
	}

}
