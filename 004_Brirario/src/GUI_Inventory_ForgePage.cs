/*
 * Shows the forge tab page, which owns a fixed array of forge slots and a "no free slot" popup.
 * Show refreshes every slot and blocks input while the base show animation and the forge menu
 * tutorial check run. After that, Update passes the current input flag to each slot every frame.
 * OnForgeItem either opens the forge start screen for a given slot or shows the popup when no slot
 * index is given. OnBack closes the whole inventory container and returns to the map when nothing
 * else is open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Inventory_ForgePage : GUI_TabPage 
{
	public GUI_InventoryForgeSlot[] slots;
	
	// ==========================================================================================

	[Header("Popup")]
	public Transform btnCloseNoSlot;
	public GameObject goPopupNoSlot;
	public GameObject goPopupNoSlotAnim;
	public GameObject goPopupNoSlotBG;

	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);

		// The close action goes through OnBack, so the generic close path uses the same teardown
		// as this page.
		this.OnCloseAction = this.OnBack;

		if (RoadControll.Instance != null)
		{
			RoadControll.Instance.ResetDirection();
		}
		
		inputEnabled = true;

		Refresh();

		yield return base.Show();

		// Input stays off from the end of the show animation until the tutorial check has
		// finished.
		inputEnabled = false;

		// SELECT TAB
		if(GUI_2D.Instance.guiTopBar != null)
		{
			GUI_2D.Instance.guiTopBar.SetSelection(GUI_TopBar.eIndex.inventory);
		}
		yield return GUI_NewMenuTutorial.Check(GUI_NewMenuTutorial.eType.forge);
		
		// START
		inputEnabled = true;
	}

	protected override void Update()
	{
		base.Update();

		if( this.inputEnabled == true && GUI_2D.Instance.tappedObject != null )
		{
			
			// The popup's close button only hides the popup. The page itself stays open.
			if( GUI_2D.Instance.tappedObject == this.btnCloseNoSlot )
			{
				SoundManager.Instance.Play2D( SoundManager.eSoundClip2D.GUI_Button_Close_01 );
				GUI_2D.Instance.StartCoroutine( GUI_2D.Instance.HidePopupAnim( this.goPopupNoSlot, this.goPopupNoSlotAnim, this.goPopupNoSlotBG ) );
			}
		}

		// Slots are ticked every frame even while input is disabled, and they receive the flag so
		// they can ignore taps themselves.
		for( int i = 0; i < slots.Length; i++ )
		{
			slots[i].OnUpdate( this.inputEnabled );
		}

	}
	
	public override void Refresh()
	{
		for( int i = 0; i < slots.Length; i++ )
		{
			slots[i].Refresh();
		}
	}

	public override void OnReactivate()
	{
		base.OnReactivate();
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy();
	}

	/// <summary>
	/// Returns early, with nothing shown, if the forge is locked, the item is null, or the internet
	/// check fails.
	/// </summary>
	public IEnumerator OnForgeItem( IForgeableItem tokenConvert, int slot )
	{
		if (!User.Me.IsForgeUnlocked())
		{
			yield break;
		}

		if (tokenConvert == null)
		{
			yield break;
		}
		
		if( GUI_2D.Instance.CheckInternet( true ) )
		{
			// A negative slot index means no free slot, so the no-slot popup is shown instead of
			// the forge start screen.
			if (slot >= 0)
			{
				yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
				GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_ForgeStart>(tokenConvert, slot));
			}
			else
			{
				GUI_2D.Instance.StartCoroutine( GUI_2D.Instance.ShowPopupAnim( this.goPopupNoSlot, this.goPopupNoSlotAnim, this.goPopupNoSlotBG ) );
			}
		}
	}

	public IEnumerator OnBack()
	{
		if( inputEnabled )
		{
			inputEnabled = false;

			SoundManager.Instance.Play2D( SoundManager.eSoundClip2D.GUI_Button_01 );
			
			// The cross-fade runs only when another GUI sits under this one, so the closing
			// transition has something to fade to.
			if( GUI_2D.Instance.GetGUICount() > 1 )
			{
				yield return GUI_CrossFader.Show();
			}
			
			yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();

			// Closes the parent inventory container, not just this tab page.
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
