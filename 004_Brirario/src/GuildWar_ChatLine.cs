/*
 * Renders one guild chat message. Init stores the message and lays out the labels: it colours the
 * sender by guild side, formats the text by message type, optionally cuts it to one line and
 * breaks over-long words, then scales the background and Height to the rendered line count. Clear
 * and ClearEmoji reset a pooled line, and UpdateTime refreshes the elapsed time.
 */
using System;
using System.Text;
using UnityEngine;

public class GuildWar_ChatLine : MonoBehaviour
{
    /// <summary>
    /// The longest run of non-delimiter characters left unbroken before SplitLongWords cuts it.
    /// </summary>
    public const int MAX_WORD_LENGTH = 64;

    public TextMesh lbl_date;
    public TextMesh lbl_message;
    public TextMesh lbl_userName;

    public Transform bgScaler;

    public float Height { get; protected set; }

    private ChatMessage message;
    private bool colored = false;
    private bool isSingleLine = false;

    private static int BASE_HEIGHT = 45;
    private static float BG_LINE_SCALE = 0.75f;
    private static char[] delimiterChars = { ' ', '\t', '\n' };

    public virtual void Init(ChatMessage message, bool colored = false, bool isSingleLine = false)
    {
        this.message = message;

        this.colored = colored;
        this.isSingleLine = isSingleLine;

        InitLabels();
    }

    private void InitLabels()
    {
        if (lbl_date != null)
        {
            UpdateTime(ServerCommunication.Instance.GetServerTime());
        }

        int type = 0;

        // Colouring needs the flag, a positive guild ID and at least two guilds in the current
        // war. Members of the first guild get the left colour and members of the second get the
        // right; any other guild leaves the colour unchanged.
        if (colored && message.guildID > 0
            && GuildWarManager.Instance.actualGuildWar_guildInfos != null
            && GuildWarManager.Instance.actualGuildWar_guildInfos.Count > 1)
        {
            if (message.guildID == GuildWarManager.Instance.actualGuildWar_guildInfos[0].GuildID)
            {
                lbl_userName.color = GuildWarManager.leftColor;
            }

            if (message.guildID == GuildWarManager.Instance.actualGuildWar_guildInfos[1].GuildID)
            {
                lbl_userName.color = GuildWarManager.rightColor;
            }
        }

        switch (message.type)
        {
            case eChatMessageType.battleLost:
                ShowMessage(message.userName, message.message);
                type = 2;
                break;
            //won battle
            case eChatMessageType.battleWon:
                ShowMessage(message.userName, message.message);
                type = 1;
                break;
            case eChatMessageType.memberDemote:
                ShowMessage(message.userName, string.Format("{0} has been demoted", message.message));
                type = 2;
                break;
            case eChatMessageType.memberJoin:
                ShowMessage(message.userName, string.Format("{0} has joined the guild", message.message));
                type = 1;
                break;
            case eChatMessageType.memberKick:
                ShowMessage(message.userName, string.Format("{0} has been kicked", message.message));
                type = 2;
                break;
            case eChatMessageType.memberLeave:
                ShowMessage(message.userName, string.Format("{0} has left the guild", message.message));
                type = 2;
                break;
            case eChatMessageType.memberPromote:
                ShowMessage(message.userName, string.Format("{0} has been promoted", message.message));
                type = 1;
                break;
            case eChatMessageType.normal:
                ShowMessage(message.userName, message.message);
                type = 0;
                break;
            // Token requests and sent tokens call no ShowMessage, so the labels are not set here.
            case eChatMessageType.tokenRequest:
                //do nothing
                break;
            case eChatMessageType.tokenSent:
                type = 1;
                break;
            default:
                ShowMessage(message.userName, message.message);
                type = 0;
                break;
        }



        // Worked example: 3 lines give a background y scale of 2.25 and a Height of 45 × 2.25 =
        // 101.25. One line leaves the scale alone, and Height is 45 because 0.75 is raised to 1.
        int lineCount = lbl_message.GetLineCount();
        if (lineCount > 1)
        {
            bgScaler.localScale = new Vector3(1f, lineCount * BG_LINE_SCALE, 1f);
        }

        Height = BASE_HEIGHT * Mathf.Max(1f, (lineCount * BG_LINE_SCALE));
    }

    private void ShowMessage(string name, string msg)
    {
        lbl_userName.SetText(name);

        // One line effect
        if (isSingleLine)
        {
            // The cut falls at the first newline or at character 42, whichever comes first. A
            // 50-character line becomes its first 42 characters plus "...", and "hi\nthere"
            // becomes "hi...".
            int newLineIndex = msg.IndexOf('\n');
            int cutIndex = Mathf.Min(newLineIndex < 0 ? msg.Length : newLineIndex, 42);
            if (msg.Length > cutIndex)
            {
                msg = msg.Substring(0, cutIndex) + "...";
            }
        }

        msg = SplitLongWords(msg);
        Emoji.Get.SetUITextThatHasEmoji(lbl_message, msg);
    }

    // Clear this object so it doesn't look weird when reusing it via pooling.
    public void Clear()
    {
        lbl_userName.SetText(string.Empty);
        lbl_message.SetText(string.Empty);
        ClearEmoji();
    }

    public void UpdateTime(DateTime now)
    {
        // Without a date label, refreshes are ignored; without a message, the time text is empty.
        if (lbl_date == null)
        {
            return;
        }

        string newText = string.Empty;
        if (message != null)
        {
            newText = Util.GetTimeAgoString(message.date, now);
        }

        lbl_date.SetText(newText);
    }

    /// <summary>
    /// Returns the input untouched unless some word exceeds MAX_WORD_LENGTH. Otherwise it rebuilds
    /// the whole string, replacing every tab and newline with a space and adding a trailing space.
    /// </summary>
    private string SplitLongWords(string s)
    {
        string result = s;

        var split = s.Split(delimiterChars);
        for (int i = 0; i < split.Length; ++i)
        {
            if (split[i].Length > MAX_WORD_LENGTH)
            {
                var sb = new StringBuilder(s.Length + 4);
                for (int j = 0; j < split.Length; ++j)
                {
                    // Emits the first 64 characters, keeps the rest in place and steps j back so
                    // the remainder is handled again. For example, a 150-character word becomes
                    // pieces of 64, 64 and 22 characters, each followed by a space.
                    if (split[j].Length > MAX_WORD_LENGTH)
                    {
                        sb.Append(split[j].Substring(0, MAX_WORD_LENGTH));
                        split[j] = split[j].Substring(MAX_WORD_LENGTH);
                        --j;
                    }
                    else {
                        sb.Append(split[j]);
                    }
                    sb.Append(" ");
                }
                result = sb.ToString();
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Destroys every child of the message label except those named Outline and Shadow, walking the
    /// indices from the end.
    /// </summary>
    private void ClearEmoji()
    {
        GameObject go = null;
        for (int i = lbl_message.transform.childCount - 1; i >= 0; --i)
        {
            go = lbl_message.transform.GetChild(i).gameObject;
            if (go != null && go.name != "Outline" && go.name != "Shadow")
                GameObject.Destroy(go);
        }
    }
}
