using System.Collections;

public class GUI_Map2 : GUI_Base
{
	#region Unity_Functions

	protected override void Update()
	{
		base.Update();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	#endregion Unity_Functions

	#region New_Functions

	public System.Collections.IEnumerator OnClose()
	{
		yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_QuitPopup>());
	}

	#endregion New_Functions

	#region Override_Functions

	public override System.Collections.IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);

		// set close button action		
		OnCloseAction = OnClose;

		// validation: selected vehicle is locked        
		if (!User.Me.Inventory.HasVehicle(User.SelectedVehicle))
		{
			// The last valid vehicle of the selected tier is used only if still owned; otherwise
			// the muscle car is the fallback. SetSelectedVehicle also reloads the garage model, so
			// it matches the corrected vehicle.
			int lastValidVehicle;
			if (User.Me.LastValidSelectedVehicle.TryGetValue(User.LastSelectedTier, out lastValidVehicle) && User.Me.Inventory.HasVehicle(lastValidVehicle))
			{
				yield return User.Me.SetSelectedVehicle(lastValidVehicle);
			}
			else
			{
				yield return User.Me.SetSelectedVehicle((int)eVehicle.musclecar);
			}
		}

		// validation: check if user has weapon required for selected tier
		User.CheckWeapon();

		// The base show runs after the vehicle and weapon checks, so the screen opens with a valid
		// selection.
		yield return GUI_2D.Instance.StartCoroutine(base.Show(values));

		GUI_2D.Instance.ShowTopBar(transform, false);

		GUI_2D.Instance.guiNotification.ShowNotifications();

		if(GUI_2D.Instance.guiMap != null) GUI_2D.Instance.guiMap.Refresh();

		// While a level-up is pending, map tutorials wait so they do not stack on the level-up
		// flow.
		if (!MissionSystem.needToHandleLevelUp)
		{
			MenuTutorial.CheckMapShowedTutorials();

			MenuTutorial.CheckTutorialsAfterLevelUp();
		}

		if (GUI_2D.Instance.guiMap != null)
		{
			if (GUI_2D.Instance.guiMap.guiMissionInfo.highlight_buttons != null &&
				GUI_2D.Instance.guiMap.guiMissionInfo.highlight_buttons.Count > 0)
			{
				// Each info panel's highlight buttons are appended on every show; lists that are
				// null or empty are skipped.
				highlight_buttons.AddRange(GUI_2D.Instance.guiMap.guiMissionInfo.highlight_buttons);
			}
			
			if (GUI_2D.Instance.guiMap.guiEnduranceInfo.highlight_buttons != null &&
				GUI_2D.Instance.guiMap.guiEnduranceInfo.highlight_buttons.Count > 0)
			{
				highlight_buttons.AddRange(GUI_2D.Instance.guiMap.guiEnduranceInfo.highlight_buttons);
			}

			if (GUI_2D.Instance.guiMap.guiChallengeInfo.highlight_buttons != null &&
				GUI_2D.Instance.guiMap.guiChallengeInfo.highlight_buttons.Count > 0)
			{
				highlight_buttons.AddRange(GUI_2D.Instance.guiMap.guiChallengeInfo.highlight_buttons);
			}
			
			if (GUI_2D.Instance.guiMap.guiExploreInfo.highlight_buttons != null &&
				GUI_2D.Instance.guiMap.guiExploreInfo.highlight_buttons.Count > 0)
			{
				highlight_buttons.AddRange(GUI_2D.Instance.guiMap.guiExploreInfo.highlight_buttons);
			}
		}
	}
	#endregion Override_Functions
}
