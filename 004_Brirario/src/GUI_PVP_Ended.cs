/*
 * Shows the results of a finished PvP tournament: the top three players with their avatars and
 * rank rewards, and the user's own rank, sub-rank and position. Show fills everything from the
 * tournament data in values[0] and runs the base show, then keeps its coroutine running while the
 * panel is shown, so a caller that yields on Show waits until it closes. A tap on the close button
 * goes through OnClose, which disables input once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class GUI_PVP_Ended : GUI_Base
{
    public Transform btnClose;
    public GameObject goAnim;
    public TextMesh lbl_name;

    // 1st player
    [Header("Winner")]
    public Transform tr_1_avatarParent;
    public TextMesh lbl_1_name;
    public ZZSprite zzs_1_reward;
    public TextMesh lbl_1_reward_count;

    // 2nd player
    [Header("2nd player")]
    public Transform tr_2_avatarParent;
    public TextMesh lbl_2_name;
    public ZZSprite zzs_2_reward;
    public TextMesh lbl_2_reward_count;

    // 3rd player
    [Header("3rd player")]
    public Transform tr_3_avatarParent;
    public TextMesh lbl_3_name;
    public ZZSprite zzs_3_reward;
    public TextMesh lbl_3_reward_count;

    // User
    [Header("User")]
    public ZZSprite spr_rank;
    public TextMesh lbl_rank;
    public TextMesh lbl_rankname;
    public TextMesh lbl_user_position;

    // Prefabs
    [Header("Prefabs")]
    public GUI_Avatar pAvatar;

    /// <summary>
    /// Created by Show only for podium slots that have a player, each from the pAvatar prefab.
    /// </summary>
    private GUI_Avatar avatarWinner;
    private GUI_Avatar avatar2;
    private GUI_Avatar avatar3;

    private PVPTournamentData tournamentData;

    public override IEnumerator Show(params object[] values)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
        gameObject.SetActive(true);
        OnCloseAction = OnClose;

        tournamentData = (PVPTournamentData)values[0];

        lbl_name.SetText(tournamentData.Name);

        // Comparing t2 with t1 sorts by score from highest to lowest, so scores 10, 30 and 20
        // become 30, 20 and 10.
        List<PvPPlayer> players = tournamentData.GetTopPlayers(); // Will be ordered by anycase
        players.Sort(delegate(PvPPlayer t1, PvPPlayer t2)
        {
            return t2.Score.CompareTo(t1.Score);
        });

        // Each podium slot is filled only when there are enough players, so with two players the
        // third slot keeps its prefab contents; slot n uses GetReward(n) and players[n - 1].
        if (players.Count > 0)
        {
            lbl_1_name.SetText(players[0].GetFullName());
            DReward winnerReward = tournamentData.GetReward(1);
            GUI_2D.Instance.SetRewardGUI(winnerReward.GetFirstItem().Key, winnerReward.GetFirstItem().Value, zzs_1_reward, lbl_1_reward_count);

            avatarWinner = Instantiate(pAvatar, tr_1_avatarParent);
            avatarWinner.transform.localPosition = V3.zero;
            // Scales the avatar up on x and y and leaves z at 1.
            avatarWinner.transform.localScale = new Vector3(1.35f, 1.35f, 1f);
            avatarWinner.Init(players[0].AvatarID);
        }

        if (players.Count > 1)
        {
            lbl_2_name.SetText(players[1].GetFullName());
            DReward rank2Reward = tournamentData.GetReward(2);
            GUI_2D.Instance.SetRewardGUI(rank2Reward.GetFirstItem().Key, rank2Reward.GetFirstItem().Value, zzs_2_reward, lbl_2_reward_count);

            avatar2 = Instantiate(pAvatar, tr_2_avatarParent);
            avatar2.transform.localPosition = V3.zero;
            avatar2.transform.localScale = new Vector3(1.35f, 1.35f, 1f);
            avatar2.Init(players[1].AvatarID);
        }

        if (players.Count > 2)
        {
            lbl_3_name.SetText(players[2].GetFullName());
            DReward rank3Reward = tournamentData.GetReward(3);
            GUI_2D.Instance.SetRewardGUI(rank3Reward.GetFirstItem().Key, rank3Reward.GetFirstItem().Value, zzs_3_reward, lbl_3_reward_count);

            avatar3 = Instantiate(pAvatar, tr_3_avatarParent);
            avatar3.transform.localPosition = V3.zero;
            avatar3.transform.localScale = new Vector3(1.35f, 1.35f, 1f);
            avatar3.Init(players[2].AvatarID);
        }

        PVPSaveData psd = User.Me.GetPVPSaveData(tournamentData.ID);
        // The user's saved score selects the range that supplies the rank, sub-rank, sprite and
        // color.
        PVPTournamentRange tr = tournamentData.GetTournamentRange(psd.Score);
        spr_rank.Set(PvPManager.GetRankSprite(tr.Rank));
        lbl_rank.SetText(PvPManager.GetSubRankName(tr.SubRank));
        lbl_rank.color = PvPManager.GetRankColor(tr.Rank);
        lbl_rankname.SetText(PvPManager.GetRankName(tr.Rank, tr.SubRank));
        lbl_user_position.SetText(tournamentData.GetUserCurrentPositionStr());


        yield return base.Show(values);

        // Polls one frame at a time until the panel is no longer shown.
        while (isShown)
        {
            yield return 0;
        }
    }

    protected override void Update()
    {
        base.Update();
        if (GUI_2D.Instance.tappedObject != null && inputEnabled && GUI_2D.Instance.tappedObject == btnClose)
        {
            GUI_2D.Instance.StartCoroutine(OnClose());
        }
    }

    public override void PrepareShowAnim()
    {
        GUIAnimation.PrepareAnimation(goAnim);
    }

    public override IEnumerator PlayShowAnim()
    {
        yield return GUIAnimation.PlayShowAnim_TOP(goAnim);
    }

    public override IEnumerator PlayHideAnim()
    {
        // The panel enters from the top but leaves through the bottom.
        yield return GUIAnimation.PlayHideAnim_BOTTOM(goAnim);
    }

    public IEnumerator OnClose()
    {
        // The input flag blocks repeated taps while the close is in progress.
        if (inputEnabled) // Wait, if busy (sending a request)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
            yield return GUI_2D.Instance.CloseIE(this);
        }
    }
}
