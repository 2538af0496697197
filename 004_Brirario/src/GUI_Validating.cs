/*
 * Shows a validating screen, skipping a call made while it is already shown, and reveals goLateGUI
 * 0.15 seconds after the base show ends through a delayed Invoke of ShowFullGUI by name.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SocialPlatforms;
using Brirario.Tools.Coroutines;

public class GUI_Validating : GUI_Base
{
	public GameObject goLateGUI;

	public override IEnumerator Show (params object[] values)
	{
		if( isShown == true ) {
			yield break;
		}
		
		if( gameObject != null ) {
			gameObject.SetActive(true);
		}
		
		goLateGUI.SetActive(false);
		
		yield return base.Show();
		
		if( this != null && gameObject != null ) {
			Invoke("ShowFullGUI", 0.15f);
		}
	}
	
	private void ShowFullGUI() {
		goLateGUI.SetActive(true);
	}
}
