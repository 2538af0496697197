/*
 * Shows one guild membership request as a row of text labels and opens the applicant's user info
 * when its button is tapped. Init must run first: it stores the request that both Refresh and
 * Update read, then fills the labels once.
 */
using Beldavo;
using UnityEngine;

public class GUI_GuildApplicantInfo : MonoBehaviour
{
	#region CONST

	#endregion CONST

	#region DELEGATES

	#endregion DELEGATES

	#region VARS

	public TextMesh lbl_name;
	public TextMesh lbl_vipLevel;
	public TextMesh lbl_prestige;
	public TextMesh lbl_cars;
	public TextMesh lbl_weapons;
    public Transform btn_userInfo;
    
    private GuildMembershipRequest request;
	
	#endregion VARS

	#region PROPERTIES

	#endregion PROPERTIES
	
	#region FUNCITONS

	public void Init(GuildMembershipRequest request)
	{
		this.request = request;

		Refresh();
    }

    public void Update()
    {
        // Each frame this compares GUI_2D's tapped object with the info button. The request itself
        // is passed along so the user info view gets the whole application.
        if (GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btn_userInfo)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowUserInfo(request.userID, eUserInfoDepth.guildMember, request));
            }
        }
    }
    
	private void Refresh()
	{
		lbl_name.SetText(request.name);
		lbl_vipLevel.SetText(Util.FormatCash(request.vipPoint));
		lbl_prestige.SetText(Util.FormatCash(request.prestige));
		lbl_cars.SetText(Util.FormatCash(request.cars));
		lbl_weapons.SetText(Util.FormatCash(request.weapons));
	}
    
	#endregion FUNCITONS

	#region CORUTINES

	#endregion CORUTINES
}
