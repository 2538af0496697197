/*
 * Shows the leaderboard tab of a PvP tournament. The leader appears in a header, further places
 * appear as rows in a vertical scroll list beside the prize for each place, and the user's own
 * rank appears separately when no row holds it. Init stores the game mode, shows the loading state
 * and requests the top players from PvPManager. RefreshPlayers later reads what the tournament
 * data holds, sorts it by score and rebuilds the rows. Rows are rebuilt and the two avatars reused
 * on each refresh, so it can run repeatedly.
 */
using UnityEngine;
using System.Collections.Generic;


public class GUI_PVP_ArenaInfo_TopPlayers : MonoBehaviour
{
	private const float PANEL_HEIGHT = 50;

	public GameObject goLoading;
	public GameObject goDone;

	[Header("First")]
	public TextMesh lblRank;
	public TextMesh lblPlayerName;
	public TextMesh lblScore;
	public ZZSprite zzReward;
	public TextMesh lblReward;
	public Transform trAvatarFirstParent;

	[Header("Me")]
	public GameObject goRankMe;
	public TextMesh lblRankMe;
	public TextMesh lblScoreMe;
	public Transform trAvatarMeParent;

	[Header("ScrollList")]
	public GUI_ScrollList_Simple scrollList;	

	[Header("Prefabs")]
	public GUI_Avatar pAvatarPlayer;
	public GUI_PVP_AreneInfo_TopPlayers_Panel pPanel;

	private GUI_Avatar avatarFirst;
	private GUI_Avatar avatarMe;
	private GMPvP gameMode;
    private List<GUI_PVP_AreneInfo_TopPlayers_Panel> panels = new List<GUI_PVP_AreneInfo_TopPlayers_Panel>();
	/// <summary>
	/// Placeholder text for empty name and score fields.
	/// </summary>
	private string _empty = "---";

    public void Init(GMPvP gameMode)
    {
        this.gameMode = gameMode;
        scrollList.SetScrolling(false);
        goLoading.SetActive(true);
        goDone.SetActive(false);
        // Requests at least 10 players, or one per prize when there are more prizes, so prize rows
        // can be filled.
        PvPManager.GetTopPlayers(gameMode.tournamentData, Mathf.Max(10, gameMode.tournamentData.Rewards.Count));
    }

    public void RefreshPlayers()
    {
        // The loading state is cleared before the null check, so an early return still leaves the
        // done view showing.
        goLoading.SetActive(false);
        goDone.SetActive(true);

        if (gameMode == null || gameMode.tournamentData == null)
        {
            return;
        }

        List<PvPPlayer> players = gameMode.tournamentData.GetTopPlayers();
		// Sorts by score in descending order, so index 0 is the leader shown in the header.
		players.Sort (delegate(PvPPlayer t1, PvPPlayer t2) {
			return t2.Score.CompareTo(t1.Score);
		});
		if (players.Count > 0 && players [0] != null) {
			lblPlayerName.SetText (players [0].Name);
			lblScore.SetText (RC4.LocalizeFormatted("PVP_user_score", Util.FormatCash((int)players [0].Score)));
			// The header avatar is created once and reused on later refreshes.
			if (avatarFirst == null) {
				avatarFirst = Instantiate (pAvatarPlayer);
			}

			avatarFirst.transform.parent = trAvatarFirstParent;
			avatarFirst.transform.localPosition = V3.zero;
			avatarFirst.transform.localScale = new Vector3 (1.35f, 1.35f, 1);

			avatarFirst.Init (players [0].AvatarID);
		} else {
			lblPlayerName.SetText (_empty);
			lblScore.SetText (_empty);
		}

		for (int i = 0; i < panels.Count; i++) {
			Destroy (panels [i].gameObject);
		}
		panels.Clear ();

		if (gameMode.tournamentData.Rewards != null && gameMode.tournamentData.Rewards.Count > 0) {
            GUI_2D.Instance.SetRewardGUI(gameMode.tournamentData.Rewards[0].Reward.GetFirstItem().Key,
                gameMode.tournamentData.Rewards[0].Reward.GetFirstItem().Value,
                zzReward, lblReward, null
            );

            int rangeCount = 0;
			// Rows start at index 1, since the leader is in the header, and run to the larger of
			// the player and prize counts. For example, 4 players and 10 prizes give 9 rows
			// labelled #2 to #10, with rows #5 to #10 showing placeholders for the player.
			for (int i = 1; i < players.Count || i < gameMode.tournamentData.Rewards.Count; i++) {
                GUI_PVP_AreneInfo_TopPlayers_Panel go = Instantiate(pPanel);
                go.gameObject.SetActive(true);

                go.Init(gameMode.tournamentData, 
					i < players.Count ? players[i] : null,
                    i < gameMode.tournamentData.Rewards.Count ? gameMode.tournamentData.Rewards[i] : null,
					i + 1
				);
				go.transform.parent = scrollList.container;
				Vector3 pos = pPanel.transform.localPosition;
				// rangeCount is the row index from the top, and each row sits PANEL_HEIGHT below
				// the previous one.
				pos.y =  -PANEL_HEIGHT * rangeCount;
				go.transform.localPosition = pos;
				panels.Add (go);
				rangeCount++;
			}

			pPanel.gameObject.SetActive (false);

			// The scroll range covers the rows that do not fit in the collider height and is
			// floored at the minimum. For example, 9 rows of 50 in a 300-high box with a minimum
			// of 0 gives 450 - 300 = 150.
			scrollList.maxContainerPos = scrollList.minContainerPos + rangeCount * PANEL_HEIGHT - scrollList.GetComponent<BoxCollider2D> ().size.y;
			scrollList.maxContainerPos = Mathf.Max (scrollList.maxContainerPos, scrollList.minContainerPos);

			// The own-rank block shows when the user has no position (0) or a place beyond the
			// prize list, where no row holds them.
			goRankMe.SetActive(gameMode.tournamentData.UserCurrentPosition == 0 || gameMode.tournamentData.UserCurrentPosition > gameMode.tournamentData.Rewards.Count);
            lblRankMe.SetText(gameMode.tournamentData.GetUserCurrentPositionStr());

			PVPSaveData psd = User.GetPVPSaveData (gameMode.tournamentData.ID);
			lblScoreMe.SetText ("" + psd.Score);
			if (avatarMe == null) {
				avatarMe = Instantiate (pAvatarPlayer);
			}

            avatarMe.transform.parent = trAvatarMeParent;
            avatarMe.transform.localPosition = V3.zero;
            avatarMe.transform.localScale = new Vector3(1.35f, 1.35f, 1);

            avatarMe.Init(User.SelectedAvatar);
			
			if (gameMode.tournamentData.UserCurrentPosition > 0 && gameMode.tournamentData.UserCurrentPosition <= gameMode.tournamentData.Rewards.Count)
			{
				// Moves the view near the user's row. For example, place 8 in a 300-high box gives
				// 6.5 * 50 - 150 = 175, which is then clamped to the scroll range.
				float vOffset = (gameMode.tournamentData.UserCurrentPosition - 1.5f) * PANEL_HEIGHT - scrollList.GetComponent<BoxCollider2D> ().size.y * 0.5f;
				vOffset = Mathf.Clamp (vOffset, scrollList.minContainerPos, scrollList.maxContainerPos);
				
				Vector3 contPos = scrollList.container.localPosition;
				contPos.y = vOffset;
				scrollList.container.localPosition = contPos;
			}            
		}       
    }        
}
