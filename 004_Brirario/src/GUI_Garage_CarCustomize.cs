/*
 * Garage menu page that hands its work to a GUI_CarCustomization: Refresh forwards to that
 * object's Refresh, and destroying the page calls its OnClose; the other handlers do nothing.
 */
using UnityEngine;

public class GUI_Garage_CarCustomize : GUI_Garage_MenuBase
{
    public GameObject go_anim_comp;

    public GUI_CarCustomization guiCarCustomization;

    private void Awake()
    {
    }

    private void OnDestroy()
    {
        guiCarCustomization.OnClose();
    }

    private void OnDisable()
    {
    }

    void Update()
    {
        if (GUI_2D.Instance.tappedObject != null)
        {
        }
    }

    public override void OnReactivate()
    {
    }

    public override void Refresh()
    {
        guiCarCustomization.Refresh();
    }
}
