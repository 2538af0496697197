/*
 * Shows a newly bought vehicle. Show reads the vehicle data and its part list from the values
 * array, starts loading a vehicle image, runs the base show, and then keeps the coroutine alive
 * until the screen is hidden. The loaded sprite's texture is applied to the car icon and to every
 * listed particle system. Update sends taps to OK, which closes the screen, or to show-me, which
 * closes the screen, selects the vehicle and opens the garage. Both handlers check and clear
 * inputEnabled, so a button acts only once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Brirario.Game.VehicleManaging;

public class GUI_Buy_Car : GUI_Base 
{
	public Transform btn_ok;
	public Transform btn_show_me;
	
	
	public Animation animShow;
	public Animation animShowCar;
	public GameObject car_icon;
	public List<ParticleSystem> car_particles;
	
	private DVehicle dVehicle;
	private List<DPart> dParts;
	
	
	
	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);
		
		inputEnabled = false;
		OnCloseAction = OnOk;
		
		
		// values must hold a DVehicle at index 0 and a List<DPart> at index 1; other types make
		// the cast throw.
		dVehicle = (DVehicle)values[0];
		dParts = (List<DPart>)values[1];

		GUI_2D.Instance.StartCoroutine(VehicleImageLoader.Load(dVehicle.VehicleID, dParts, 256, VehicleImageLoader.eVehicleSource.Player, OnVehicleImageLoaded, VehicleImageLoader.eCacheMode.None));

		
		
		yield return base.Show();
		
		while( isShown == true ) {
			yield return 0;
		}
	}
	
	protected override void Update ()
	{
		base.Update();
		
		if( GUI_2D.Instance.tappedObject != null && inputEnabled == true ) {
			if( GUI_2D.Instance.tappedObject == btn_ok ) {
				GUI_2D.Instance.StartCoroutine(OnOk());
			}
			else if( GUI_2D.Instance.tappedObject == btn_show_me ) {
				GUI_2D.Instance.StartCoroutine( OnShowMe() );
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
	
	private IEnumerator OnOk()
	{
		if( inputEnabled == true ) {
			inputEnabled = false;
			
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			
			yield return GUI_2D.Instance.CloseIE(this);
			GUI_2D.Instance.ShowTopBar(null,false);
		}
	}
	
	private IEnumerator OnShowMe()
	{
		if( inputEnabled == true ) {
			inputEnabled = false;
			
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			
			yield return GUI_2D.Instance.CloseIE(this);
			GUI_2D.Instance.ShowTopBar(null,false);
			
			GUI_Garage.isFirstVisit = false;
			// The garage is only started after this yield completes, so the selection is made
			// before the garage opens.
			yield return User.Me.SetSelectedVehicle(dVehicle.VehicleID);
			
			GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnGarage());
		}
	}
	
	private void OnVehicleImageLoaded(Sprite sp)
	{
		Renderer rnd = car_icon.GetComponent<Renderer>();
		rnd.material.shader = Shader.Find("DorleVio/GUI/cgTransparentAlphablended");
		rnd.material.mainTexture = sp.GetTextureRGB();
		
		foreach (ParticleSystem ps in car_particles) {
			// Each particle's start size follows the sprite's horizontal scale, and its material
			// gets the same texture as the icon under an additive shader.
			ps.startSize = sp.scale.x;
			rnd = ps.GetComponent<Renderer>();
			rnd.material.shader = Shader.Find("DorleVio/GUI/cgTransparentAdditive");
			rnd.material.mainTexture = sp.GetTextureRGB();	
		}

	}
}
