/*
 * Lays tabs out across the screen width on Awake, watches each frame for a tap on a tab, and
 * switches pages. SelectTab keeps a fixed order: destroy the current page, call OnTabChangeBefore
 * only when the index really changes, store the index and toggle goSelected, show the new page
 * under this transform, then always call OnTabChangeAfter. The index starts at 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUI_TabManager : MonoBehaviour {

	public List<GUI_Tab>	tabs;

	private const float SPACE_BETWEEN = 5.0f;

	private int	selectedTabIdx;

	public Action<int>	OnTabChangeBefore;
	public Action<int>	OnTabChangeAfter;

	public float	disabledAreaOnLeftSide = 50;

	public float	disabledAreaOnRightSide = 50;

	public bool stretchToFullscreen = true;

	public int SelectedTabIdx { get { return this.selectedTabIdx; } }

	public GUI_Tab SelectedTab { get { return this.tabs[this.selectedTabIdx]; } }

	public GUI_Tab GetTab(int idx) {
		// Clamps into range: with 4 tabs, GetTab(-1) returns tab 0 and GetTab(9) returns tab 3.
		return this.tabs[Mathf.Clamp(idx, 0, this.tabs.Count - 1)];
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake() {
		this.StretchToScreen();
	}

	/// <summary>
	/// Stretchs to screen.
	/// </summary>
	private void StretchToScreen() {
		float	leftArea = this.disabledAreaOnLeftSide;
		float	rightArea = this.disabledAreaOnRightSide;
		float	availableWidth = ((this.stretchToFullscreen == true) ? CGame.GetScreenWidth(true) : 1024.0f) - leftArea - rightArea;
		// get default width of all buttons
		float	defBtnWidthAll = 0;
		// Each bgr localScale.x counts as a tab's width, and the sum is scaled so tabs plus 5-unit
		// gaps fill the space: width 1024, margins 50 and 50, three tabs of 200 give (924 - 10) /
		// 600 ≈ 1.523.
		this.tabs.ForEach(t => {
			defBtnWidthAll += t.bgr.transform.localScale.x;
		});
		// +5px space between to the default width
		float	scaleFactor = (availableWidth - GUI_TabManager.SPACE_BETWEEN * (float)(this.tabs.Count - 1)) / defBtnWidthAll;
		// from left
		float	startX = -((this.stretchToFullscreen == true) ? CGame.GetScreenWidth(true) : 1024.0f) / 2.0f + leftArea;
		// increase/decrease button scales
		for (int i = 0; i < this.tabs.Count; i++) {
			GUI_Tab	tab = this.tabs[i];

			float	leftOffset = tab.bgr.transform.localScale.x * scaleFactor;

			// x
			Vector3	pos = tab.transform.localPosition;
			// Centres the tab in its slot: the first slot starts at -512 + 50 = -462, so a
			// 304.7-wide tab sits at about -309.7 and the next slot starts at -152.3.
			pos.x = startX + 0.5f * leftOffset;
			tab.transform.localPosition = pos;

			startX += leftOffset + GUI_TabManager.SPACE_BETWEEN;

			// default button
			Vector3	scale = tab.bgr.transform.localScale;
			scale.x *= scaleFactor;
			tab.bgr.transform.localScale = scale;
			
			// touch collider
			Vector2	size = tab.GetComponent<BoxCollider2D>().size;
			// The collider takes the scaled bgr width, so the touch area matches the stretched
			// background.
			size.x = leftOffset;
			tab.GetComponent<BoxCollider2D>().size = size;

			// selected button
			scale = tab.goSelected.transform.localScale;
			scale.x *= scaleFactor;
			tab.goSelected.transform.localScale = scale;

			if (tab.goLocked != null) {
				// locked button
				scale = tab.goLocked.transform.localScale;
				scale.x *= scaleFactor;
				tab.goLocked.transform.localScale = scale;
			}
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update() {
		for (int i = 0; i < this.tabs.Count; i++) {
			// Only the first tab matching the tapped transform is handled; the click sound plays
			// even for a locked tab.
			if (GUI_2D.Instance.tappedObject == this.tabs[i].gameObject.transform) {
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

				// A locked tab never becomes selected; it only starts its OnLocked coroutine, when
				// one is set.
				if (this.tabs[i].IsLocked) {
					if (this.tabs[i].OnLocked != null) {
						GUI_2D.Instance.StartCoroutine(this.tabs[i].OnLocked.Invoke());
						break;
					}
				} else {
					this.SelectTab(i);
				}
				break;
			}
		}
	}

	public void ReloadSelectedTab() {
		// Force rebuilds the current page without firing OnTabChangeBefore, since the index does
		// not change.
		this.SelectTab(this.selectedTabIdx, true);
	}
	
	/// <summary>
	/// Selects the tab.
	/// </summary>
	/// <param name="idx">Index.</param>
	/// <param name="force">If set to <c>true</c> force.</param>
	public void SelectTab(int idx, bool force = false) {
		// Reselecting the current tab is ignored unless forced; a locked tab is refused even when
		// forced.
		if (idx == this.selectedTabIdx && force == false) {
			return;
		}

		if (this.tabs[idx].IsLocked) {
			return;
		}

		// A missing gui_prefab is only logged; selection continues.
		if (this.tabs[idx].gui_prefab == null) {
			Debug.LogError("TAB wasn't set. " + this.gameObject.name + " " + idx);
		}
		
		this.SelectedTab.DestroyPage();
		
		// Skipped on a forced reselection of the same index.
		if (this.OnTabChangeBefore != null && idx != this.selectedTabIdx) {
			this.OnTabChangeBefore(idx);
		}

		this.selectedTabIdx = idx;

		for (int i = 0; i < this.tabs.Count; i++) {
			GUI_Tab	tab = this.tabs[i];
			tab.goSelected.SetActive(i == this.selectedTabIdx);
		}

		this.SelectedTab.ShowPage(this.transform);
		
		if (this.OnTabChangeAfter != null) {
			this.OnTabChangeAfter(this.selectedTabIdx);
		}
	}

	public void HideTabs() {
		foreach (GUI_Tab go in this.tabs) {
			go.gameObject.SetActive(false);
		}
	}

	public void ShowTabs() {
		foreach (GUI_Tab go in this.tabs) {
			go.gameObject.SetActive(true);
		}
	}
}
