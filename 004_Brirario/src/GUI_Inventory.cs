using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Inventory screen; hosts the forge and can open a specific forge token passed in through the
/// static forgeType.
/// </summary>
public class GUI_Inventory : GUI_Base
{
    public Transform btn_back;
    public TextMesh lblNavigation;
    public GUI_InventoryForge guiForge;
    /// <summary>
    /// Static so another screen can set it before opening or returning to the inventory; it is
    /// always reset to none after being consumed.
    /// </summary>
    public static eItemID forgeType = eItemID.none;
    public bool IsOnlyCurrencyVisible;

    #region Show and Close
    public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(true);
        OnCloseAction = OnBack;

        // Optional first argument; any value other than 0 skips opening the forge token. Defaults
        // to 1 when no argument is given.
        var idx = values.Length > 0 ? (int)values[0] : 1;

        if (RoadControll.Instance != null)
        {
            RoadControll.Instance.ResetDirection();
        }

        inputEnabled = true;

        if (User.ActualTutorialId == MenuTutorial.eID.forge)
        {
            // During the forge tutorial the user is topped up to exactly the bronze-to-silver
            // amount, so the tutorial step can always be completed. A higher balance is left as it
            // is.
            if (User.Params[eItemID.token_vehicle_bronze] < GameDatas.FORGE_TOKEN_BRONZE_TO_SILVER)
            {
                User.Params[eItemID.token_vehicle_bronze] = GameDatas.FORGE_TOKEN_BRONZE_TO_SILVER;
                CGame.needToSaveUserData = true;
            }
        }

        Refresh();

        yield return GUI_2D.Instance.StartCoroutine(base.Show());

        // Input stays off while the tutorial check and auto-open run, so taps cannot race them.
        inputEnabled = false;

        if (GUI_2D.Instance.guiTopBar != null)
        {
            GUI_2D.Instance.guiTopBar.SetSelection(GUI_TopBar.eIndex.inventory);
        }

        yield return GUI_2D.Instance.StartCoroutine(GUI_NewMenuTutorial.Check(GUI_NewMenuTutorial.eType.forge));

        // During the forge tutorial the auto-open is skipped and the tutorial continues at step 4
        // instead.
        if (User.ActualTutorialId != MenuTutorial.eID.forge)
        {
            if (idx == 0)
            {
                if (forgeType != eItemID.none)
                {
                    var fType = guiForge.GetForgeToken(forgeType);

                    if (fType != null)
                    {
                        GUI_2D.Instance.StartCoroutine(fType.OnBgr());
                    }
                }
            }
        }
        else
        {
            MenuTutorial.Show(MenuTutorial.eID.forge, 4);
        }

        forgeType = eItemID.none;

        inputEnabled = true;
    }
    #endregion
    #region Update
    protected override void Update()
    {
        base.Update();

        if (inputEnabled && GUI_2D.Instance.tappedObject == btn_back)
        {
            GUI_2D.Instance.StartCoroutine(OnBack());
        }

        guiForge.OnUpdate(inputEnabled);
    }
    public void Refresh() { guiForge.Refresh(); }

    /// <summary>
    /// Runs when this screen becomes active again after another one on top closes; mirrors the
    /// auto-open in Show, but without the idx check and with tutorial step 6.
    /// </summary>
    public override void OnReactivate()
    {
        base.OnReactivate();

        if (User.ActualTutorialId != MenuTutorial.eID.forge)
        {
            if (forgeType != eItemID.none)
            {
                var fType = guiForge.GetForgeToken(forgeType);

                if (fType != null)
                {
                    GUI_2D.Instance.StartCoroutine(fType.OnBgr());
                }
            }
        }
        else
        {
            MenuTutorial.Show(MenuTutorial.eID.forge, 6);
        }

        forgeType = eItemID.none;
    }

    #endregion
    #region Button Events
    public IEnumerator OnBack()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            // The cross-fade is only played when another GUI will remain visible underneath.
            if (GUI_2D.Instance.GetGUICount() > 1)
            {
                yield return StartCoroutine(GUI_CrossFader.Show());
            }

            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_MenuHighlight>());
            GUI_2D.Instance.CloseImmediate<GUI_Inventory>();

            // If nothing is left open, falls back to the map so the screen is never empty.
            if (GUI_2D.Instance.GetGUICount() == 0)
            {
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnMap());
            }

            // An open weapon select popup is refreshed because forge actions may have changed its
            // items.
            var weaponSelectGUI = GUI_2D.Instance.Get<GUI_WeaponSelect_Popup>();

            if (weaponSelectGUI != null)
            {
                weaponSelectGUI.Refresh();
            }
        }
    }
    #endregion
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
