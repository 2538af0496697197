/*
 * Shows a popup that lists the player's guild members with their war stats, sortable by rank,
 * name, war points, attacks or defends. Show lights the current sort arrow, hides the row template
 * and asks GuildWarManager for the data. When OnTeamInfoArrived receives a member list, InitRank
 * sorts it by war points, highest first, and stores each position as Rank, and InitMembers builds
 * one row per non-null member. A header tap sets orderBy and asc, moves the arrow and re-sorts
 * teamInfo in place. Sort then refreshes the existing rows, or rebuilds them if the counts differ.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_GuildWar_MyGuildPopup : GUI_Base
{
	/// <summary>
	/// The numeric order matters: UpdateSearchOptions maps value v to orderArrows[v*2] for
	/// ascending and orderArrows[v*2+1] for descending.
	/// </summary>
	enum eOrderBy
	{
		rank,
		name,
		warPoints,
		attacks,
		defends
	}
	/// <summary>
	/// Spacing between member rows in local units; it is also used to work out the scroll range.
	/// </summary>
	private const float ROW_HEIGHT = 70;

    public Transform btn_close;
    public GameObject go_anim;

	public Transform btn_rank;
	public Transform btn_name;
	public Transform btn_warPoints;
	public Transform btn_attacks;
	public Transform btn_defends;

    public GUI_ScrollList_Simple scrollList;
    public GUI_GuildWar_TeamInfoRow pr_infoRow;
	public GameObject[] orderArrows;

	/// <summary>
	/// Member data from the server, sorted in place by InitRank and by Sort; it stays null until
	/// the reply arrives.
	/// </summary>
	List<GuildWar_GuildMember> teamInfo;

	/// <summary>
	/// Row instances in display order; while the counts match, team[i] shows teamInfo[i].
	/// </summary>
	private List<GUI_GuildWar_TeamInfoRow> team = new List<GUI_GuildWar_TeamInfoRow>();

	bool asc = true;
	eOrderBy orderBy = eOrderBy.warPoints;

    public override IEnumerator Show(params object[] values)
    {
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
        OnCloseAction = OnClose;

		UpdateSearchOptions();
		pr_infoRow.gameObject.SetActive(false);
		GetTeamInfo();
        yield return base.Show(values);
    }

    protected override void Update()
    {
        base.Update();
        if (inputEnabled && GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btn_close)
            {
                GUI_2D.Instance.StartCoroutine(OnClose());
            }
			else if (GUI_2D.Instance.tappedObject == btn_rank)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
				// Tapping the active column flips the direction. Switching to rank or name starts
				// ascending, while war points, attacks and defends start descending.
				asc = orderBy == eOrderBy.rank ? !asc : true;
				orderBy = eOrderBy.rank;
				UpdateSearchOptions();
				Sort();
			}
			else if (GUI_2D.Instance.tappedObject == btn_name)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
				asc = orderBy == eOrderBy.name ? !asc : true;
				orderBy = eOrderBy.name;
				UpdateSearchOptions();
				Sort();
			}
			else if (GUI_2D.Instance.tappedObject == btn_warPoints)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
				asc = orderBy == eOrderBy.warPoints ? !asc : false;
				orderBy = eOrderBy.warPoints;
				UpdateSearchOptions();
				Sort();
			}
			else if (GUI_2D.Instance.tappedObject == btn_attacks)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
				asc = orderBy == eOrderBy.attacks ? !asc : false;
				orderBy = eOrderBy.attacks;
				UpdateSearchOptions();
				Sort();
			}
			else if (GUI_2D.Instance.tappedObject == btn_defends)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
				asc = orderBy == eOrderBy.defends ? !asc : false;
				orderBy = eOrderBy.defends;
				UpdateSearchOptions();
				Sort();
			}
        }
    }

	private void UpdateSearchOptions()
	{
		for (int i = 0; i < orderArrows.Length; i++)
		{
			// Only the arrow whose index matches is active: attacks (3) descending gives 3*2+1 =
			// 7, so only orderArrows[7] is lit.
			orderArrows[i].SetActive((int)orderBy * 2 + (asc ? 0 : 1) == i);
		}
	}


	private void Sort()
	{
		// Header taps made before the server reply only move the arrow.
		if (teamInfo == null)
		{
			return;
		}

		switch (orderBy)
		{
			case eOrderBy.attacks:
				if (asc)
				{
					// Each comparer ends on UserID, so members with equal keys still get a fixed
					// order; List.Sort is unstable and would otherwise shuffle ties.
					teamInfo.Sort(delegate (GuildWar_GuildMember m1, GuildWar_GuildMember m2) {
						if (m2.Attacks != m1.Attacks)
						{
							return m1.Attacks.CompareTo(m2.Attacks);
						}
						return m1.UserID.CompareTo(m2.UserID);
					});
				}
				else
				{
					teamInfo.Sort(delegate (GuildWar_GuildMember m1, GuildWar_GuildMember m2) {
						if (m2.Attacks != m1.Attacks)
						{
							return m2.Attacks.CompareTo(m1.Attacks);
						}
						return m2.UserID.CompareTo(m1.UserID);
					});
				}
				break;
			case eOrderBy.defends:
				if (asc)
				{
					teamInfo.Sort(delegate (GuildWar_GuildMember m1, GuildWar_GuildMember m2) {
						if (m2.Defends != m1.Defends)
						{
							return m1.Defends.CompareTo(m2.Defends);
						}
						return m1.UserID.CompareTo(m2.UserID);
					});
				}
				else
				{
					teamInfo.Sort(delegate (GuildWar_GuildMember m1, GuildWar_GuildMember m2) {
						if (m2.Defends != m1.Defends)
						{
							return m2.Defends.CompareTo(m1.Defends);
						}
						return m2.UserID.CompareTo(m1.UserID);
					});
				}
				break;
			case eOrderBy.name:
				if (asc)
				{
					teamInfo.Sort(delegate (GuildWar_GuildMember m1, GuildWar_GuildMember m2) {
						if (m2.Name != m1.Name)
						{
							return m1.Name.CompareTo(m2.Name);
						}
						return m1.UserID.CompareTo(m2.UserID);
					});
				}
				else
				{
					teamInfo.Sort(delegate (GuildWar_GuildMember m1, GuildWar_GuildMember m2) {
						if (m2.Name != m1.Name)
						{
							return m2.Name.CompareTo(m1.Name);
						}
						return m2.UserID.CompareTo(m1.UserID);
					});
				}
				break;
			case eOrderBy.rank:
				if (asc)
				{
					// Rank comes from InitRank as 1..n, so there are no ties in it, and ascending
					// lists rank 1, the most war points, first.
					teamInfo.Sort(delegate (GuildWar_GuildMember m1, GuildWar_GuildMember m2) {
						if (m2.Rank != m1.Rank)
						{
							return m1.Rank.CompareTo(m2.Rank);
						}
						if (m2.Attacks != m1.Attacks)
						{
							return m1.Attacks.CompareTo(m2.Attacks);
						}
						if (m2.Defends != m1.Defends)
						{
							return m1.Defends.CompareTo(m2.Defends);
						}
						return m2.UserID.CompareTo(m1.UserID);
					});
				}
				else
				{
					teamInfo.Sort(delegate (GuildWar_GuildMember m1, GuildWar_GuildMember m2) {
						if (m2.Rank != m1.Rank)
						{
							return m2.Rank.CompareTo(m1.Rank);
						}
						if (m2.Attacks != m1.Attacks)
						{
							return m2.Attacks.CompareTo(m1.Attacks);
						}
						if (m2.Defends != m1.Defends)
						{
							return m2.Defends.CompareTo(m1.Defends);
						}
						return m1.UserID.CompareTo(m2.UserID);
					});
				}
				break;
			// Covers warPoints. The descending branch uses the same keys and tie order as
			// InitRank, so it reproduces the rank order.
			default:
				if (asc)
				{
					teamInfo.Sort(delegate (GuildWar_GuildMember m1, GuildWar_GuildMember m2) {
						if (m2.WarPoints != m1.WarPoints)
						{
							return m1.WarPoints.CompareTo(m2.WarPoints);
						}
						if (m2.Attacks != m1.Attacks)
						{
							return m1.Attacks.CompareTo(m2.Attacks);
						}
						if (m2.Defends != m1.Defends)
						{
							return m1.Defends.CompareTo(m2.Defends);
						}
						return m2.UserID.CompareTo(m1.UserID);
					});
				}
				else
				{
					teamInfo.Sort(delegate (GuildWar_GuildMember m1, GuildWar_GuildMember m2) {
						if (m2.WarPoints != m1.WarPoints)
						{
							return m2.WarPoints.CompareTo(m1.WarPoints);
						}
						if (m2.Attacks != m1.Attacks)
						{
							return m2.Attacks.CompareTo(m1.Attacks);
						}
						if (m2.Defends != m1.Defends)
						{
							return m2.Defends.CompareTo(m1.Defends);
						}
						return m1.UserID.CompareTo(m2.UserID);
					});
				}
				break;
		}

		// Existing rows are reused when the counts match; otherwise they are rebuilt.
		RefreshMembers();
	}

	void OnEnable()
	{
	}

    void OnDisable()
    {
    }

    public override void PrepareShowAnim()
    {
        GUIAnimation.PrepareAnimation(go_anim);
    }

    public override IEnumerator PlayShowAnim()
    {
        yield return GUIAnimation.PlayShowAnim_TOP(go_anim);
    }

    public override IEnumerator PlayHideAnim()
    {
        yield return GUIAnimation.PlayHideAnim_BOTTOM(go_anim);
    }

    private IEnumerator OnClose()
    {
        // The guard keeps a second close tap from starting another CloseIE while the first is
        // still running.
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
            yield return GUI_2D.Instance.CloseIE(this);
        }
    }

  

    private void InitMembers()
    {
		// Old rows are destroyed first, so repeated calls never stack rows in the container.
		for (int i = 0; i < team.Count; i++)
		{
			Destroy(team[i].gameObject);
		}
		team.Clear();
	
		if (teamInfo != null)
		{
			GUI_GuildWar_TeamInfoRow item;
			// i counts only the rows created, while j walks teamInfo, so null members leave no gap
			// in the layout.
			int i = 0;
            float y = 165;
			for (int j = 0; j < teamInfo.Count; j++)
			{
				if (teamInfo[j] != null)
				{
					item = Instantiate(pr_infoRow, scrollList.container) as GUI_GuildWar_TeamInfoRow;
	                item.transform.localScale = V3.one;
	                // The first row sits at y = 165 and each next row 70 lower; the fourth row (i
	                // = 3) is at 165 - 210 = -45.
	                item.transform.localPosition = new Vector3(0, y - i * ROW_HEIGHT, 0f);
					item.gameObject.SetActive(true);
					item.Init(teamInfo[j]);
					team.Add(item);
					i++;
				}
            }
			// The scroll range is the total row height minus 550, never below minContainerPos. For
			// example, 10 rows give 700 - 550 = 150, while 7 rows give -60 and fall back to the
			// minimum.
			scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, i * ROW_HEIGHT - 550);
			scrollList.SetScrollPositionY(0f);
		}
	}

	private void RefreshMembers()
	{
		// A list with null members leaves team shorter than teamInfo, so such lists always take
		// the rebuild path.
		if (teamInfo == null ||
			team.Count != teamInfo.Count)
		{
			InitMembers();
			return;
		}

		// Rows are re-initialised with the newly sorted data, so row k shows the k-th member after
		// the sort.
		for (int i = 0; i < teamInfo.Count && i < team.Count; i++)
		{
			if (teamInfo[i] != null && team[i] != null)
			{
				team[i].Init(teamInfo[i]);
			}
		}
		scrollList.SetScrollPositionY(0f);
	}

	private void GetTeamInfo()
	{
		// The reply comes back later through OnTeamInfoArrived; until then the list stays empty.
		GuildWarManager.Instance.GuildWar_GetMyGuildWarInfo(OnTeamInfoArrived);
	}

	private IEnumerator OnTeamInfoArrived(params object[] values)
	{
		// Incase we've been pooled / destroyed since the request went out
		if (this == null || gameObject == null) yield break;

		if (values != null && values.Length > 0 && values[0] != null)
		{
			// A reply of any other type, or an empty one, leaves teamInfo and the rows unchanged.
			if (values[0] is List<GuildWar_GuildMember>)
			{
				teamInfo = values[0] as List<GuildWar_GuildMember>;
				// Rows are built in war-points order with Rank filled in, whatever column is
				// selected, until the next header tap calls Sort.
				InitRank();
				InitMembers();
			}
		}
		yield return null;
	}

	private void InitRank()
	{
		if (teamInfo != null)
		{
			// Sort by war points
			teamInfo.Sort(delegate (GuildWar_GuildMember m1, GuildWar_GuildMember m2) {
				if (m2.WarPoints != m1.WarPoints)
				{
					return m2.WarPoints.CompareTo(m1.WarPoints);
				}
				if (m2.Attacks != m1.Attacks)
				{
					return m2.Attacks.CompareTo(m1.Attacks);
				}
				if (m2.Defends != m1.Defends)
				{
					return m2.Defends.CompareTo(m1.Defends);
				}
				return m1.UserID.CompareTo(m2.UserID);
			});

			// Assign rank
			for (int i = 0; i < teamInfo.Count; i++)
			{
				teamInfo[i].Rank = i + 1; // Rank 1 is top
			}
		}
	}

	/// <summary>
	/// Builds random test data. It first pads User.Me.guildData.members up to 30 entries with
	/// generated members named like "Clone_07", and those are added to that list itself. It then
	/// makes one entry per member with attacks and defends from 0 to 24, and war points equal to
	/// attacks times a random factor from 100 to 399.
	/// </summary>
	private List<GuildWar_GuildMember> GetFakeWarInfo()
	{
		List<GuildWar_GuildMember> gwiList = new List<GuildWar_GuildMember>();
		GuildWar_GuildMember gwi;

		// The loop starts at the current member count, so nothing is added when there are already
		// 30 or more members.
		for (int i = User.Me.guildData.members.Count; i < 30; i++)
		{
			UserInfo member = new UserInfo(UnityEngine.Random.Range(50000, 45000));
			member.Name = "Clone_" + i.ToString("D2");
			member.GuildRank = UnityEngine.Random.Range(0, 3);
			User.Me.guildData.members.Add(member);
		}

		foreach (UserInfo ginfo in User.Me.guildData.members)
		{
			gwi = new GuildWar_GuildMember();
			gwi.Rank = 0;
			gwi.Attacks = UnityEngine.Random.Range(0, 25);
			gwi.Defends = UnityEngine.Random.Range(0, 25);
			gwi.WarPoints = gwi.Attacks * UnityEngine.Random.Range(100, 400);
			gwi.UserID = ginfo.ID;
			gwi.Name = ginfo.Name;
			gwi.GuildRank = ginfo.GuildRank;
			gwiList.Add(gwi);
		}
		return gwiList;
	}
}
