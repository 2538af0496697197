/*
 * One row of the country list, showing a flag and a name. It calls its callback with the country
 * ID when its select button is tapped. The first Init looks up the flag and name from the ID, and
 * the second is handed them ready-made. Update checks each frame whether the button was tapped,
 * and does nothing if no callback was given.
 */
using UnityEngine;

public class GUI_Country : MonoBehaviour
{
	public ZZSprite zzs_flag;
	public TextMesh lbl_name;
	public Transform btn_select;
	
	private int countryID;
	private System.Action<int> callback;

	public void Init(int countryID, System.Action<int> callback = null)
	{
		this.countryID   = countryID;
		this.callback    = callback;

		ZZSpriteData.eZZSprite sprite = CountryDatas.GetCountryFlag(countryID);
		zzs_flag.Set(sprite);
		lbl_name.SetText(CountryDatas.GetCountryName(sprite),  eFont.Font1);
	}

	public void Init(int countryID, ZZSpriteData.eZZSprite flag, string name, System.Action<int> callback = null)
	{
		this.countryID   = countryID;
		this.callback    = callback;

		zzs_flag.Set(flag);
		lbl_name.SetText(name,  eFont.Font1);
	}

	public void Update()
	{
		if(GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.tappedObject == btn_select)
		{
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			if (callback != null)
			{
				callback(countryID);
			}
		}
	}
}
