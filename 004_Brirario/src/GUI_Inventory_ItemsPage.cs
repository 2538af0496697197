/*
 * Shows the items tab page. Each Show spawns an item list filtered to token, ammo, socketable,
 * guild war and general categories. During the forge tutorial it tops up bronze vehicle tokens to
 * the bronze-to-silver threshold and shows tutorial step 4. Outside the tutorial, a pending static
 * forgeItem is selected and its forge flow is started. That request is cleared at the end of every
 * Show and on reactivation, so it is used once at most. OnBack closes the parent inventory
 * container.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class GUI_Inventory_ItemsPage : GUI_TabPage
{
	public Transform itemListCompSlot;
	[HideInInspector]
	public GUI_ItemList_Component itemListComp;
	/// <summary>
	/// Static so other screens can set it before this page opens. It is consumed on the next Show.
	/// </summary>
	public static DItem forgeItem = null;

	// ==========================================================================================

	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);

		// A new list component is spawned into the slot on every Show.
		itemListComp = GUI_ItemList_Component.Spawn( itemListCompSlot );
		itemListComp.Init( new HashSet<eItemCategory>( new eItemCategoryComparer() )
		                   {
							eItemCategory.token,
							eItemCategory.ammo,
							eItemCategory.socketableGeneralItem,
							eItemCategory.socketableWarItem,
						   	eItemCategory.userGuildWarBuildingRepairItem,
						   	eItemCategory.userGuildWarEnergyItem,
						   	eItemCategory.general
						   }, null, 0, false, eItemID.none)
							;

		this.OnCloseAction = this.OnBack;

		if (RoadControll.Instance != null)
		{
			RoadControll.Instance.ResetDirection();
		}
		
		inputEnabled = true;

		// The count is raised only when it is below the threshold. For example, with 1 owned and a
		// threshold of 3, it is set to 3 and a user data save is flagged.
		if (User.Me.ActualTutorialId == MenuTutorial.eID.forge && User.Me.Inventory.Get(eItemID.token_vehicle_bronze) < GameDatas.FORGE_TOKEN_BRONZE_TO_SILVER)
		{
			User.Me.Inventory.Set(eItemID.token_vehicle_bronze, GameDatas.FORGE_TOKEN_BRONZE_TO_SILVER);
			CGame.needToSaveUserData = true;
		}

		yield return base.Show();

		inputEnabled = false;
		
		// SELECT TAB
		if(GUI_2D.Instance.guiTopBar != null)
		{
			GUI_2D.Instance.guiTopBar.SetSelection(GUI_TopBar.eIndex.inventory);
		}

		// SELECT ITEM
		if (User.Me.ActualTutorialId != MenuTutorial.eID.forge)
		{
			if (forgeItem != null)
			{
				// The forge flow starts only if the pending item appears in the filtered list.
				GUI_ItemDisplay itemComponent = itemListComp.GetItemComponent(forgeItem);
				if (itemComponent != null)
				{
					itemListComp.SelectItem(itemComponent);
					GUI_2D.Instance.StartCoroutine(itemListComp.OnForgeItem());
				}
			}
		}
		else
		{
			MenuTutorial.Show(MenuTutorial.eID.forge, 4, false);	
		}


		// CLEAR ITEM TO SELECT
		forgeItem = null;
		
		// START
		inputEnabled = true;
	}

	public override void OnReactivate()
	{
		base.OnReactivate ();
		forgeItem = null;
	}

	public override void Refresh()
	{
		this.itemListComp.Refresh();
	}
	
	public IEnumerator OnBack()
	{
		if( inputEnabled )
		{
			inputEnabled = false;

			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

			if( GUI_2D.Instance.GetGUICount() > 1 )
			{
				yield return GUI_CrossFader.Show();
			}
			
            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();

			GUI_2D.Instance.CloseImmediate<GUI_Inventory2>();

			if( GUI_2D.Instance.GetGUICount() == 0 )
			{
				GUI_2D.Instance.StartCoroutine( GUI_2D.Instance.OnMap() );
			}
			
			if(GUI_2D.Instance.guiTopBar != null)
			{
				GUI_2D.Instance.guiTopBar.CheckTokenNeed();
			}

			GUI_WeaponSelect_Popup p = GUI_2D.Instance.Get<GUI_WeaponSelect_Popup>();
			if( p != null )
			{
				p.Refresh();
			}
		}
	}
}
