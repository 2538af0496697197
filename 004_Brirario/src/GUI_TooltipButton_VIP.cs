/*
 * Each frame, when this object is the tapped object of GUI_2D, parses the level from the lbl_vip
 * child's text and shows a VIP tooltip anchored to this object.
 */
using UnityEngine;

public class GUI_TooltipButton_VIP : MonoBehaviour
{
	private void Update()
	{
		if (GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.tappedObject == transform)
		{
			int result = 1;
			int.TryParse(transform.Find("lbl_vip").GetComponent<GUI_TextMesh>().text, out result);
			GUI_2D.Instance.Show<GUI_Tooltip>(new object[1]
			{
				new GUI_Tooltip.TooltipData_VIP
				{
					parent = transform,
					level = result
				}
			});
		}
	}
}
