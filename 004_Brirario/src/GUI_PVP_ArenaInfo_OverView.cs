/*
 * Builds a horizontal strip of rank cards, one per score range of the current PvP tournament, and
 * scrolls it so the card for the user's current range comes into view. Init widens the scroll list
 * and its collider to the screen, then InitRanks rebuilds the cards, records the matching card in
 * actual and sets the scroll limits. InitScrollPosition then places the container one card width
 * past that card, and ScrollToActual slides it back onto the card over about half a second.
 * InitRanks must run before both, as they read actual and the limits it sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_PVP_ArenaInfo_OverView : MonoBehaviour
{
	/// <summary>
	/// Cards sit CARD_WIDTH apart in the container, starting at FIRST_POS_X, and a scroll target
	/// brings a card's x back to FIRST_POS_X.
	/// </summary>
	public const float FIRST_POS_X = 100;
	public const float CARD_WIDTH = 200;
	public const float SCROLL_FROM_DIST = CARD_WIDTH;
	
	public Transform btnClose;
	public TextMesh lblNavigationTitle;

    public GUI_ScrollList_Simple scrollList;

    public GUI_PVP_Rank_Panel rankPanel;
    
   

	private GUI_PVP_Rank_Panel actual;
    private GMPvP gameMode;
    private PVPTournamentData tournament;

    [System.NonSerialized]
	public List<GUI_PVP_Rank_Panel> ranks = new List<GUI_PVP_Rank_Panel>();

	public void Init(GMPvP gameMode)
	{
        this.gameMode = gameMode;
        tournament = gameMode.tournamentData;

        PVPSaveData psd = User.GetPVPSaveData(gameMode.tournamentData.ID);
		
		this.gameObject.SetActive(true);

		float w = CGame.GetScreenWidth ();
		// dw is half the screen width. The list moves left by dw, and its collider shifts right by
		// dw and takes the full width, so the touch area spans the screen. For example, w = 1000
		// gives position -500, offset 500 and size 1000.
		float dw = w * 0.5f;

        Vector3 scrollListPos = scrollList.transform.localPosition;
        scrollList.transform.localPosition = new Vector3(-dw, scrollListPos.y, scrollListPos.z);

        BoxCollider2D box = scrollList.GetComponent<BoxCollider2D>();
		box.offset = new Vector2(dw, box.offset.y);
		box.size = new Vector2(w, box.size.y);		

		InitRanks(psd);

		scrollList.SetScrolling(false);

		InitScrollPosition (actual);
		GUI_2D.Instance.StartCoroutine(ScrollToActual());
	}

    IEnumerator ScrollToActual()
    {
        if (actual != null)
        {
            yield return StartCoroutine(ScrollToRank(actual));
        }
    }

    IEnumerator ScrollToRank(GUI_PVP_Rank_Panel rank)
    {
        Vector3 cp = scrollList.container.localPosition;

        if (rank != null)
        {
            float startScale = rank.transform.localScale.y;

            // The target container x puts the card at FIRST_POS_X. For example, the card at index
            // 3 sits at 100 + 600 = 700, so x1 = -600 before it is clamped to the scroll limits.
            float x1 = FIRST_POS_X - rank.transform.localPosition.x;
            x1 = Mathf.Clamp(x1, scrollList.minContainerPos, scrollList.maxContainerPos);

            float x0 = Mathf.Clamp(cp.x, scrollList.minContainerPos, scrollList.maxContainerPos);
            float t = 0;

            float scale = startScale;

            while (t < 1)
            {
                // t grows by twice the frame time, so the eased slide takes about half a second.
                // The assignment after the loop lands exactly on x1.
                t = Mathf.Clamp01(t + Time.deltaTime * 2);
                cp.x = Util.Sinerp(x0, x1, t);
                scrollList.container.localPosition = cp;
                yield return 0;
            }
            cp.x = x1;
            scrollList.container.localPosition = cp;
        }
    }

	private void InitScrollPosition(GUI_PVP_Rank_Panel actual)
	{
		Vector3 v = this.scrollList.container.localPosition;
		// Starts SCROLL_FROM_DIST to the right of the target that ScrollToRank uses, so the later
		// slide moves one card width. With no current card, the container rests at the minimum
		// limit.
		v.x = actual != null ? Mathf.Clamp(FIRST_POS_X - actual.transform.localPosition.x + SCROLL_FROM_DIST, this.scrollList.minContainerPos, this.scrollList.maxContainerPos) : this.scrollList.minContainerPos;
		this.scrollList.container.localPosition = v;
	}

	private void InitRanks(PVPSaveData psd)
	{
		// Sync data
        for (int i = 0; i < ranks.Count; i++)
        {
            // Cards from an earlier Init are destroyed first, so repeated calls do not stack
            // panels.
            Destroy(ranks[i].gameObject);
        }
		ranks.Clear();

		List<Transform> field = new List<Transform>();

        PVPTournamentRange tr = tournament.GetTournamentRange(psd.Score);
		
		for (int i = 0; i < tournament.Ranges.Count; i++)
		{
            // Instantiate
			GUI_PVP_Rank_Panel rank = Instantiate(rankPanel);
			rank.gameObject.SetActive (true);

            // This is a reference comparison: only the range object returned for the saved score
            // is marked as current.
            bool thisActualRank = tr == tournament.Ranges[i];
            rank.Init(tournament, tournament.Ranges[i], thisActualRank);
			
            if (thisActualRank)
			{
				actual = rank;
			}

			rank.transform.parent = this.scrollList.container;
			// Each clone keeps the template's y and z and only x is set. For example, index 2 gets
			// 100 + 200 * 2 = 500.
			Vector3 pos = rankPanel.transform.localPosition;
            pos.x = FIRST_POS_X + CARD_WIDTH * i;
			rank.transform.localPosition = pos;
			
			this.ranks.Add(rank);
			field.Add(rank.transform);
		}

		// The template stays in the container, hidden. Each clone was activated explicitly above.
		rankPanel.gameObject.SetActive (false);

		// Calc Scroll values
		this.scrollList.minContainerPos = Mathf.Min(CGame.GetScreenWidth() - (CARD_WIDTH * (this.ranks.Count - 1) + CARD_WIDTH), this.scrollList.maxContainerPos);
        // The minimum lets the container scroll left by however much the cards exceed the screen,
        // and the maximum is 0. For example, a 1000-wide screen with 6 cards gives 1000 - 1200 =
        // -200.
        this.scrollList.maxContainerPos = 0f;
	}

	public void OnClose()
	{
        // Destroys the cards built by InitRanks and leaves the template rankPanel in place.
        for (int i = 0; i < ranks.Count; i++)
        {
            Destroy(ranks[i].gameObject);
        }
        ranks.Clear();
	}
}
