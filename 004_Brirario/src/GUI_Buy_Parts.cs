/*
 * Confirms a bought part and installs it. Show stores the vehicle and part IDs, looks up the
 * part's placement on the current vehicle, and waits until the screen is hidden. Install-it closes
 * the screen, builds a temporary vehicle from inventory data, sets the part up on it, destroys it,
 * and then sets the part up on the current vehicle. Install-and-show-it instead selects the
 * vehicle and moves to customization through the static ShowTimerCustomizationIE.
 */
using UnityEngine;
using System.Collections;

public class GUI_Buy_Parts : GUI_Base 
{
	public Transform btn_install_and_showit;
	public Transform btn_install_it;
	
	
	public Animation animShow;
	public Animation animShowCar;
	public Transform goPart;
	public Transform goParticle;
	
	private int vehicleID;
	private int partID;
	private ePartPlacement placementID;
	
	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);
		
		OnCloseAction = OnInstallIt;
		inputEnabled = false;
		vehicleID = (int)values[0];
		partID = (int)values[1];
		
		// Front bumper is kept when there is no current vehicle or the vehicle lacks the part.
		placementID = ePartPlacement.FrontBumper;
		Vehicle vehicle = CGame.Instance.GetVehicle();
		if( vehicle != null ) {
			Part p = vehicle.GetPart(partID);
			if( p != null ) {
				placementID = p.resourceData.PartPlacement;
			}
		}
		
		goPart.gameObject.SetActive(true);
		goParticle.gameObject.SetActive(true);
		
		yield return base.Show();
		
		while( isShown == true ) {
			yield return 0;
		}
	}
	
	protected override void Update ()
	{
		base.Update();
		
		if( GUI_2D.Instance.tappedObject != null && inputEnabled == true ) {
			if( GUI_2D.Instance.tappedObject == btn_install_and_showit ) {
				GUI_2D.Instance.StartCoroutine(OnInstallAndShowIt());
			} else if( GUI_2D.Instance.tappedObject == btn_install_it ) {
				GUI_2D.Instance.StartCoroutine(OnInstallIt());
			} 
		}
	}
	
	public override IEnumerator PlayShowAnim ()
	{		
		float val = animShow.GetClip("GUI_Buy_Car").length;
		animShow.Play("GUI_Buy_Car");
		
		animShowCar.Play("GUI_New_Car");
		
		yield return new WaitForSeconds(val);
	}
	
	private IEnumerator OnInstallIt()
	{
		if( inputEnabled == true ) {
			inputEnabled = false;
			
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			
			yield return GUI_2D.Instance.CloseIE(this);
			
			// install for garage car
			bool hasCarChange = User.Me.SelectedVehicle != vehicleID;
			
			Vehicle vehicle = Instantiate(CGame.Instance.storage.GetVehicle(vehicleID)) as Vehicle;	
			vehicle.Init(true, User.Me.Inventory.GetVehicle(vehicleID), User.Me.Inventory.GetParts(vehicleID), false,0);
			// Moves the temporary copy to y = 100000, away from the visible scene.
			vehicle.transform.position = new Vector3(0, 100000, 0);
			Part p = vehicle.GetPart(partID);
			if( p != null ) {
				// Buy-effect flags are set only when the garage is open and the part's vehicle is
				// already selected, so buying for another car does not trigger the effect.
				if( GUI_2D.Instance.Get<GUI_Garage>() != null && hasCarChange == false ) {
					GUI_CarCustomization.lastPartPlacement = p.resourceData.PartPlacement;
					GUI_CarCustomization.lastPartID = p.resourceData.PartID;
					GUI_CarCustomization.needToPlayBuyFX = true;
				}
				
				// The part is set up on the temporary copy first; the copy is then destroyed, and
				// the same part is set up again on the live vehicle if one exists and has it.
				vehicle.vehicleModel.SetUpPart(p, false);
				Destroy(vehicle.gameObject);
				
				vehicle = CGame.Instance.GetVehicle();
				if( vehicle != null ) {
					p = vehicle.GetPart(partID);
					if( p != null ) {
						vehicle.vehicleModel.SetUpPart(p, false);
					}
				}
			} else {
				Destroy(vehicle.gameObject);
			}
		}
	}
	
	private IEnumerator OnInstallAndShowIt()
	{
		if( inputEnabled == true ) {
			inputEnabled = false;
			
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			
			yield return GUI_2D.Instance.CloseIE<GUI_Buy_Parts>();
			GUI_2D.Instance.ShowTopBar(null,false);		
	
			GUI_2D.Instance.StartCoroutine(ShowTimerCustomizationIE(vehicleID, partID));
		}
	}
	
	public static IEnumerator ShowTimerCustomizationIE(int vehicleId, int partID)
	{
		// Does nothing when there is no top bar.
		if( GUI_2D.Instance.guiTopBar != null ) {
		
			bool hasCarChange = false;
			
			// Checked before SetSelectedVehicle, so the comparison uses the vehicle shown before
			// the switch.
			if( CGame.Instance.GetVehicle() == null || CGame.Instance.GetVehicle().vehicleID != vehicleId ) {
				hasCarChange = true;
			}
			
			yield return User.Me.SetSelectedVehicle(vehicleId);
			
			Part p = CGame.Instance.GetVehicle().GetPart(partID);
			
			if( p != null ) {
				GUI_CarCustomization.lastPartPlacement = p.resourceData.PartPlacement;
				GUI_CarCustomization.lastPartID = p.resourceData.PartID;
				GUI_CarCustomization.needToPlayBuyFX = true;
				

				// With the garage open and the same car, customization is steered in place: the
				// category is selected directly, or the garage's customize menu is opened.
				// Otherwise the inventory is closed and customization is opened anew.
				if( GUI_2D.Instance.Get<GUI_Garage>() != null && hasCarChange == false ) {
					if( GUI_CarCustomization.Instance != null ) {
						yield return GUI_CarCustomization.Instance.SelectCategory(GUI_CarCustomization.lastPartPlacement, GUI_CarCustomization.lastPartID);
					} else {
						GUI_2D.Instance.Get<GUI_Garage>().SelectBottomMenu( GUI_Garage.eBottomMenu.customize );			
					}
				} else {
					GUI_2D.Instance.CloseImmediate<GUI_Inventory2>();
					yield return GUI_2D.Instance.OnCustomize();
				}
				
			}
		}
	}
}
