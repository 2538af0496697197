/*
 * Shows one guild as a row in a list. Init stores the guild and its rank, then fills every label
 * and indicator once. Update polls the shared GUI_2D tap each frame; a tap on the info button
 * plays a click, shows the validating overlay and requests the guild's data from GuildManager. The
 * success callback then replaces the overlay with the guild info popup for the guild that was
 * returned.
 */
using UnityEngine;
using System.Collections;

public class GUI_GuildInfoRow : MonoBehaviour
{
    public TextMesh lbl_guildName;
    public TextMesh lbl_guildTag;
    public TextMesh lbl_userCount;
    public TextMesh lbl_prestige;
    public Transform btn_info;
    public ZZSprite zzs_regionFlag;
    public GameObject go_myGuild;

    [Header("Rank")]
    public TextMesh lbl_rank;
    public GameObject[] go_backgrounds;

    /// <summary>
    /// Set only by Init and read by InitLabels and OnInfo, so Init must run before the row is drawn
    /// or tapped.
    /// </summary>
    Guild guild;
    int dbg_rank;

    public void Init(Guild guild, int rank = 0)
    {
        this.guild = guild;

        dbg_rank = rank;

		InitLabels();
    }

    public void Update()
    {
		if (GUI_2D.Instance.tappedObject != null) {
			if (GUI_2D.Instance.tappedObject == btn_info) {
                GUI_2D.Instance.StartCoroutine(OnInfo());
            }
        }
    }
	
	void InitLabels()
	{
		lbl_guildName.SetText(guild.name);
		// The abbreviation is wrapped in brackets, so "ABC" shows as "[ABC]"; a null or empty
		// abbreviation shows nothing rather than "[]".
		lbl_guildTag.SetText(string.IsNullOrEmpty(guild.abbrev) ? string.Empty : "[" + guild.abbrev + "]");
		lbl_prestige.SetText(Util.FormatCash((int)guild.prestige));
        lbl_userCount.SetText(guild.membersCount + "/" + guild.memberLimit);

		zzs_regionFlag.Set(CountryDatas.GetCountryFlag(guild.region));

        if (lbl_rank != null)
        {
            lbl_rank.SetText(Util.FormatCash(dbg_rank) + ".");
        }

        if (go_backgrounds != null)
        {
            for (int i = 0; i < go_backgrounds.Length; i++)
            {
                // The rank is 1-based and the array is 0-based, so rank 1 lights only index 0, and
                // the default rank 0 lights none.
                go_backgrounds[i].SetActive(i + 1 == dbg_rank);

            }
        }

        if (go_myGuild != null)
        {
            // Marks the row of the guild the local user belongs to; a user with no guild data
            // never matches.
            go_myGuild.SetActive(User.Me.guildData != null && User.Me.guildData.id == guild.id);
        }
    }

    IEnumerator OnInfo()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

        yield return GUI_2D.Instance.ShowIE<GUI_Validating>();

        GuildManager.GetGuildData(guild.id, true, onSuccess: OnGuildInfoSuccess);
    }

    IEnumerator OnGuildInfoSuccess(params object[] p)
    {
        Guild guild = (Guild)p[0];

        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        yield return GUI_2D.Instance.ShowIE<GUI_Guild_InfoPopup>(guild);
    }
}
