/*
 * Shows the weapon class tabs, each with a count of available weapons, and a horizontal row of
 * weapon cards for the chosen class so the player can pick a weapon. Start fills the four count
 * labels and opens the class of the currently selected weapon. Update sends each tap either to
 * SwitchToClass or to SelectWeapon. SwitchToClass moves the highlight marker under the chosen tab
 * and rebuilds the cards through InitScrollList, which destroys the old cards before spawning new
 * ones. The selection itself is handed to the GUI_Weapons menu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GUI_Weapons_GunSelection : GUI_Weapons_MenuBase 
{
	public GameObject go_anim_comp;

	[Header("Class selection")]
	public Transform btn_class_1;
	public Transform btn_class_2;
	public Transform btn_class_3;
	public Transform btn_class_4;
	
	public TextMesh lbl_class_1_count;
	public TextMesh lbl_class_2_count;
	public TextMesh lbl_class_3_count;
	public TextMesh lbl_class_4_count;
	
	public Transform goClassBtnSelection;

	[Header("Weapon selection")]
	public GUI_ScrollList_Simple scrollList;
	public GUI_BattleCard_Weapon go_scrollListItem;

	List<GUI_BattleCard_Weapon> goScrollListItems = new List<GUI_BattleCard_Weapon>();

	/// <summary>
	/// Class currently shown; SwitchToClass compares against it so tapping the active tab does not
	/// rebuild the list.
	/// </summary>
	eWeaponCollection selectedTier;
    
	// Use this for initialization
	void Start () 
	{
		GarageCamera.instance.isGarage = true;
		
		// Each label shows how many weapons GetAvailableWeaponsForClass returns for one class,
		// formatted with Util.FormatCash.
		lbl_class_1_count.SetText(Util.FormatCash(User.Me.GetAvailableWeaponsForClass(new List<eWeaponCollection>() { eWeaponCollection.rifle }, true).Count), eFont.Font1, true, true);
		lbl_class_2_count.SetText(Util.FormatCash(User.Me.GetAvailableWeaponsForClass(new List<eWeaponCollection>() { eWeaponCollection.shotgun }, true).Count), eFont.Font1, true, true);
		lbl_class_3_count.SetText(Util.FormatCash(User.Me.GetAvailableWeaponsForClass(new List<eWeaponCollection>() { eWeaponCollection.minigun }, true).Count), eFont.Font1, true, true);
		lbl_class_4_count.SetText(Util.FormatCash(User.Me.GetAvailableWeaponsForClass(new List<eWeaponCollection>() { eWeaponCollection.rifle_turret }, true).Count), eFont.Font1, true, true);
		
		// Opens on the class that holds the user's currently selected weapon.
		SwitchToClass(WeaponDatas.GetDatas(User.Me.SelectedWeapon).collection);

		GUI_2D.Instance.HideBackgrounds(true);
	}
	
	void Update() 
	{
		// Nothing happens on frames with no tap, or while the menu's input is disabled.
		if (GUI_2D.Instance.tappedObject == null || !inputEnabled)
		{
			return;
		}

		if (GUI_2D.Instance.tappedObject == btn_class_1)
		{
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			SwitchToClass(eWeaponCollection.rifle);
		}
		else if (GUI_2D.Instance.tappedObject == btn_class_2)
		{
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			SwitchToClass(eWeaponCollection.shotgun);
		}
		else if (GUI_2D.Instance.tappedObject == btn_class_3)
		{
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			SwitchToClass(eWeaponCollection.minigun);
		}
		else if (GUI_2D.Instance.tappedObject == btn_class_4)
		{
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			SwitchToClass(eWeaponCollection.rifle_turret);
		}
		else
		{
			// A tap that is not on a class tab is matched against the spawned cards, and a match
			// forwards that card's PartID with force set to true.
			for (int i = 0; i < goScrollListItems.Count; i++)
			{
				if (GUI_2D.Instance.tappedObject == goScrollListItems[i].transform)
				{
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
					SelectWeapon(goScrollListItems[i].Weapon.PartID, true);
				}
			}
		}
	}
	
	void SwitchToClass(eWeaponCollection tier)
	{
		if (selectedTier == tier)
		{
			return;
		}

		selectedTier = tier;
		
		// Only x is taken from the tab, so the marker keeps its own y and z.
		Vector3 position = goClassBtnSelection.transform.position;
		
		switch (selectedTier)
		{
			case eWeaponCollection.rifle: position.x = btn_class_1.transform.position.x; break;
			case eWeaponCollection.shotgun: position.x = btn_class_2.transform.position.x; break;
			case eWeaponCollection.minigun: position.x = btn_class_3.transform.position.x; break;
			case eWeaponCollection.rifle_turret: position.x = btn_class_4.transform.position.x; break;
		}
		
		goClassBtnSelection.transform.position = position;

		// The card list is rebuilt only when the class actually changes, because of the early
		// return above.
		InitScrollList();
	}

	void InitScrollList()
	{
		// First destroy all old items
		for (int i = 0; i < goScrollListItems.Count; i++)
		{
			// Old cards are destroyed and the list is cleared, so the tap matching in Update only
			// sees the current class's cards.
			Destroy(goScrollListItems[i].gameObject);
		}

		goScrollListItems.Clear();

		List<WeaponDatas> weaponsOfTier = User.Me.GetAvailableWeaponsForClass(new List<eWeaponCollection>() { selectedTier });

		for (int i = 0; i < weaponsOfTier.Count; i++)
		{
			GUI_BattleCard_Weapon newBattleCardWeapon = GUI_BattleCard_Weapon.Spawn(scrollList.container);
			// Cards sit 300 units apart, starting at 150: card 0 is at x=150, card 1 at 450 and
			// card 2 at 750.
			newBattleCardWeapon.transform.localPosition = new Vector3(150 + 300 * i, 0, 0.1f);
			newBattleCardWeapon.Init(User.Me.Inventory.GetWeaponSaveData(weaponsOfTier[i].partID), null);
			goScrollListItems.Add(newBattleCardWeapon);
		}

		// Leftmost scroll limit is the screen width minus the total card width: a width of 1280
		// with 6 cards gives 1280−1800 = −520. With 3 cards it gives 380, and Mathf.Min caps that
		// at maxContainerPos when the cards already fit.
		scrollList.minContainerPos = Mathf.Min(CGame.GetScreenWidth(true) - (goScrollListItems.Count * 300), scrollList.maxContainerPos);
		
	}

	
	public void SelectWeapon(int weaponID, bool force = false)
	{		
		// Selection is delegated to the GUI_Weapons menu, which receives the weapon id and force
		// flag unchanged.
		GUI_2D.Instance.Get<GUI_Weapons>().SelectWeapon(weaponID, force);
	}

}
