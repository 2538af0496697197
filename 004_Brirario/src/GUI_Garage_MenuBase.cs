/*
 * Base for garage menus: shared inputEnabled flag and empty virtual hooks subclasses override.
 */
using UnityEngine;

public class GUI_Garage_MenuBase : MonoBehaviour
{
    public bool inputEnabled = true;

    virtual public void Init()
    {
    }

    virtual public void RefreshDefaultParameters()
    {
    }

    virtual public void Refresh()
    {
    }

    virtual public void OnReactivate() { }
}
