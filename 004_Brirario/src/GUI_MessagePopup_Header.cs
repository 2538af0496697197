/*
 * Shows one server message as a list header with its title, date and icon. Init binds the message
 * and starts the header unselected, and Select toggles the selection marker. The Message property
 * returns the bound message.
 */
using UnityEngine;

public class GUI_MessagePopup_Header : MonoBehaviour
{
	public TextMesh lbl_title;
	public TextMesh lbl_date;

	public Transform btn_bgr;

	public GameObject go_selected;
	public ZZSprite zzMessageIcon;

	private ServerMessage message;

	public ServerMessage Message
	{
		get { return message; }
	}

	public void Init(ServerMessage message)
	{
		this.message = message;
		lbl_title.SetText(this.message.Title);
		lbl_date.SetText(this.message.GetActiveDateToString());

		zzMessageIcon.Set(message.GetSprite());

		go_selected.SetActive(false);
	}
	 
	public void Select(bool select)
	{
		go_selected.SetActive(select);
	}
}
