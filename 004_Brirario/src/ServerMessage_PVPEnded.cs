/*
 * PvP tournament end message that looks up its tournament, requests the top players and shows the
 * end screen before marking itself read. Every path, including failure, ends in Read. The static
 * PvPManager events are unsubscribed as soon as either one fires.
 */
using System.Collections;
using UnityEngine;

public class ServerMessage_PVPEnded : ServerMessage
{
	public int TournamentID;

	public ServerMessage_PVPEnded(Hashtable ht, ZZSpriteData.eZZSprite sprite, bool isShowable = false) : base(ht, sprite, isShowable)
	{
		if (ht != null)
		{
			TournamentID = ht["p1"] != null ? (ht["p1"].ToString()).Int_TryParse() : 0;
		}
	}

	public override IEnumerator OnReadButton()
	{
		PvPManager.OnPVPEndSuccess -= OnPVPEndSuccess;
		PvPManager.OnPVPEndSuccess += OnPVPEndSuccess;

		PvPManager.OnPVPEndFailed -= OnPVPEndFailed;
		PvPManager.OnPVPEndFailed += OnPVPEndFailed;

		PVPTournamentData td = PvPManager.GetTournamentData(TournamentID);
		if (td != null)
		{
			yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
			// Asks for at least 10 players, or one per reward if there are more: 25 rewards
			// request 25 players and 4 rewards request 10.
			PvPManager.GetTopPlayersPVPEnded(td, Mathf.Max(10, td.Rewards.Count));
		}
		else
		{
			// No request is sent on this path, so the handlers are dropped and the message is read
			// directly.
			PvPManager.OnPVPEndSuccess -= OnPVPEndSuccess;
			PvPManager.OnPVPEndFailed -= OnPVPEndFailed;
			yield return Read();
		}
	}

	void OnPVPEndSuccess(PVPTournamentData data)
	{
		PvPManager.OnPVPEndSuccess -= OnPVPEndSuccess;
		PvPManager.OnPVPEndFailed -= OnPVPEndFailed;
		GUI_2D.Instance.StartCoroutine(OnPVPEndSuccess_IE(data));
	}

	IEnumerator OnPVPEndSuccess_IE(PVPTournamentData data)
	{
		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
		yield return GUI_2D.Instance.ShowIE<GUI_PVP_Ended>(data);
		yield return Read();
	}

	void OnPVPEndFailed(int errorCode)
	{
		PvPManager.OnPVPEndSuccess -= OnPVPEndSuccess;
		PvPManager.OnPVPEndFailed -= OnPVPEndFailed;
		GUI_2D.Instance.StartCoroutine(OnPVPEndFailed_IE(errorCode));
	}

	IEnumerator OnPVPEndFailed_IE(int errorCode)
	{
		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
		yield return Read();
	}
}
