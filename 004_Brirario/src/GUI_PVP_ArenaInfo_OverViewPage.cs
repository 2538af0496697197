/*
 * Shows a horizontal strip of rank cards, one per tournament range, and brings the user's current
 * rank into view. Show places the scroll list and its collider to span the screen, then InitRanks
 * rebuilds the cards from the rankPanel template and sets the scroll bounds. InitScrollPosition
 * then jumps near the user's card, and ScrollToActual eases the rest of the way. Card positions,
 * scroll bounds and both scroll targets all derive from FIRST_POS_X and CARD_WIDTH.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GUI_PVP_ArenaInfo_OverViewPage : GUI_TabPage {
    //#########################################################################################
    //
    //  CONSTANTS
    //
    //#########################################################################################
    #region CONSTANTS
    public const float FIRST_POS_X = 100f;
    /// <summary>
    /// Horizontal spacing between cards; card i sits at FIRST_POS_X + CARD_WIDTH * i.
    /// </summary>
    public const float CARD_WIDTH = 200f;
    public const float SCROLL_FROM_DIST = 200f;
    #endregion

    //#########################################################################################
    //
    //  EDITOR FIELDS
    //
    //#########################################################################################
    #region EDITOR FIELDS

    public GUI_ScrollList_Simple scrollList;

    /// <summary>
    /// Template cloned once per range; InitRanks hides it afterwards so only the clones show.
    /// </summary>
    public GUI_PVP_Rank_Panel rankPanel;
    #endregion
    //#########################################################################################
    //
    //  PRIVATE MEMBERS
    //
    //#########################################################################################

    #region PRIVATE MEMBERS
    private GUI_PVP_Rank_Panel actual;
    /// <summary>
    /// Card for the range that matches the user's score, set in InitRanks and used as the scroll
    /// target.
    /// </summary>
    private GMPvP gameMode;
    private PVPTournamentData tournament;
    #endregion
    //#########################################################################################
    //
    //  PUBLIC MEMBERS
    //
    //#########################################################################################
    #region PUBLIC MEMBERS
    [System.NonSerialized] public List<GUI_PVP_Rank_Panel> ranks = new List<GUI_PVP_Rank_Panel>();
    #endregion
    //#########################################################################################
    //
    //  PUBLIC METHODS
    //
    //#########################################################################################
    #region PUBLIC METHODS

    public override IEnumerator Show(params object[] values) {
        yield return base.Show(values);

        gameMode = (GMPvP)values[0];
        tournament = gameMode.tournamentData;
        PVPSaveData psd = User.Me.GetPVPSaveData(gameMode.tournamentData.ID);

        gameObject.SetActive(true);

        //Set Scroll Position and Bounds
        float w = CGame.GetScreenWidth(true);
        // Moving the list left by half a screen and shifting the collider right by the same amount
        // centres the collider in the parent's space. Example: width 1000 puts the list at -500,
        // offsets the collider by 500 and sizes it to 1000.
        float hw = w * 0.5f;

        Vector3 lpos = scrollList.transform.localPosition;
        scrollList.transform.localPosition = new Vector3(-hw, lpos.y, lpos.z);

        BoxCollider2D bc = scrollList.GetComponent<BoxCollider2D>();
        bc.offset = new Vector2(hw, bc.offset.y);
        bc.size = new Vector2(w, bc.size.y);

        //Rank Cards
        InitRanks(psd);

        scrollList.SetScrolling(false);

        // The jump and the animated scroll need the bounds that InitRanks has just set. The
        // coroutine runs on GUI_2D, so it is tied to that object rather than to this page.
        InitScrollPosition(actual);
        GUI_2D.Instance.StartCoroutine(ScrollToActual());
    }

    private IEnumerator ScrollToActual() {
        if (actual != null) {
            yield return ScrollToRank(actual);
        }
    }

    /// <summary>
    /// Target x puts the card three quarters of a card width in from the first slot. Example: card
    /// 3 sits at 700, so the target is 100 - 700 + 150 = -450, clamped to the scroll bounds. t
    /// rises by 2 per second, so the eased move takes about half a second.
    /// </summary>
    IEnumerator ScrollToRank(GUI_PVP_Rank_Panel rank) {
        Vector3 cp = scrollList.container.localPosition;

        if (rank != null) {
            float startScale = rank.transform.localScale.y;
            float x1 = FIRST_POS_X - rank.transform.localPosition.x + CARD_WIDTH * 0.75f;
            x1 = Mathf.Clamp(x1, scrollList.minContainerPos, scrollList.maxContainerPos);
            float x0 = Mathf.Clamp(cp.x, scrollList.minContainerPos, scrollList.maxContainerPos);

            float t = 0;
            float scale = startScale;
            while (t < 1) {
                t = Mathf.Clamp01(t + Time.deltaTime * 2);
                cp.x = Util.Sinerp(x0, x1, t);
                scrollList.container.localPosition = cp;

                yield return 0;
            }
            // Snaps to the exact target once the loop ends.
            cp.x = x1;
            scrollList.container.localPosition = cp;
        }
    }


    /// <summary>
    /// The offset uses the full card width, whereas ScrollToRank uses 0.75, so the animated move
    /// covers a quarter card (50 units) unless clamping eats it. With no current card, the list
    /// starts at minContainerPos.
    /// </summary>
    void InitScrollPosition(GUI_PVP_Rank_Panel actual) {
        Vector3 cp = scrollList.container.localPosition;
        cp.x = actual != null ? Mathf.Clamp(FIRST_POS_X - actual.transform.localPosition.x + CARD_WIDTH, scrollList.minContainerPos, scrollList.maxContainerPos) : scrollList.minContainerPos;
        scrollList.container.localPosition = cp;
    }

    void InitRanks(PVPSaveData psd) {
        // Cards from a previous Show are destroyed before rebuilding, so repeated calls do not
        // stack duplicates.
        for (int i = 0; i < ranks.Count; i++) {
            Destroy(ranks[i].gameObject);
        }
        ranks.Clear();

        List<Transform> slots = new List<Transform>();
        {
            PVPTournamentRange trUser = tournament.GetTournamentRange(psd.Score);

            for (int i = 0; i < tournament.Ranges.Count; i++) {
                GUI_PVP_Rank_Panel card = Instantiate<GUI_PVP_Rank_Panel>(rankPanel, scrollList.container);
                card.gameObject.SetActive(true);

                // Matches by reference against the range object returned for the user's score.
                bool b = (trUser == tournament.Ranges[i]);
                card.Init(tournament, tournament.Ranges[i], b);
                if (b) { actual = card; }

                // Each card copies the template's y and z and only replaces x.
                Vector3 lp = rankPanel.transform.localPosition;
                lp.x = FIRST_POS_X + CARD_WIDTH * i;
                card.transform.localPosition = lp;

                ranks.Add(card);
                slots.Add(card.transform);
            }
        }

        rankPanel.gameObject.SetActive(false);

        // The width of all cards is count * CARD_WIDTH. Example: screen 1000 and 8 ranges give
        // 1000 - 1600 = -600. When the cards fit, the value is capped at maxContainerPos, as it
        // stands before the next line sets it to 0.
        scrollList.minContainerPos = Mathf.Min(CGame.GetScreenWidth(true) - ((CARD_WIDTH * (ranks.Count - 1)) + CARD_WIDTH), scrollList.maxContainerPos);
        scrollList.maxContainerPos = 0f;
    }

    /// <summary>
    /// Destroys the spawned cards and empties the list; the template is left untouched.
    /// </summary>
    public void OnClose() {
        for (int i = 0; i < ranks.Count; i++) {
            Destroy(ranks[i].gameObject);
        }
        ranks.Clear();
    }
    #endregion

    //#########################################################################################
    //
    //  PRIVATE METHODS
    //
    //#########################################################################################
    #region PRIVATE METHODS
    #endregion
}
