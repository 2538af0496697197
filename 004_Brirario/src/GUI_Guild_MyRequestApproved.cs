/*
 * Popup telling the player that a guild request was approved, with a close button and a button to
 * open the player's guild view. Show accepts either a Guild, which sets the name and is kept for
 * analytics, or a plain string used only as the name. After the base show, it logs a joined event
 * whenever the guild field is set. It then stays alive while isShown holds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Guild_MyRequestApproved : GUI_Base
{
	#region CONST

	#endregion CONST

	#region DELEGATES

	#endregion DELEGATES

	#region VARS

	public Transform btn_close;
	public GameObject go_anim;
	public TextMesh lbl_guildName;
    public Transform btn_guildInfo;

	public GuildFlag guildFlag;

	private Guild guild;

    #endregion VARS

    #region PROPERTIES

    #endregion PROPERTIES

    #region FUNCTIONS

    public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);

		gameObject.SetActive(true);
        
        OnCloseAction = OnClose;
        inputEnabled = false;
        
        // A missing or null first value leaves the name label unchanged.
        if (values.Length > 0 && values[0] != null)
        {
            if (values[0] is Guild)
            {
                guild = (Guild)values[0];
			
            	if (guild != null)
                	lbl_guildName.SetText(guild.name);
			} else if (values[0] is string) {
				lbl_guildName.SetText(values[0] as string);
			}
		}

        yield return base.Show();

		// The event fires only after base.Show has finished, and only when the guild field holds a
		// value.
		if (guild != null)
		{
			Dictionary<string, object> analyticsEventData = new Dictionary<string, object>();
			analyticsEventData.Add("UserID", User.ID);
			analyticsEventData.Add("GuildID", guild.id);
			analyticsEventData.Add("Playcount", User.Me.PlayCount);
			analyticsEventData.Add("Prestige", User.Me.Inventory.Get(eItemID.prestigePoint));
			Dictionary<string, object> data = analyticsEventData;
			PluginManager.analytics.TrackEvent(eEvent.GW_Joined, data);
		}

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
			} else if (GUI_2D.Instance.tappedObject == btn_guildInfo)
			{
				GUI_2D.Instance.StartCoroutine(OnGuildInfo());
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
			inputEnabled = false;

			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
			
			yield return GUI_2D.Instance.CloseIE(this);
		}
	}

	private IEnumerator OnGuildInfo()
	{
        if (inputEnabled)
        {
            // Input goes off first, so one tap cannot start the close twice.
            inputEnabled = false;

			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            
            // The popup closes fully before the guild view opens. An existing GUI_MyGuild just
            // switches to its info page; otherwise a new show is started on GUI_2D.
            yield return GUI_2D.Instance.CloseIE(this);

			GUI_MyGuild mg = GUI_2D.Instance.Get<GUI_MyGuild>();
			if (mg != null) {
				mg.ShowInfoPage();
			} else {
				GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_MyGuild>());
			}
        }
	}

	#endregion FUNCTIONS

	#region CORUTINES

	#endregion CORUTINES
}
