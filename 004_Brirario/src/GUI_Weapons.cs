using System.Collections;
using UnityEngine;

/// <summary>
/// The weapon garage page (tab 1 of GUI_Inventory2), the weapon counterpart of GUI_Garage: the
/// selected weapon and a bottom menu (change gun, upgrade, sockets, stats, buy) built from its
/// prefab for the selected weapon.
/// </summary>
public class GUI_Weapons : GUI_TabPage
{
	public enum eBottomMenu
	{
		changegun = 0,
		upgrade = 1,
		socket = 2,
		stats = 3,
		buy = 4,
	}

	public Transform btn_back;
	public Transform[] btnBottomMenus;
	public GUI_Weapons_MenuBase[] bottomMenuPrefabs;
	public GameObject goMenuSelection;
	public GUI_BuyButton btnUpgradeAmmo;
	public TextMesh lbl_weapon_name;

	public static bool isFirstVisit = true;
	public static eBottomMenu selectedBottomMenuForGun = eBottomMenu.upgrade;

	[System.NonSerialized]
	public eBottomMenu selectedBottomMenu;
	/// <summary>
	/// The next RefreshWeapon rebuilds the bottom menu even for the same weapon.
	/// </summary>
	[System.NonSerialized]
	public bool onlyForceRefresh;

	GUI_Weapons_MenuBase selectedBottomMenuGUI;
	public GUI_Weapons_MenuBase SelectedBottomMenuGUI => selectedBottomMenuGUI;

	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);
		OnCloseAction = OnClose;

		if (isFirstVisit)
		{
			isFirstVisit = false;
			SelectBottomMenu(eBottomMenu.changegun);
		}
		else
		{
			SelectBottomMenu(User.Me.Inventory.HasWeapon(User.Me.SelectedWeapon) ? selectedBottomMenuForGun : eBottomMenu.buy);
		}
		RefreshWeapon(false);

		yield return base.Show(values);

		GUI_2D.Instance.SetSelectionTopBar(GUI_TopBar.eIndex.weapon);
		inputEnabled = true;
	}

	protected override void Update()
	{
		base.Update();

		if (!inputEnabled || GUI_2D.Instance.tappedObject == null) return;

		if (GUI_2D.Instance.tappedObject == btn_back)
		{
			GUI_2D.Instance.StartCoroutine(OnCloseAction());
			return;
		}
		if (btnUpgradeAmmo != null && GUI_2D.Instance.tappedObject == btnUpgradeAmmo.btn)
		{
			GUI_2D.Instance.StartCoroutine(OnUpgradeAmmo());
			return;
		}
		for (int i = 0; i < btnBottomMenus.Length; i++)
		{
			if (btnBottomMenus[i] != null && GUI_2D.Instance.tappedObject == btnBottomMenus[i])
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
				SelectBottomMenu((eBottomMenu)i);
			}
		}
	}

	public override void OnReactivate()
	{
		base.OnReactivate();
		if (selectedBottomMenuGUI != null) selectedBottomMenuGUI.OnReactivate();
	}

	public void SelectWeapon(int weaponID, bool force = false)
	{
		if (User.Me.SelectedWeapon == weaponID && !force) return;

		User.Me.SelectedWeapon = weaponID;
		User.SaveData();

		SelectBottomMenu(User.Me.Inventory.HasWeapon(weaponID) ? selectedBottomMenuForGun : eBottomMenu.buy);
		RefreshWeapon(false);
	}

	/// <summary>
	/// Shows the selected weapon again; with refreshMenu (or onlyForceRefresh set) the bottom menu
	/// refreshes too.
	/// </summary>
	public void RefreshWeapon(bool refreshMenu = true)
	{
		if (lbl_weapon_name != null)
		{
			WeaponDatas wd = WeaponDatas.GetDatas(User.Me.SelectedWeapon);
			lbl_weapon_name.SetText(wd != null ? wd.Name() : string.Empty);
		}
		// Ammo is offered for a gun the player has.
		if (btnUpgradeAmmo != null)
			btnUpgradeAmmo.gameObject.SetActive(User.Me.Inventory.HasWeapon(User.Me.SelectedWeapon));
		if ((refreshMenu || onlyForceRefresh) && selectedBottomMenuGUI != null)
		{
			onlyForceRefresh = false;
			selectedBottomMenuGUI.Refresh();
		}
	}

	public void SelectBottomMenu(eBottomMenu menu)
	{
		if (selectedBottomMenuGUI != null)
		{
			// At the frame's end: the gun list's tap loop, which chose a gun here, goes on over its cards.
			Destroy(selectedBottomMenuGUI.gameObject);
			selectedBottomMenuGUI = null;
		}

		selectedBottomMenu = menu;
		if (menu != eBottomMenu.changegun && menu != eBottomMenu.buy)
		{
			selectedBottomMenuForGun = menu;
		}

		if (bottomMenuPrefabs != null && (int)menu < bottomMenuPrefabs.Length && bottomMenuPrefabs[(int)menu] != null)
		{
			selectedBottomMenuGUI = Instantiate(bottomMenuPrefabs[(int)menu], transform);
			selectedBottomMenuGUI.transform.localPosition = V3.back;
			selectedBottomMenuGUI.Refresh();
		}

		if (goMenuSelection != null && btnBottomMenus != null && (int)menu < btnBottomMenus.Length && btnBottomMenus[(int)menu] != null)
		{
			Vector3 pos = goMenuSelection.transform.position;
			pos.x = btnBottomMenus[(int)menu].position.x;
			goMenuSelection.transform.position = pos;
		}
	}

	/// <summary>
	/// The ammo button: more ammo for the selected gun, offered as the start screens offer it.
	/// </summary>
	IEnumerator OnUpgradeAmmo()
	{
		var ammoLogic = GUI_Upgrade_Component.UpgradeLogic.Get(GUI_Upgrade_Component.eUpgradeType.ammo) as GUI_Upgrade_Component.UpgradeLogic_Ammo;
		yield return GUI_2D.Instance.ShowGetMore(new DItem(ammoLogic.GetWeaponDatas().ammoID));
		RefreshWeapon();
	}

	/// <summary>
	/// Back: from a weapon menu to the gun list, from the gun list out of the garage.
	/// </summary>
	IEnumerator OnClose()
	{
		if (!inputEnabled) yield break;
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

		if (selectedBottomMenu != eBottomMenu.changegun)
		{
			SelectBottomMenu(eBottomMenu.changegun);
			yield break;
		}

		inputEnabled = false;
		yield return GUI_CrossFader.Show();
		yield return GUI_2D.Instance.CloseIE<GUI_Inventory2>();
		if (GUI_2D.Instance.GetGUICount() == 0)
		{
			yield return GUI_2D.Instance.OnMap();
		}
	}
}
