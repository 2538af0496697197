/*
 * Fills one leaderboard row with the place number, the player's name, score and avatar, and the
 * prize for that place, writing --- wherever the player or prize is missing.
 */
using UnityEngine;

public class GUI_PVP_AreneInfo_TopPlayers_Panel : MonoBehaviour
{
	[Header("Infos")]
	public TextMesh lblRank;
	public TextMesh lblPlayerName;
	public TextMesh lblScore;
	public GameObject goIsMe;
	public ZZSprite zzReward;
	public TextMesh lblReward;
	public Transform trAvatarParent;

	[Header("Prefabs")]
	public GUI_Avatar pAvatarPlayer;

	private GUI_Avatar avatar;

    public void Init(PVPTournamentData tournamentData, PvPPlayer player, PVPTournamentWinPrize winPrize, int rank)
	{
		bool me = false;
		goIsMe.SetActive (false);
        if (winPrize != null)
        {
            zzReward.gameObject.SetActive(true);
            // The row is flagged as the user's when the prize rank equals the user's current
            // position. Without a prize, it never is.
            me = winPrize.Rank == tournamentData.UserCurrentPosition;
            GUI_2D.Instance.SetRewardGUI(winPrize.Reward.GetFirstItem().Key,
                winPrize.Reward.GetFirstItem().Value,
                zzReward, lblReward, null
            );

            goIsMe.SetActive(me);
        }
        else
        {
            zzReward.gameObject.SetActive(false);
            lblReward.SetText("---");
        }

		lblRank.SetText ("#" + rank);
		if (player != null) {
			// On the user's own row, the local user name replaces the name from the player entry.
			lblPlayerName.SetText (me ? User.Name : player.Name);
			lblScore.SetText (Util.FormatCash ((int)player.Score));
		
			// The avatar is created once per row and reused if Init runs again.
			if (avatar == null) {
				avatar = Instantiate (pAvatarPlayer);
			}
			avatar.transform.parent = trAvatarParent;
			avatar.transform.localPosition = V3.zero;
			avatar.transform.localScale = new Vector3 (1.35f, 1.35f, 1);
		
			avatar.Init (player.AvatarID);
		} else {
			lblPlayerName.SetText("---");
			lblScore.SetText("---");
		}
	}
}
