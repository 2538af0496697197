using System.Collections;
using UnityEngine;

/// <summary>
/// Profile tab with the player's prestige points; the details button opens today's prestige
/// breakdown.
/// </summary>
public class GUI_MyProfile_PrestigePage : GUI_TabPage
{
	public TextMesh lbl_prestige;
	public Transform btn_details;

	public override IEnumerator Show(params object[] values)
	{
		Refresh();
		yield return base.Show(values);
	}

	public override void Refresh()
	{
		lbl_prestige.SetText(Util.FormatCash(User.Me.Inventory.Get(eItemID.prestigePoint)));
	}

	protected override void Update()
	{
		base.Update();
		if (inputEnabled && GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.tappedObject == btn_details)
		{
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_MyProfile_PrestigePageDetailPopup>());
		}
	}
}
