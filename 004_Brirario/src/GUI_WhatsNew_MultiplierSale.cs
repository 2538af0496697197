/*
 * Shows a percentage bonus as a multiplier: param 50 becomes X1.5.
 */
using UnityEngine;

public class GUI_WhatsNew_MultiplierSale : MonoBehaviour {

	public TextMesh lbl_value;
	
	public void Init (int param)
	{
		lbl_value.SetText("X" + ((100f + param) / 100f).ToString("0.##"), eFont.Font1);
	}
}
