/*
 * Draws one chat message as a row in a chat list. Init stores the message, and InitLabels picks
 * the text and one of three backgrounds by message type. It then stretches the background to the
 * label's line count and sets Height, which tells the caller how much space the row needs.
 * Token-sent and donate messages carry delimited payloads that are parsed here, and SplitLongWords
 * breaks very long words so the label can wrap. UpdateTime can be called again later to refresh
 * the "time ago" text.
 */
using System;
using System.Text;
using UnityEngine;

public class GUI_ChatLine: MonoBehaviour
{
	public const int  MAX_WORD_LENGTH = 64;
	/// <summary>
	/// 45 is the height of a one-line row, and each extra line adds 0.75 of that through
	/// BG_LINE_SCALE.
	/// </summary>
	private	static int  BASE_HEIGHT   = 45;
	private	static float BG_LINE_SCALE = 0.75f;

	public TextMesh  lbl_date;
	public TextMesh  lbl_message;
	public TextMesh  lbl_userName;
	public Transform bgScaler;

	public GameObject goSystemGood;
	public GameObject goSystemBad;
	public GameObject goUserMessage;

	static char[] delimiterChars = { ' ', '\t', '\n' };

	private ChatMessage message;

	public float Height { get; protected set; }

	public virtual void Init(ChatMessage message, bool showGuildTag = false)
	{
		this.message = message;
		InitLabels();
	}

	private void InitLabels()
	{
		UpdateTime(ServerCommunication.Instance.GetServerTime());
		
		// 0 selects the user background, 1 the good system background and 2 the bad one.
		int bgType = 0;

		switch(message.type)
		{
			case eChatMessageType.battleLost:
				ShowMessage(message.userName, message.message);
				bgType = 2;
				break;
			case eChatMessageType.battleWon:
				ShowMessage(message.userName, message.message);
				bgType = 1;
				break;
			case eChatMessageType.memberDemote:
				ShowMessage(message.userName, message.message + " has been demoted");
				bgType = 2;
				break;
			case eChatMessageType.memberJoin:
				ShowMessage(message.userName, message.message + " has joined the guild");
				bgType = 1;
				break;
			case eChatMessageType.memberKick:
				ShowMessage(message.userName, message.message + " has been kicked");
				bgType = 2;
				break;
			case eChatMessageType.memberLeave:
				ShowMessage(message.userName, message.message + " has left the guild");
				bgType = 2;
				break;
			case eChatMessageType.memberPromote:
				ShowMessage(message.userName, message.message + " has been promoted");
				bgType = 1;
				break;
			case eChatMessageType.normal:
				ShowMessage(message.userName, message.message);
				bgType = 0;
				break;
			
			// A token request sets no text and keeps bgType 0, so it shows the user-message
			// background.
			case eChatMessageType.tokenRequest:
				break;

			case eChatMessageType.tokenSent:
				ShowTokenSentMessage();
				bgType = 1;
				break;

			case eChatMessageType.donate:
				ShowDonateMessage();
				bgType = 1;
				break;
		}

		int lines = lbl_message.GetLineCount();

		// For example, 3 lines scale the background to 2.25 and give a Height of 45 × 2.25 =
		// 101.25. A single line leaves the scale as it is and gives a Height of 45.
		if (lines > 1)
		{
			bgScaler.localScale = new Vector3(1, lines * BG_LINE_SCALE, 1);
		}

		Height = BASE_HEIGHT * Mathf.Max(1f, lines * BG_LINE_SCALE);

		goUserMessage.SetActive(bgType == 0);
		goSystemGood .SetActive(bgType == 1);
		goSystemBad  .SetActive(bgType == 2);
	}
	
	private void ShowMessage(string name, string msg)
	{
		lbl_userName.SetText(name, eFont.Font1);

		msg = SplitLongWords(msg);

		// The label is cleared before the emoji helper writes the message into it.
		lbl_message.SetText(string.Empty, eFont.Font1);
		Emoji.Get.SetUITextThatHasEmoji(lbl_message, msg);
	}
	
	private void ShowTokenSentMessage()
	{
		if(message.type == eChatMessageType.tokenSent)
		{
			// The payload is separated by ';'. Field 0 is the recipient shown in the text, field 2
			// is the item ID and field 3 is the count.
			string[] vals = message.message.Split(';');
			
			int itemID  = 0;
			int amount  = 0;
			int itemAmt = GameDatas.GUILD_DONATE_AMOUNT;
			
			int.TryParse(vals[1], out amount);
			int.TryParse(vals[2], out itemID);
			int.TryParse(vals[3], out itemAmt);
			
			eItemID id         = (eItemID)itemID;
			string  itemstring = new DItem(id).Name;
			
			ShowMessage("SYSTEM", string.Format("{0} sent x{1} {2} to {3}", message.userName, itemAmt, itemstring, vals[0]));
		}
	}

	private void ShowDonateMessage()
	{
		if (message.type == eChatMessageType.donate)
		{
			// The payload is separated by commas. The cash text is shown only when three fields
			// parse and the first is 0, with the second field formatted as the cash amount. If any
			// parse fails, the row hides itself and reports a Height of 0.
			string[] vals = message.message.Split(',');
			
			bool success = true;
			int amount = -1;
			int currencyType = 0;
			int itemType = -1;
			int itemID = -1;
			int itemAmt = -1;

			if (vals.Length > 2)
			{
				success &= int.TryParse(vals[0], out amount);
				success &= int.TryParse(vals[1], out currencyType);
				success &= int.TryParse(vals[2], out itemType);

				if(success && amount == 0)
				{
					ShowMessage("SYSTEM", string.Format("{0} has donated {1} cash to the guild.", message.userName, Util.FormatCash(currencyType)));
				}
			}

			if (!success)
			{
				Height = 0;
				gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Does nothing if the row has no date label, and shows an empty string if no message has been
	/// set yet.
	/// </summary>
	public void UpdateTime(DateTime now)
	{
		if(lbl_date == null)
		{
			return;
		}

		string timeStr = string.Empty;
		
		if(message != null)
		{
			timeStr = Util.GetTimeAgoString(message.date, now);
		}
		
		lbl_date.SetText(timeStr, eFont.Font1);
	}
	
	/// <summary>
	/// For example, a 150-character word becomes chunks of 64, 64 and 22, separated by spaces.
	/// Lowering j makes the loop handle the shortened word again. Once any word is too long, the
	/// whole string is rebuilt with single spaces, so tabs and newlines become spaces and a
	/// trailing space is added. Strings with no long word come back unchanged.
	/// </summary>
	private string SplitLongWords(string s)
	{
		string result = s;

		// Split on whitespace to get words.
		string[] words = s.Split(delimiterChars);

		for (int i = 0; i < words.Length; ++i)
		{
			if(words[i].Length > MAX_WORD_LENGTH)
			{
				// Build them back up into a big string again
				StringBuilder sb = new StringBuilder(s.Length + 4);

				for (int j = 0; j < words.Length; ++j)
				{
					if (words[j].Length > MAX_WORD_LENGTH)
					{
						// Stuff in the first chunk.
						sb.Append(words[j].Substring(0, MAX_WORD_LENGTH));

						// Leave the rest to be processed further.
						words[j] = words[j].Substring(MAX_WORD_LENGTH);
						--j;
					}
					else
					{
						// All's fine. Add the word as-is.
						sb.Append(words[j]);
					}
					
					sb.Append(" ");
				}
				
				result = sb.ToString();
				break;
			}
		}
		
		return result;
	}
}
