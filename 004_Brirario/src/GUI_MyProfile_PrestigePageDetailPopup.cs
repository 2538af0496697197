/*
 * Shows a detail popup for one day's prestige rewards. Show takes a date, a day number and an
 * ArrayList of Hashtables. The first table fills the go_entry template itself, and each later
 * table becomes a clone placed below the previous one in the scroll container, with the scroll
 * range grown to fit. The heading shows the ordinal day and the current culture's month name.
 * Update starts OnClose on a btn_close tap, and OnClose acts only while inputEnabled is true,
 * clearing it first so a second tap cannot close twice.
 */
using Cookie.Stores;
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

public class GUI_MyProfile_PrestigePageDetailPopup : GUI_Base
{
	private const float CONTAINER_HEIGHT = 330f;

	public Transform btn_close;

	public TextMesh lbl_date;

	private TouchScreenKeyboard tskb;

	private DateTime myDate;

	private int myDay;

	private ArrayList myValues;

	public GameObject go_anim;

	public GUI_MyProfile_PrestigeEntry go_entry;

	public GUI_ScrollList_Simple scrollList;

	private float posY;

	private const int LINE_GAP = 5;

	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);
		inputEnabled = false;
		OnCloseAction = OnClose;
		// Any other argument shape skips the list, and the heading then uses whatever myDate and
		// myDay already held.
		if (values != null && values.Length == 3)
		{
			try
			{
				myDate = (DateTime)values[0];
				myDay = (int)values[1];
				myValues = (values[2] as ArrayList);
				for (int i = 0; i < myValues.Count; i++)
				{
					Hashtable hashtable = myValues[i] as Hashtable;
					if (hashtable != null)
					{
						object obj = hashtable["point"];
						// Each value goes through ToString and int.Parse, so boxed numbers and
						// numeric strings both work. A missing key or non-numeric text throws into
						// the catch, and the later entries are not built.
						int point = int.Parse(obj.ToString());
						object obj2 = hashtable["count"];
						int itemCount = int.Parse(obj2.ToString());
						object obj3 = hashtable["type"];
						int num = int.Parse(obj3.ToString());
						if (i == 0)
						{
							go_entry.SetLbl((eRewardType)num, point, itemCount);
							continue;
						}
						GUI_MyProfile_PrestigeEntry gUI_MyProfile_PrestigeEntry = UnityEngine.Object.Instantiate(go_entry, scrollList.container);
						gUI_MyProfile_PrestigeEntry.gameObject.SetActive(true);
						gUI_MyProfile_PrestigeEntry.transform.localScale = V3.one;
						// posY steps down by each clone's height plus the 5-unit gap; with a
						// height of 40, the clones sit at -45, -90 and so on.
						posY -= gUI_MyProfile_PrestigeEntry.Height + 5f;
						gUI_MyProfile_PrestigeEntry.transform.localPosition = new Vector3(0f, posY, 0f);
						gUI_MyProfile_PrestigeEntry.SetLbl((eRewardType)num, point, itemCount);
						// Scrolling opens only once the entries pass the 330-unit view. At posY
						// -360 the maximum becomes 30; before that it stays at minContainerPos.
						scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, 0f - posY - 330f);
					}
				}
			}
			catch (Exception ex)
			{
				UnityEngine.Debug.Log("Exception - " + ex);
			}
		}
		lbl_date.SetText(Util.FormatOrdinal(myDay) + " " + DateTimeFormatInfo.CurrentInfo.GetMonthName(myDate.Month), eFont.Font1, true, true);
		yield return base.Show();
		while (isShown)
		{
			yield return 0;
		}
	}

	private void LoadPrestigePoints()
	{
	}

	protected override void Update()
	{
		base.Update();
		if (GUI_2D.Instance.tappedObject != null && inputEnabled && GUI_2D.Instance.tappedObject == btn_close)
		{
			GUI_2D.Instance.StartCoroutine(OnClose());
		}
	}

	public override void PrepareShowAnim()
	{
		GUIAnimation.PrepareAnimation(go_anim);
	}

	public override IEnumerator PlayShowAnim()
	{
		yield return GUIAnimation.PlayShowAnim_TOP(go_anim);
	}

	public override IEnumerator PlayHideAnim()
	{
		yield return GUIAnimation.PlayHideAnim_BOTTOM(go_anim);
	}

	private IEnumerator OnClose()
	{
		if (inputEnabled)
		{
			inputEnabled = false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
			yield return GUI_2D.Instance.CloseIE(this);
		}
	}
}
