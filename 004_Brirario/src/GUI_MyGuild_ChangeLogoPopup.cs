/*
 * Edits the guild banner, which is stored as one packed long. Show splits it into six byte
 * selections, puts them in the preview and builds the first tab. Each tab rebuilds a grid of cards
 * cloned from a template, one for each GuildFlagItemDatas entry of one item type. A tap on a card
 * stores its index in that tab's byte, moves the selection marker and repacks the preview through
 * UpdateFlag. Save packs the bytes again, writes the result to the guild data, sends it with
 * GuildManager.UpdateBanner and closes; cancel closes without sending. inputEnabled gates all taps
 * and stops a second close or save.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;


public class GUI_MyGuild_ChangeLogoPopup : GUI_Base
{
	public GameObject go_anim;

	public GUI_Tab tab_Logo;
	public GUI_Tab tab_LogoColor;
	public GUI_Tab tab_Pattern;
	public GUI_Tab tab_Border;
	public GUI_Tab tab_BorderColor;
	public GUI_Tab tab_BackgroundColor;

	public Transform btn_cancel;
	public Transform btn_save;

	public Transform tr_selection;

	public GUI_ScrollList_Simple scrollList;

	public GuildFlag guildFlag;

	/// <summary>
	/// The packed banner value: it is read from guild data in Show and replaced by the new packing
	/// in OnSave.
	/// </summary>
	long flagData;
	int selectedTab;

	/// <summary>
	/// The square card template, used for the logo and every colour tab.
	/// </summary>
	public GUI_MyGuild_FlagProp pic_logoItem;
	/// <summary>
	/// The tall card template, used for the pattern and border tabs.
	/// </summary>
	public GUI_MyGuild_FlagProp pic_logoItem_long;

	/// <summary>
	/// The cards of the current tab; every tab rebuild destroys and clears them.
	/// </summary>
	List<GUI_MyGuild_FlagProp> flagProps = new List<GUI_MyGuild_FlagProp>();

	/// <summary>
	/// Each byte is the chosen index for one banner layer; UpdateFlag and OnSave pack them in the
	/// order background colour, pattern, border, border colour, logo, logo colour.
	/// </summary>
	byte selectedLogo;
	byte selectedLogoColor;
	byte selectedBackgroundColor;
	byte selectedPattern;
	byte selectedBorder;
	byte selectedBorderColor;

	/// <summary>
	/// Columns always step CARD_SIZE; rows step CARD_SIZE for square cards and CARD_SIZE_LONG for
	/// tall cards.
	/// </summary>
	const float CARD_SIZE = 100;
	const float CARD_SIZE_LONG = 180;

	/// <summary>
	/// Shifts the marker half a unit along negative z from the card it highlights.
	/// </summary>
	readonly Vector3 Z_STEP = new Vector3(0, 0, -0.5f);
	/// <summary>
	/// Moves the marker far up out of the grid; it stays there when no card matches the stored
	/// selection.
	/// </summary>
	readonly Vector3 HIDE_POS = new Vector3(0, 10000, 0);

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);

		OnCloseAction = OnClose;

		// Without guild data the banner falls back to 0, so all six selections start at 0.
		flagData = User.Me.guildData != null ? User.Me.guildData.logo : 0;
		guildFlag.SetFlag(flagData);

		// GetBytes returns eight bytes in the machine's byte order; only indices 0 to 5 are read,
		// and 6 and 7 are ignored.
		byte[] flagBytes = System.BitConverter.GetBytes(flagData);

		selectedBackgroundColor = flagBytes[0];
		selectedPattern = flagBytes[1];
		selectedBorder = flagBytes[2];
		selectedBorderColor = flagBytes[3];
		selectedLogo = flagBytes[4];
		selectedLogoColor = flagBytes[5];

		gameObject.SetActive(true);
		// Input is turned off before the first grid is built; Update ignores taps until
		// inputEnabled becomes true again.
		inputEnabled = false;
		SetTab(0);

		yield return base.Show();
	}

	protected override void Update ()
	{
		base.Update ();

		// Only one tapped object is handled per frame. The tab numbers match the byte order:
		// background colour 0, pattern 1, border 2, border colour 3, logo 4, logo colour 5.
		if(GUI_2D.Instance.tappedObject != null && inputEnabled)
		{
			if(GUI_2D.Instance.tappedObject == btn_cancel)
			{
				GUI_2D.Instance.StartCoroutine(OnClose());
			}
			else if(GUI_2D.Instance.tappedObject == btn_save)
			{
				GUI_2D.Instance.StartCoroutine(OnSave());
			}
			else if(GUI_2D.Instance.tappedObject == tab_BackgroundColor.transform)
			{
				SetTab(0);
			}
			else if(GUI_2D.Instance.tappedObject == tab_Pattern.transform)
			{
				SetTab(1);
			}
			else if(GUI_2D.Instance.tappedObject == tab_Border.transform)
			{
				SetTab(2);
			}
			else if(GUI_2D.Instance.tappedObject == tab_BorderColor.transform)
			{
				SetTab(3);
			}
			else if(GUI_2D.Instance.tappedObject == tab_Logo.transform)
			{
				SetTab(4);
			}
			else if(GUI_2D.Instance.tappedObject == tab_LogoColor.transform)
			{
				SetTab(5);
			}
		}
	}

	public override void PrepareShowAnim ()
	{
		// HACK: set initial position of show anim to current position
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

	void OnLogoTapped(int idx, Vector3 pos)
	{
		// The cast keeps only the low 8 bits, so an index of 256 would be stored as 0.
		selectedLogo = (byte)idx;
		tr_selection.transform.position = pos + Z_STEP;

		UpdateFlag();
	}

	void CreateLogoPics()
	{
		// Five columns per row. Example: item 7 gives x = 2 and y = 1, so its local position is
		// (200, 150, 0.1).
		int row = 5;

		// delete old
		for(int i=flagProps.Count - 1; i >= 0; i--)
		{
			Destroy(flagProps[i].gameObject);
		}
		tr_selection.transform.position = HIDE_POS;

		flagProps.Clear();

		List<GuildFlagItemDatas> datas = GuildFlagItemDatas.GetFlagDatasByType(eItemID.guild_banner_logo);

		// The template is turned on while cloning so the clones start active, then turned off
		// again.
		pic_logoItem.gameObject.SetActive(true);
		for(int i=0; i<datas.Count; i++)
		{
			GUI_MyGuild_FlagProp prop = GameObject.Instantiate(pic_logoItem, scrollList.container) as GUI_MyGuild_FlagProp;
			int x = i % row;
			int y = i / row;
			prop.Set(datas[i], OnLogoTapped);
			prop.transform.localPosition = new Vector3(x * CARD_SIZE, 250 + y * -CARD_SIZE, 0.1f);
			flagProps.Add(prop);

			// clamp scroll position
			scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, (y+1) * CARD_SIZE - 400);

			// The marker goes to the card whose SpecialID equals the stored byte; if no card
			// matches, it stays at HIDE_POS.
			if(datas[i].SpecialID == selectedLogo)
			{
				tr_selection.transform.position = prop.transform.position + Z_STEP;
			}
		}
		pic_logoItem.gameObject.SetActive(false);
		// Setting parent keeps the marker's world position and makes it scroll with the cards. Its
		// scale is reset for square cards.
		tr_selection.transform.parent = scrollList.container;
		tr_selection.transform.localScale = Vector3.one;
	}

	void OnBackgroundColorTapped(int idx, Vector3 pos)
	{
		selectedBackgroundColor = (byte)idx;
		tr_selection.transform.position = pos + Z_STEP;

		UpdateFlag();
	}

	void CreateBackgroundColorPics()
	{
		int row = 5;

		// delete old
		for(int i=flagProps.Count - 1; i >= 0; i--)
		{
			Destroy(flagProps[i].gameObject);
		}
		tr_selection.transform.position = HIDE_POS;

		flagProps.Clear();

		List<GuildFlagItemDatas> datas = GuildFlagItemDatas.GetFlagDatasByType(eItemID.guild_banner_color);

		pic_logoItem.gameObject.SetActive(true);
		for(int i=0; i<datas.Count; i++)
		{
			GUI_MyGuild_FlagProp prop = GameObject.Instantiate(pic_logoItem, scrollList.container) as GUI_MyGuild_FlagProp;
			int x = i % row;
			int y = i / row;
			// Cards are laid out the same way as the logo grid, but their tap callback writes the
			// background colour byte.
			prop.Set(datas[i], OnBackgroundColorTapped);
			prop.transform.localPosition = new Vector3(x * CARD_SIZE, 250 + y * -CARD_SIZE, 0.1f);
			flagProps.Add(prop);

			// clamp scroll position
			scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, (y+1) * CARD_SIZE - 400);

			if(datas[i].SpecialID == selectedBackgroundColor)
			{
				tr_selection.transform.position = prop.transform.position + Z_STEP;
			}
		}
		pic_logoItem.gameObject.SetActive(false);
		tr_selection.transform.parent = scrollList.container;
		tr_selection.transform.localScale = Vector3.one;
	}

	void OnPatternTapped(int idx, Vector3 pos)
	{
		selectedPattern = (byte)idx;
		tr_selection.transform.position = pos + Z_STEP;

		UpdateFlag();
	}

	void CreatePatternPics()
	{
		int row = 5;

		// delete old
		for(int i=flagProps.Count - 1; i >= 0; i--)
		{
			Destroy(flagProps[i].gameObject);
		}
		tr_selection.transform.position = HIDE_POS;
		flagProps.Clear();

		List<GuildFlagItemDatas> datas = GuildFlagItemDatas.GetFlagDatasByType(eItemID.guild_banner_pattern);

		pic_logoItem_long.gameObject.SetActive(true);
		for(int i=0; i<datas.Count; i++)
		{
			GUI_MyGuild_FlagProp prop = GameObject.Instantiate(pic_logoItem_long, scrollList.container) as GUI_MyGuild_FlagProp;
			int x = i % row;
			int y = i / row;
			prop.Set(datas[i], OnPatternTapped);
			// Tall cards start at y = 200 and rows step 180. Example: item 6 gives x = 1 and y =
			// 1, so its local position is (100, 20, 0.1).
			prop.transform.localPosition = new Vector3(x * CARD_SIZE, 200 + y * -CARD_SIZE_LONG, 0.1f);

			// clamp scroll position
			scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, (y+1) * CARD_SIZE_LONG - 400);

			flagProps.Add(prop);

			if(datas[i].SpecialID == selectedPattern)
			{
				tr_selection.transform.position = prop.transform.position + Z_STEP;
			}
		}
		pic_logoItem_long.gameObject.SetActive(false);
		tr_selection.transform.parent = scrollList.container;
		// Doubles the marker's height to cover a tall card; the square tabs set it back to one.
		tr_selection.transform.localScale = new Vector3(1, 2, 1);
	}

	void OnBorderTapped(int idx, Vector3 pos)
	{
		selectedBorder = (byte)idx;
		// Places the highlight on the tapped card's position.
		tr_selection.transform.position = pos + Z_STEP;

		UpdateFlag();
	}

	void CreateBorderPics()
	{
		int row = 5;
	
		// delete old
		for(int i=flagProps.Count - 1; i >= 0; i--)
		{
			Destroy(flagProps[i].gameObject);
		}
		tr_selection.transform.position = HIDE_POS;
		flagProps.Clear();

		// Borders use the tall template, so their spacing and marker scale match the pattern tab.
		List<GuildFlagItemDatas> datas = GuildFlagItemDatas.GetFlagDatasByType(eItemID.guild_banner_frame);

		pic_logoItem_long.gameObject.SetActive(true);
		for(int i=0; i<datas.Count; i++)
		{
			GUI_MyGuild_FlagProp prop = GameObject.Instantiate(pic_logoItem_long, scrollList.container) as GUI_MyGuild_FlagProp;
			int x = i % row;
			int y = i / row;
			prop.Set(datas[i], OnBorderTapped);
			prop.transform.localPosition = new Vector3(x * CARD_SIZE, 200 + y * -CARD_SIZE_LONG, 0.1f);

			// clamp scroll position
			scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, (y+1) * CARD_SIZE_LONG - 400);

			flagProps.Add(prop);

			if(datas[i].SpecialID == selectedBorder)
			{
				tr_selection.transform.position = prop.transform.position + Z_STEP;
			}
		}
		pic_logoItem_long.gameObject.SetActive(false);
		tr_selection.transform.parent = scrollList.container;
		tr_selection.transform.localScale = new Vector3(1, 2, 1);
	}

	void OnBorderColorTapped(int idx, Vector3 pos)
	{
		selectedBorderColor = (byte)idx;
		tr_selection.transform.position = pos + Z_STEP;

		UpdateFlag();
	}

	void CreateBorderColorPics()
	{
		int row = 5;
	
		// delete old
		for(int i=flagProps.Count - 1; i >= 0; i--)
		{
			Destroy(flagProps[i].gameObject);
		}
		tr_selection.transform.position = HIDE_POS;
		flagProps.Clear();

		// The border colour tab is a square grid like the logo tab, filled from the frame colour
		// item type.
		List<GuildFlagItemDatas> datas = GuildFlagItemDatas.GetFlagDatasByType(eItemID.guild_banner_frame_color);

		pic_logoItem.gameObject.SetActive(true);
		for(int i=0; i<datas.Count; i++)
		{
			GUI_MyGuild_FlagProp prop = GameObject.Instantiate(pic_logoItem, scrollList.container) as GUI_MyGuild_FlagProp;
			int x = i % row;
			int y = i / row;
			prop.Set(datas[i], OnBorderColorTapped);
			prop.transform.localPosition = new Vector3(x * CARD_SIZE, 250 + y * -CARD_SIZE, 0.1f);
			flagProps.Add(prop);

			// clamp scroll position
			scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, (y+1) * CARD_SIZE - 400);

			if(datas[i].SpecialID == selectedBorderColor)
			{
				tr_selection.transform.position = prop.transform.position + Z_STEP;
			}
		}
		pic_logoItem.gameObject.SetActive(false);
		tr_selection.transform.parent = scrollList.container;
		tr_selection.transform.localScale = Vector3.one;
	}

	void OnLogoColorTapped(int idx, Vector3 pos)
	{
		selectedLogoColor = (byte)idx;
		tr_selection.transform.position = pos + Z_STEP;

		UpdateFlag();
	}

	void CreateLogoColorPics()
	{
		int row = 5;
	
		// delete old
		for(int i=flagProps.Count - 1; i >= 0; i--)
		{
			Destroy(flagProps[i].gameObject);
		}
		tr_selection.transform.position = HIDE_POS;
		flagProps.Clear();

		// The logo colour tab is filled from the logo colour item type, and its selection is
		// written to byte 5.
		List<GuildFlagItemDatas> datas = GuildFlagItemDatas.GetFlagDatasByType(eItemID.guild_banner_logo_color);

		pic_logoItem.gameObject.SetActive(true);
		for(int i=0; i<datas.Count; i++)
		{
			GUI_MyGuild_FlagProp prop = GameObject.Instantiate(pic_logoItem, scrollList.container) as GUI_MyGuild_FlagProp;
			int x = i % row;
			int y = i / row;
			prop.Set(datas[i], OnLogoColorTapped);
			prop.transform.localPosition = new Vector3(x * CARD_SIZE, 250 + y * -CARD_SIZE, 0.1f);
			flagProps.Add(prop);

			// clamp scroll position
			scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, (y+1) * CARD_SIZE - 400);

			if(datas[i].SpecialID == selectedLogoColor)
			{
				tr_selection.transform.position = prop.transform.position + Z_STEP;
			}
		}
		pic_logoItem.gameObject.SetActive(false);
		tr_selection.transform.parent = scrollList.container;
		tr_selection.transform.localScale = Vector3.one;
	}

	void SetTab(int index)
	{
		// Both templates are hidden before a rebuild; each Create method turns on only the
		// template it clones and hides it again afterwards.
		pic_logoItem.gameObject.SetActive(false);
		pic_logoItem_long.gameObject.SetActive(false);

		// Only the tab whose number equals index shows its selected state.
		tab_BackgroundColor.goSelected.SetActive(index == 0);
		tab_Pattern.goSelected.SetActive(index == 1);
		tab_Border.goSelected.SetActive(index == 2);
		tab_BorderColor.goSelected.SetActive(index == 3);
		tab_Logo.goSelected.SetActive(index == 4);
		tab_LogoColor.goSelected.SetActive(index == 5);

		selectedTab = index;

		switch(selectedTab)
		{
		case 0:
		{
			CreateBackgroundColorPics();
			break;
		}
		case 1:
		{
			CreatePatternPics();
			break;
		}
		case 2:
		{
			CreateBorderPics();
			break;
		}
		case 3:
		{
			CreateBorderColorPics();
			break;
		}
		case 4:
		{
			CreateLogoPics();
			break;
		}
		case 5:
		{
			CreateLogoColorPics();
			break;
		}
		}
	}

	void UpdateFlag()
	{
		// Packs the bytes in the same order as OnSave, but only for the preview; nothing is stored
		// until Save is tapped.
		long data = GuildFlag.PackDatasToLong(selectedBackgroundColor,
			selectedPattern,
			selectedBorder,
			selectedBorderColor,
			selectedLogo,
			selectedLogoColor);

		guildFlag.SetFlag(data);
	}

	IEnumerator OnClose()
	{
		// Turning input off first means a second tap during the close animation does nothing.
		if(inputEnabled)
		{
			inputEnabled = false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
			yield return GUI_2D.Instance.CloseIE(this);
		}
	}

	IEnumerator OnSave()
	{
		if(inputEnabled)
		{
			flagData = GuildFlag.PackDatasToLong(selectedBackgroundColor,
				selectedPattern,
				selectedBorder,
				selectedBorderColor,
				selectedLogo,
				selectedLogoColor);

			// The new value is written to the local guild data at once, and the UpdateBanner
			// request is not waited on before the popup closes.
			User.Me.guildData.logo = flagData;

			GuildManager.UpdateBanner(User.Me.guildData.id, flagData);

			// Turning input off stops a repeated save or cancel while the popup is closing.
			inputEnabled = false;

			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

			// close
			yield return GUI_2D.Instance.CloseIE(this);
		}
	}
}
