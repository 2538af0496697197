/*
 * A chat row for a guild member's item request, with a button to donate. Init does not call the
 * base Init. It parses "requestID;itemID;amount", shows the requested count next to the player's
 * own count, and shows the donate button only for a valid request from someone else when the
 * player has enough items. Update checks each frame whether the button was tapped. OnDonate sends
 * the resource and hides the button so one row sends once.
 */
using UnityEngine;

public class GUI_ChatLineDonate : GUI_ChatLine
{
	public TextMesh    lbl_reqCount;
	public TextMesh    lbl_hasCount;
	public ZZSprite    zzs_item;
	public Transform   btn_donate;
	
	/// <summary>
	/// This field hides the base class's message field, so the base UpdateTime reads the base
	/// field, which Init here never sets.
	/// </summary>
	private ChatMessage message;
	private int amount;
	private int gtrID = -1;

	public int RequestID
	{
		get
		{
			return gtrID;
		}
	}

	public override void Init(ChatMessage message, bool showGuildTag = false)
	{
		this.message = message;

		string[] vals = message.message.Split(';');
		
		bool success = true;
		
		// With fewer than three fields the labels are left as they are, success stays true and the
		// row stays visible.
		if (vals.Length > 2)
		{
			int itemID = 0;
			
			success &= int.TryParse(vals[0], out gtrID);
			success &= int.TryParse(vals[1], out itemID);
			
			eItemID id   = (eItemID)itemID;

			amount = GameDatas.GUILD_DONATE_AMOUNT;

			success &= int.TryParse(vals[2], out amount);

			lbl_message.SetText(string.Format("{0} is requesting items...", message.userName), eFont.Font1);
			
			lbl_reqCount.SetText("x" +  amount, eFont.Font1);

			int hasCount = User.Me.Inventory.Items.GetItemAmount (id);

			lbl_hasCount.SetText("x" + hasCount, eFont.Font1);

			zzs_item.Set(ItemDatasClient.GetRewardIcon(new DItem(id), false));

			btn_donate.gameObject.SetActive(gtrID >= 0 && message.userID != User.Me.ID && hasCount >= amount);
			// A fixed height of 67.5, which is 1.5 times the base one-line row height of 45.
			Height = 67.5f;
		}

		if (!success)
		{
			Height = 0;
			gameObject.SetActive(false);
		}
	}
	
	public void Update()
	{
		if(GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.tappedObject == btn_donate)
		{
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			OnDonate();
		}
	}
	
	private void OnDonate()
	{
		GuildManager.SendResource (User.Me.GuildID, gtrID, amount);

		btn_donate.gameObject.SetActive(false);
	}

	/// <summary>
	/// Lets other code turn off the button, for example once the request has been met elsewhere.
	/// </summary>
	public void DisableDonateButton()
	{
		btn_donate.gameObject.SetActive(false);
	}
}
