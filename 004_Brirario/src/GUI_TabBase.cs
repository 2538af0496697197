/*
 * Screen that hosts tabbed pages through a GUI_TabManager on the same GameObject. Show lets
 * subclasses fill tabs through SetDefaultTabs and force-selects FirstSelectedTab. It then hooks
 * the manager's callbacks, so later tab switches keep gmTier and OnCloseAction in step with the
 * selected page. The close action is the page's OnCloseAction when it has one, otherwise OnClose,
 * and Update starts it when btnClose is tapped.
 */
using System;
using System.Collections;
using UnityEngine;

public class GUI_TabBase : GUI_Base {

	public Transform btnClose;

	[NonSerialized]
	private GUI_TabManager	tabManager;

	/// <summary>
	/// Initial tab.
	/// </summary>
	[NonSerialized]
	public int FirstSelectedTab = 0;

	/// <summary>
	/// Gets the manager.
	/// </summary>
	/// <value>The manager.</value>
	public GUI_TabManager GetManager { get { return this.tabManager; } }

	/// <summary>
	/// Gets the actual page depending on selected tab.
	/// </summary>
	/// <value>The actual page.</value>
	public GUI_TabPage GetActualPage { get { return (this.tabManager != null && this.tabManager.SelectedTab != null) ? this.tabManager.SelectedTab.Page : null; } }

	/// <summary>
	/// Shows GUI.
	/// </summary>
	/// <param name="values">Values to pass to the GUI.</param>
	public override IEnumerator Show(params object[] values) {
		this.gameObject.SetActive(true);

		this.tabManager = this.GetComponent<GUI_TabManager>();
		this.SetDefaultTabs();
		// Force makes the selection run even when FirstSelectedTab equals the manager's current
		// index; the callbacks are attached only afterwards, so this first selection fires neither
		// of them.
		this.GetManager.SelectTab(this.FirstSelectedTab, true);
		this.GetManager.OnTabChangeBefore = new Action<int>(this.OnTabChange);
		this.GetManager.OnTabChangeAfter = new Action<int>(this.OnTabChangeAfter);
		
		// Because no after-callback ran for the first tab, its gmTier is copied here by hand.
		if (this.GetManager.SelectedTab.Page != null) {
			this.gmTier = this.GetManager.SelectedTab.Page.gmTier;
		}

		this.Refresh();

		yield return base.Show(values);

		this.OnCloseAction = (this.GetActualPage != null && this.GetActualPage.OnCloseAction != null) ? this.GetActualPage.OnCloseAction : new dOnIEnumerator(OnClose);

		if (GUI_2D.Instance.guiTopBar != null && this.btnClose != null) {
			Vector3	pos;

			pos = this.btnClose.transform.position;
			// Puts the close button 5 units below the top bar's z, keeping a fixed depth order
			// between them; OnReactivate repeats this.
			pos.z = GUI_2D.Instance.guiTopBar.transform.position.z - 5.0f;
			this.btnClose.transform.position = pos;
		}

		// Input opens only after the whole show sequence has finished.
		this.inputEnabled = true;
	}

	public override void OnReactivate() {
		base.OnReactivate();

		if (this.GetActualPage != null) {
			this.GetActualPage.OnReactivate();
		}
		
		if (GUI_2D.Instance.guiTopBar != null && this.btnClose != null) {
			Vector3	pos;
			
			pos = this.btnClose.transform.position;
			pos.z = GUI_2D.Instance.guiTopBar.transform.position.z - 5.0f;
			this.btnClose.transform.position = pos;
		}
	}

	/// <summary>
	/// Refresh this instance.
	/// </summary>
	public virtual void Refresh() {
		if (this.tabManager.SelectedTab.Page != null) {
			this.tabManager.SelectedTab.Page.Refresh();
		}
	}

	protected virtual void SetDefaultTabs() {
	}

	/// <summary>
	/// Raises the tab change event.
	/// </summary>
	/// <param name="idx">Index.</param>
	protected virtual void OnTabChange(int idx) {
		// SelectTab calls this after the old page is destroyed but before the index changes, so
		// GetActualPage still reads the old tab; OnTabChangeAfter sets the close action again for
		// the new one.
		this.SetDefaultTabs();

		this.OnCloseAction = (this.GetActualPage != null && this.GetActualPage.OnCloseAction != null) ? this.GetActualPage.OnCloseAction : new dOnIEnumerator(OnClose);
	}
	
	protected virtual void OnTabChangeAfter(int idx) {
		this.OnCloseAction = (this.GetActualPage != null && this.GetActualPage.OnCloseAction != null) ? this.GetActualPage.OnCloseAction : new dOnIEnumerator(OnClose);

		if (this.GetManager.SelectedTab.Page != null) {
			this.gmTier = this.GetManager.SelectedTab.Page.gmTier;
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void Update() {
		base.Update();

		if (this.inputEnabled && GUI_2D.Instance.tappedObject != null && this.isCloseActionAvailable && GUI_2D.Instance.tappedObject == this.btnClose) {
            // Started on GUI_2D rather than on this component, so the coroutine keeps running
            // while this screen is closed and deactivated.
            GUI_2D.Instance.StartCoroutine(this.OnCloseAction());
        }
	}

	/// <summary>
	/// Raises the close event.
	/// </summary>
	protected virtual IEnumerator OnClose() {
		// Only the first call proceeds; clearing inputEnabled also stops Update from starting
		// another close.
		if (this.inputEnabled) {
			this.inputEnabled = false;

			yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
			
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
			
			yield return GUI_CrossFader.Show();
			
			yield return GUI_2D.Instance.CloseIE(this);

			// Falls back to the map only when no GUI_MainMenu is open after this screen closes.
			if (GUI_2D.Instance.Get<GUI_MainMenu>() == null) {
				yield return GUI_2D.Instance.OnMap();
			}
		}
	}
}
