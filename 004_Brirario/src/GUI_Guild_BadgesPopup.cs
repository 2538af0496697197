/*
 * Popup listing every badge of one guild in a scrolling grid ten columns wide. Show takes the
 * Guild as its first value and builds the grid through RefreshContent and RefreshGuildBadges. With
 * no value, it clears the title and hides the grid instead. It then plays the base show and keeps
 * its coroutine alive while isShown holds. Update handles only the close button, through the same
 * OnClose guard that OnCloseAction uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Beldavo;

public class GUI_Guild_BadgesPopup : GUI_Base
{
	#region CONST

	private const float ROW_HEIGHT = 100;
    
	#endregion CONST

	#region DELEGATES

	#endregion DELEGATES

	#region VARS

	public Transform btn_close;
	public GameObject go_anim;
    public TextMesh lbl_title;
    public GUI_ScrollList_Simple scrollList;

    [Header("Guild Badges")]
    public GameObject go_badges;
    public GUI_ItemDisplaySlot pGuildBadgesSlot;

    private Guild				guild;
    private List<DGuildBadge>	guildBadges;
	private List<GUI_ItemDisplaySlot> guild_badges = new List<GUI_ItemDisplaySlot>();

	private Vector3 v_original_badges_pos;

	#endregion VARS

	#region PROPERTIES

	#endregion PROPERTIES

	#region FUNCTIONS

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);

		gameObject.SetActive(true);
		
		OnCloseAction = OnClose;
		// While this is false, Update and OnClose ignore taps.
		inputEnabled = false;

		v_original_badges_pos = go_badges.transform.localPosition;

		if (values.Length > 0)
		{
			this.guild = (Guild)values[0];

			RefreshContent();
		}
		else
		{
			Clear();
		}

        yield return base.Show();
		// The coroutine does not end until isShown turns false, so anything yielding on Show waits
		// until the popup is hidden.
		while (isShown)
		{
			yield return 0;
		}
	}
    
	protected override void Update()
	{
		base.Update();

		if (inputEnabled && GUI_2D.Instance.tappedObject != null)
		{
			if (GUI_2D.Instance.tappedObject == btn_close)
			{
				GUI_2D.Instance.StartCoroutine(OnClose());
			}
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
			// Clearing the flag first turns a second close tap, or an OnCloseAction call during
			// the hide animation, into a no-op.
			inputEnabled = false;

			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

			yield return GUI_2D.Instance.CloseIE(this);
		}
	}
	
	private void RefreshContent()
	{
		int playerPrestige = User.Me.Inventory.Get(eItemID.prestigePoint);

        lbl_title.SetText(guild.name);

        // A guild without an inventory yields null, which hides the grid; RefreshGuildBadges then
        // builds no slots.
        guildBadges = guild != null && guild.Inventory != null ? guild.Inventory.GetGuildBadges() : null;

        go_badges.SetActive(guildBadges != null);

        RefreshGuildBadges();
	}

    private void RefreshGuildBadges()
    {
        // Slots from an earlier Show are destroyed first, so reopening the popup for another guild
        // does not stack them.
        for (int i = 0; i < guild_badges.Count; i++)
        {
            Destroy(guild_badges[i].gameObject);
        }

        guild_badges.Clear();
        // The template is active while it is cloned so that each copy starts active. It is hidden
        // again once the loop ends.
        pGuildBadgesSlot.gameObject.SetActive(true);

        int itemIni = 0;		
        
        if (guildBadges != null)
        {
            foreach (DGuildBadge deco in guildBadges)
            {
                DGuildBadge pItem = deco;
                
                if (pItem != null)
                {
                    GUI_ItemDisplaySlot itemSlot  = Instantiate<GUI_ItemDisplaySlot>(pGuildBadgesSlot, go_badges.transform);
                    itemSlot.SetItem(pItem, 0);
                    Vector3 localPos = pGuildBadgesSlot.transform.localPosition;
                    // Ten badges per row: badge 13 goes to row 13 / 10 = 1, which moves it down
                    // 100. Its column is 13 % 10 = 3, at x = -440 + 97 * 3 = -149. Null entries
                    // are skipped and take no position.
                    localPos.y -= (itemIni / 10) * ROW_HEIGHT;
                    localPos.x  = -440 + (97 * (itemIni % 10));
                    
                    itemSlot.transform.localPosition = localPos;

                    guild_badges.Add(itemSlot);

                    ++itemIni;
                }
            }
        }

        pGuildBadgesSlot.gameObject.SetActive(false);

        // Scroll range covers the rows past the visible area; 35 badges give 4 rows (the last
        // partial), 400 - 560 is negative, so the minimum wins.
        scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, (float)((itemIni + 9) / 10) * ROW_HEIGHT - 560);
		scrollList.SetScrollPositionY(0);
    }

	private void Clear()
	{
        lbl_title.SetText(string.Empty);
        
        go_badges.SetActive(false);
    }

	#endregion FUNCTIONS

	#region CORUTINES

	#endregion CORUTINES
}
