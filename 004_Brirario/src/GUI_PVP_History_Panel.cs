/*
 * Fills one history entry for a past PvP tournament: name and end date, the winner with an avatar
 * and the first reward, a list of the next players, and the user's rank and score. Init can be
 * called again for another tournament and reuses the winner avatar. The owner must call OnUpdate
 * each frame so that tapping a player's button opens that player's profile.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUI_PVP_History_Panel : MonoBehaviour
{
    [Header("General")]
    public TextMesh lblName;
    public TextMesh lblEndDate;

    [Header("Winner")]
    public TextMesh lblWinnerName;
    public TextMesh lblWinnerReward;
    public ZZSprite zzWinnerReward;
    public Transform trAvatarParent;

    [Header("Players")]
    public List<TextMesh> lblPlayerRanks;
    public List<TextMesh> lblPlayerNames;
    public List<TextMesh> lblPlayerPoints;
    public List<Transform> btnPlayers;

    [Header("My rank")]
    public GameObject goUserReward;
    public TextMesh lblUserRankName;
    public TextMesh lblUserSubRank;
    public ZZSprite zzUserRank;
    public TextMesh lblUserScore;
    public TextMesh lblUserPosition;

    [Header("Prefabs")]
    public GUI_Avatar pAvatarPlayer;

    private GUI_Avatar avatarWinner;
    private PVPTournamentData tournamentData;

    /// <summary>
    /// Sorted by Init and kept so that OnUpdate can map button taps to player IDs.
    /// </summary>
    private List<PvPPlayer> players;

    public void Init(PVPTournamentData tournamentData)
    {
        this.tournamentData = tournamentData;

        // Descending by score, so players[0] is the winner.
        players = tournamentData.GetTopPlayers();
        players.Sort(delegate(PvPPlayer t1, PvPPlayer t2)
        {
            return t2.Score.CompareTo(t1.Score);
        });

        lblName.SetText(tournamentData.Name);
        lblEndDate.SetText(RC4.LocalizeFormatted("PVP_tournament_ended", tournamentData.EndTime.ToShortDateString()));

        // Set winner
        if (players.Count > 0)
        {
            lblWinnerName.SetText(players[0].GetFullName());
            // The avatar is created only once and re-initialized on each later Init call.
            if(avatarWinner == null)
            {
                avatarWinner = Instantiate(pAvatarPlayer, trAvatarParent);
                avatarWinner.transform.localPosition = V3.zero;
                avatarWinner.transform.localScale = new Vector3(1.35f, 1.35f, 1f);

            }
            avatarWinner.Init(players[0].AvatarID);
            // The winner's reward comes from the first Rewards entry, and only when that list is
            // non-empty.
            if (tournamentData.Rewards != null && tournamentData.Rewards.Count > 0)
            {
                GUI_2D.Instance.SetRewardGUI(tournamentData.Rewards[0].Reward.GetFirstItem().Key,
                    tournamentData.Rewards[0].Reward.GetFirstItem().Value,
                    zzWinnerReward, lblWinnerReward);
            }
        }

        // Set players
        int i = 1;
        // i starts at 1 because players[0] is the winner, so row i - 1 shows rank #(i + 1); with
        // four players and five rows, rows 0 to 2 show #2 to #4. The name and points lists are
        // indexed like the rank list and must be at least as long.
        for (; i < players.Count && i <= lblPlayerRanks.Count; ++i)
        {
            lblPlayerRanks[i - 1].gameObject.SetActive(true);
            lblPlayerNames[i - 1].gameObject.SetActive(true);
            lblPlayerPoints[i - 1].gameObject.SetActive(true);
            lblPlayerRanks[i - 1].SetText("#" + (i + 1));
            lblPlayerNames[i - 1].SetText(players[i].GetFullName());
            lblPlayerPoints[i - 1].SetText(Util.FormatCash((int) players[i].Score));
        }
        // Continues from where the first loop stopped and hides the leftover rows, which are rows
        // 3 and 4 in the example above.
        for (; i <= lblPlayerRanks.Count; ++i)
        {
            lblPlayerRanks[i - 1].gameObject.SetActive(false);
            lblPlayerNames[i - 1].gameObject.SetActive(false);
            lblPlayerPoints[i - 1].gameObject.SetActive(false);
        }

        // The reward section appears only with a positive position, but the rank labels below are
        // filled in either case.
        goUserReward.SetActive(tournamentData.UserCurrentPosition > 0);
        PVPSaveData psd = User.Me.GetPVPSaveData(tournamentData.ID);
        PVPTournamentRange tr = tournamentData.GetTournamentRange(psd.Score);

        lblUserRankName.SetText(PvPManager.GetRankName(tr.Rank, tr.SubRank));
        zzUserRank.Set(PvPManager.GetRankSprite(tr.Rank));
        lblUserSubRank.SetText(PvPManager.GetSubRankName(tr.SubRank));
        lblUserSubRank.color = PvPManager.GetRankColor(tr.Rank);
        lblUserScore.SetText(RC4.LocalizeFormatted("PVP_user_score", Util.FormatCash((int) psd.Score)));
        lblUserPosition.SetText(tournamentData.GetUserCurrentPositionStr());

    }

    public void OnUpdate()
    {
        if (btnPlayers != null)
        {
            // Button i maps to players[i] in the sorted list, with the winner at index 0; a tapped
            // button beyond the player count is ignored.
            for (int i = 0; i < btnPlayers.Count; ++i)
            {
                if (players != null && btnPlayers[i] != null && btnPlayers[i] == GUI_2D.Instance.tappedObject && players.Count > i)
                {
                    GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowUserInfo(players[i].ID));
                }
            }

        }

    }
}
