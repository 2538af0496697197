/*
 * Card showing one guild's stats, region and flag, with a join button. Init stores the guild,
 * hides the button and fills every label. Only then does it turn input on, so Update never acts
 * before a guild is set. Tapping join sends a membership request after the unlock check and hides
 * the button.
 */
using UnityEngine;
using Beldavo;

public class GUI_Guild_InfoCard : MonoBehaviour
{
	#region CONST

	#endregion CONST

	#region DELEGATES

	#endregion DELEGATES

	#region VARS

	public TextMesh lbl_guildName;
	public TextMesh lbl_prestige;
	public TextMesh lbl_members;
	public TextMesh lbl_warsWon;
	public TextMesh lbl_totalWars;
	public TextMesh lbl_frequency;
	public ZZSprite zzs_regionFlag;
	public TextMesh lbl_regionName;
	public TextMesh lbl_info;
    public Transform btn_join;

    public GuildFlag guildFlag;
    
    private Guild guild;
    private Vector3 v_original_badges_pos;

    private bool inputEnabled;

	#endregion VARS

	#region PROPERTIES

	#endregion PROPERTIES

	#region FUNCTIONS

	public void Init(Guild guild)
	{
        this.guild = guild;

        btn_join.gameObject.SetActive(false);

        RefreshContent();

        inputEnabled = true;
    }

	private void RefreshContent()
	{
		int playerPrestige = User.Me.Inventory.Get(eItemID.prestigePoint);

        // Join shows only when guilds are unlocked, the player has no guild, has not applied here,
        // meets the minimum prestige and a seat is free. With 20 of 20 members it stays hidden.
        btn_join.gameObject.SetActive(User.Me.IsGuildUnlocked() && !User.IsInGuild && !guild.hasMyApplication() && playerPrestige >= guild.minPrestige && guild.memberLimit > guild.membersCount);

        lbl_guildName.SetText(guild.name);
        lbl_prestige.SetText(Util.FormatCash((int)guild.prestige));
        lbl_members.SetText(guild.membersCount + "/" + guild.memberLimit);
        lbl_info.SetText(guild.description);

        lbl_warsWon.SetText(guild.warsWon.ToString());
        lbl_totalWars.SetText(guild.totalWars.ToString());

        lbl_frequency.SetText(guild.GetWarFrequencyString());

        ZZSpriteData.eZZSprite regionFlag = CountryDatas.GetCountryFlag(guild.region);
        zzs_regionFlag.Set(regionFlag);
        lbl_regionName.SetText(CountryDatas.GetCountryName(regionFlag));

        guildFlag.SetFlag(guild.logo);
    }

	protected void Update()
	{
		if (inputEnabled && GUI_2D.Instance.tappedObject != null)
		{
			if (GUI_2D.Instance.tappedObject == btn_join)
			{
				OnJoin();
			}
		}
	}

	private void OnJoin()
	{
		if (inputEnabled)
		{
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

			if (!GUI_2D.Instance.CheckGuildUnlock())
			{
				return;
			}

			GuildManager.RequestGuildMembership(guild.id);

            // The card does not show the button again until Init runs.
            btn_join.gameObject.SetActive(false);

        }
    }

	#endregion FUNCTIONS

	#region CORUTINES

	#endregion CORUTINES
}
