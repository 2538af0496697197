/*
 * Fills a What's New card for a PvP tournament with its name, description and start–end dates. An
 * unknown arena ID leaves the labels unchanged.
 */
using UnityEngine;

public class GUI_WhatsNew_NewPvP : MonoBehaviour
{
	public TextMesh lbl_arenaName;
	public TextMesh lbl_description;
	public TextMesh lbl_date;


	public Transform tr_background;

	private int arenaID;

	public float Width { get { return tr_background.localScale.x; } }
	public float Height { get { return tr_background.localScale.y; } }

	public void Init (int arenaID)
	{
		this.arenaID = arenaID;

		PVPTournamentData data = PvPManager.GetTournamentData(arenaID);

		if(data != null) {

			lbl_arenaName.SetText(data.Name, eFont.Font1);
			lbl_description.SetText(data.Description, eFont.Font1);
			// The dates use the current culture's short date format and are joined by a dash.
			lbl_date.SetText(data.StartTime.ToShortDateString() + "-" + data.EndTime.ToShortDateString(), eFont.Font1);
		}
	}
}
