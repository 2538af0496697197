/*
 * Lets the user pick one of two fixed accounts while User.ID is -1. OnGUI draws both buttons only
 * in that case, and a pick sets the ID, age 30 and the avatar and social-name flags, then closes
 * the panel.
 */
using System.Collections;
using UnityEngine;

public class GUI_PlayerSelection : GUI_Base
{
	public override IEnumerator Show(params System.Object[] values)
	{
		gameObject.SetActive(true);
		OnCloseAction = null;
		yield return base.Show(values);

		// Show keeps running until the panel closes, so a caller that yields on Show waits for the
		// pick.
		while (isShown)
		{
			yield return 0;
		}
	}

	void OnGUI()
	{
		if (User.ID == -1)
		{
			if (GUI.Button(new Rect(100, 200, 200, 200), "PLAYER ONE"))
			{
				User.ID = 1429508;
				User.Me.Age = 30;
				User.IsAvatarSet = true;
				User.IsSocialNameSet = true;
				GUI_2D.Instance.StartCoroutine(OnClose());
			}
			if (GUI.Button(new Rect(350, 200, 200, 200), "PLAYER TWO"))
			{
				User.ID = 1429667;
				User.Me.Age = 30;
				User.IsAvatarSet = true;
				User.IsSocialNameSet = true;
				GUI_2D.Instance.StartCoroutine(OnClose());
			}
		}
	}

	IEnumerator OnClose()
	{
		yield return GUI_2D.Instance.CloseIE(this);
	}
}
