/*
 * Displays a guild war event report, passed as the first argument to Show, as a scrolling list of
 * rows under a title. Show hides the row template and then either rebuilds the rows from the
 * report or empties the popup. Refresh and Clear both destroy the rows tracked in warList before
 * doing anything else. Update closes the popup when the close button is tapped while input is
 * enabled.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class GUI_GuildWarEvent_WarReportPopup : GUI_Base
{
	/// <summary>
	/// Vertical gap between spawned rows in the container's local units; Refresh also uses it to
	/// work out the scroll range.
	/// </summary>
	private const float ROW_HEIGHT				= 55;
	
	public Transform	btn_close;
	public GameObject	go_anim;
	
	public TextMesh		lbl_title;				///< title text set from database.
	public GUI_ScrollList_Simple scrollList;	///< reference to the scroll list for the log rows.
	public GUI_WarReportRow go_warReportRowPrefab;	///< row object that must be connected in inspector.

	private GuildWarEvent_WarReport warReport = null;
	/// <summary>
	/// Rows spawned by Refresh; they must be destroyed before rebuilding, or the old rows stay
	/// under the scroll container.
	/// </summary>
	private List<GUI_WarReportRow> warList = new List<GUI_WarReportRow>();

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		
		gameObject.SetActive(true);
		
		OnCloseAction	= OnClose;
		// Update and OnClose act only while inputEnabled is true, so taps are ignored from here
		// on.
		inputEnabled	= false;
		
		// hide prefabs.
		go_warReportRowPrefab.gameObject.SetActive( false );

		// Any other argument falls through to Clear, which leaves an empty title and no rows.
		if(values.Length > 0  && values[0] != null && values[0] is GuildWarEvent_WarReport)
		{
			warReport = (GuildWarEvent_WarReport)values[0];
			Refresh();
		}
		else
		{
			Clear();
		}

		yield return base.Show();
		
		// Keeps the coroutine running until the popup is hidden, so a caller yielding on Show
		// waits for the close.
		while (isShown)
			yield return 0;
	}
	
	//------------------------------------------------------------------------
	protected override void Update()
	{
		base.Update();
		
		if(inputEnabled == true && GUI_2D.Instance.tappedObject != null)
		{
			if(GUI_2D.Instance.tappedObject == btn_close)
			{
				GUI_2D.Instance.StartCoroutine(OnClose());
			}
		}
	}
	
	//------------------------------------------------------------------------
	public override void PrepareShowAnim()
	{
		GUIAnimation.PrepareAnimation( go_anim );
	}
	
	//------------------------------------------------------------------------
	public override IEnumerator PlayShowAnim()
	{
		yield return GUIAnimation.PlayShowAnim_TOP( go_anim );
	}
	
	//------------------------------------------------------------------------
	public override IEnumerator PlayHideAnim()
	{
		yield return GUIAnimation.PlayHideAnim_BOTTOM( go_anim );
	}
	
	//------------------------------------------------------------------------
	IEnumerator OnClose()
	{
		// The first call turns input off, so a second tap or OnCloseAction cannot start another
		// close.
		if(inputEnabled == true)
		{
			inputEnabled		= false;
			
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
			
			yield return ( GUI_2D.Instance.CloseIE( this ) );
		}
	}

	//------------------------------------------------------------------------
	// we have to refresh the list and create the warReport entries again and again.
	void Refresh()
	{
		for (int i = 0; i < warList.Count; i++)
		{
			Destroy(warList[i].gameObject);
		}
		warList.Clear();

		lbl_title.SetText(warReport.EventName, eFont.Font1, true, true);
		
		if(null != warReport && null != warReport.warList)
		{
			GUI_WarReportRow l_rowObj;
			int l_iEntryCount = 0;
			// With this start and ROW_HEIGHT 55, the first row sits at y 220 and the third at 220
			// - 2 * 55 = 110.
			float l_fFirstEntryY = 220;
			
			for (int i = 0; i < warReport.warList.Count; i++)
			{
				if (warReport.warList[i] != null)
				{
					l_rowObj = Instantiate(go_warReportRowPrefab, scrollList.container) as GUI_WarReportRow;
					l_rowObj.transform.localScale = Vector3.one;
					// Uses the count of placed rows rather than i, so null report entries leave no
					// gap.
					l_rowObj.transform.localPosition = new Vector3 (0, l_fFirstEntryY - (l_iEntryCount * ROW_HEIGHT) , 0);
					l_rowObj.gameObject.SetActive(true);
					
					l_rowObj.Init(warReport.warList[i]);
					
					warList.Add (l_rowObj);
					
					l_iEntryCount++;
				}
			}

			// Example: 20 rows give 20 * 55 - 590 = 510 of scroll range; 5 rows give a negative
			// value, so minContainerPos is used instead.
			scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, l_iEntryCount * ROW_HEIGHT - 590);

			scrollList.SetScrollPositionY(0); // scroll top since we have a new set of rows.

			go_warReportRowPrefab.gameObject.SetActive(false);
		}
	}
	
	//------------------------------------------------------------------------
	void Clear()
	{
		lbl_title.SetText(string.Empty, eFont.Font1, true, true);
		for (int i = 0; i < warList.Count; i++)
		{
			Destroy(warList[i].gameObject);
		}
		warList.Clear();
	}
}
