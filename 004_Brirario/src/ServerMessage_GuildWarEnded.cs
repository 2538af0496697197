/*
 * Guild war result message. Pressing read subscribes to GuildWarManager's result events, shows the
 * validating screen and requests the war's result by WarID. Whichever event fires first
 * unsubscribes both handlers and closes the validating screen on GUI_2D's coroutine runner.
 * Success then shows the finished screen, and failure marks the message read.
 */
using System.Collections;

public class ServerMessage_GuildWarEnded : ServerMessage
{
	public int WarID;

	public ServerMessage_GuildWarEnded()
	{}

	public ServerMessage_GuildWarEnded(Hashtable ht, ZZSpriteData.eZZSprite sprite, bool isShowable = false) : base(ht, sprite, isShowable)
	{
		if (ht != null)
		{
			WarID = ht["p1"] != null ? (ht["p1"].ToString()).Int_TryParse() : 0;
		}
	}

	public override IEnumerator OnReadButton()
	{
		// Removing before adding keeps a single subscription when the button is pressed again
		// before a reply arrives.
		GuildWarManager.Instance.OnWarResultArrived -= OnWarResultArrived;
		GuildWarManager.Instance.OnWarResultArrived += OnWarResultArrived;

		GuildWarManager.Instance.OnWarResultFailed -= OnWarResultFailed;
		GuildWarManager.Instance.OnWarResultFailed += OnWarResultFailed;

		yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
		GuildWarManager.Instance.GuildWar_GetWarResult(WarID);
	}

	void OnWarResultArrived(GuildWar_WarResult result)
	{
		GuildWarManager.Instance.OnWarResultArrived -= OnWarResultArrived;
		GuildWarManager.Instance.OnWarResultFailed -= OnWarResultFailed;
		// Coroutines run on GUI_2D because this class is not a MonoBehaviour.
		GUI_2D.Instance.StartCoroutine(OnWarResultArrived_IE(result));
	}

	IEnumerator OnWarResultArrived_IE(GuildWar_WarResult result)
	{
		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
		yield return GUI_2D.Instance.ShowIE<GUI_GuildWar_Finished>(result, this);
	}

	void OnWarResultFailed(int errorCode)
	{
		GuildWarManager.Instance.OnWarResultArrived -= OnWarResultArrived;
		GuildWarManager.Instance.OnWarResultFailed -= OnWarResultFailed;
		GUI_2D.Instance.StartCoroutine(OnWarResultFailed_IE(errorCode));
	}

	IEnumerator OnWarResultFailed_IE(int errorCode)
	{
		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
		yield return Read();
	}
}
