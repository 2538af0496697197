/*
 * Fills one row of a guild war report and opens the opposing guild's info when its button is
 * tapped. Refresh places the viewer's guild in the first label slot and the opponent in the
 * second, whatever order the entry stores them in, and marks the winner with a tint and an icon.
 * The info button shows a validating popup, requests the opponent's guild data, and the callback
 * closes that popup before showing the guild info.
 */
using UnityEngine;
using System.Collections;

public class GUI_WarReportRow : MonoBehaviour
{
    public TextMesh lbl_date;
    public TextMesh lbl_guild1_name;
    public TextMesh lbl_guild1_warPoints;
    public TextMesh lbl_guild2_name;
    public TextMesh lbl_guild2_warPoints;
    public Transform btn_info;
    public GameObject go_guild1_won;
    public GameObject go_guild2_won;

    private GuildWarEvent_WarReportEntry wrEntry;
    /// <summary>
    /// Winners' war points use a warm tint, losers' plain white.
    /// </summary>
    private readonly Color32 colorWin = new Color32(255, 228, 167, 255);
    private readonly Color32 colorLose = new Color32(255, 255, 255, 255);


    public void Init(GuildWarEvent_WarReportEntry wrEntry)
    {
        this.wrEntry = wrEntry;


        Refresh();
    }

    public void Update()
    {
        // Buttons
        if (GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.tappedObject == btn_info)
        {
            GUI_2D.Instance.StartCoroutine(OnInfo());
        }
    }

    private void Refresh()
    {
        lbl_date.SetText(wrEntry.Date.ToLocalTime().ToString());
        // If the viewer's guild is Guild1 the fields go across directly; in every other case
        // Guild2 is treated as the viewer's guild.
        if (User.Me.GuildID == wrEntry.Guild1_ID)
        {
            SetMyGuildInfo(wrEntry.Guild1_Tag, wrEntry.Guild1_Name, wrEntry.Guild1_WarPoints, wrEntry.Guild1_ID == wrEntry.WinnerID);
            SetOpponentGuildInfo(wrEntry.Guild2_Tag, wrEntry.Guild2_Name, wrEntry.Guild2_WarPoints, wrEntry.Guild2_ID == wrEntry.WinnerID);
        }
        else
        {
            SetMyGuildInfo(wrEntry.Guild2_Tag, wrEntry.Guild2_Name, wrEntry.Guild2_WarPoints, wrEntry.Guild2_ID == wrEntry.WinnerID);
            SetOpponentGuildInfo(wrEntry.Guild1_Tag, wrEntry.Guild1_Name, wrEntry.Guild1_WarPoints, wrEntry.Guild1_ID == wrEntry.WinnerID);
        }
    }

    private void SetMyGuildInfo(string tag, string name, long points, bool won)
    {
        // A missing tag shows the bare name; otherwise "[TAG] Name".
        lbl_guild1_name.SetText(string.IsNullOrEmpty(tag) ? name : "[" + tag + "] " + name);
        lbl_guild1_warPoints.color = won ? colorWin : colorLose;
        lbl_guild1_warPoints.SetText(Util.FormatCash(points));
        go_guild1_won.SetActive(won);
    }

    private void SetOpponentGuildInfo(string tag, string name, long points, bool won)
    {
        lbl_guild2_name.SetText(string.IsNullOrEmpty(tag) ? name : "[" + tag + "] " + name);
        lbl_guild2_warPoints.color = won ? colorWin : colorLose;
        lbl_guild2_warPoints.SetText(Util.FormatCash(points));
        go_guild2_won.SetActive(won);
    }

    private IEnumerator OnInfo()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

        yield return GUI_2D.Instance.ShowIE<GUI_Validating>();

        // The request targets whichever guild is not the viewer's, with the same Guild1 check that
        // Refresh uses.
        if (wrEntry.Guild1_ID == User.Me.GuildID)
            GuildManager.GetGuildData(wrEntry.Guild2_ID, true, true, false, OnGuildInfoSuccess);
        else
            GuildManager.GetGuildData(wrEntry.Guild1_ID, true, true, false, OnGuildInfoSuccess);
    }

    private IEnumerator OnGuildInfoSuccess(params object[] p)
    {
        // The first callback value is taken to be the fetched Guild.
        Guild pGuild = (Guild)p[0];

        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        yield return GUI_2D.Instance.ShowIE<GUI_Guild_InfoPopup>(new object[] { pGuild });
    }
}
