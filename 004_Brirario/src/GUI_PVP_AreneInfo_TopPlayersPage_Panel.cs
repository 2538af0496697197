/*
 * Fills one row of a tournament top-players list. Init shows the rank and the first item of the
 * win prize. It then shows either the player's name, guild tag, score, VIP level and an avatar
 * created on first use, or placeholder dashes when there is no player. Init stores the player's ID
 * so that Update can open that user's info when the row button is tapped.
 */
using UnityEngine;

public class GUI_PVP_AreneInfo_TopPlayersPage_Panel : MonoBehaviour
{
	[Header("Infos")]
	public TextMesh lblRank;
	public TextMesh lblVIPLevel;
	public TextMesh lblGuildTag;
	public TextMesh lblPlayerName;
	public TextMesh lblScore;
	public GameObject goIsMe;
	public GUI_ItemDisplaySlot reward1;
	public GUI_ItemDisplaySlot reward2;
	public GUI_ItemDisplaySlot reward3;
	public Transform trAvatarParent;

	public Transform btn;

	[Header("Prefabs")]
	public GUI_Avatar pAvatarPlayer;

	// Runtime
	private GUI_Avatar avatar;
	/// <summary>
	/// Set only when Init gets a player; a row without one keeps the ID from an earlier Init, or 0.
	/// </summary>
	private int userID;

	public void Init(PVPTournamentData tournamentData, PvPPlayer player, PVPTournamentWinPrize winPrize, int rank)
	{
		bool IsMe = false;

		if (winPrize != null)
		{
			// Only the prize's first item is shown; reward2 and reward3 are not set here.
			reward1.SetItem(winPrize.Reward.GetFirstItem().Key, winPrize.Reward.GetFirstItem().Value, false, true, false, true);
		}

		// A rank of 3 shows as "3.".
		lblRank.SetText((rank) + ".");
		goIsMe.SetActive(false);
		if (player != null)
		{
			userID = player.ID;
			// The local user's own row turns on goIsMe and shows "YOU" instead of a name.
			IsMe = player != null && player.ID == User.Me.ID;
			goIsMe.SetActive(IsMe);

			if (IsMe)
			{
				lblPlayerName.SetText("YOU");
			}
			else
			{
				lblPlayerName.SetText(player.Name);
			}
			// A tag of "ABC" shows as "[ABC]"; an empty tag shows nothing, with no brackets.
			lblGuildTag.SetText(player.GuildTag != string.Empty ? "[" + player.GuildTag + "]" : string.Empty);
			// The score is cast to int before formatting, so any fractional part is dropped.
			lblScore.SetText(Util.FormatCash((int)player.Score));

			lblVIPLevel.SetText(player.GetVipLevel() + string.Empty);

			// Set Avatar
			if (avatar == null)
			{
				// Create avatar
				avatar = (GUI_Avatar)Instantiate(pAvatarPlayer, trAvatarParent);
				avatar.transform.localPosition = V3.zero;
				avatar.transform.localScale = new Vector3(1.35f, 1.35f, 1f);
			}
			// The avatar is instantiated once per row and reused on later Init calls; only its
			// AvatarID changes.
			avatar.Init(player.AvatarID);
		}
		else
		{
			// With no player, the VIP label and avatar keep whatever an earlier Init set.
			lblGuildTag.SetText("[---]");
			lblPlayerName.SetText("---");
			lblScore.SetText("---");
		}
	}

	// Update
	private void Update()
	{
		if (GUI_2D.Instance.tappedObject != null)
		{
			// Taps on any other object are ignored; the user info uses the userID stored by Init.
			if (btn != null && GUI_2D.Instance.tappedObject == btn)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
				GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowUserInfo(userID));
			}
		}
	}
}
