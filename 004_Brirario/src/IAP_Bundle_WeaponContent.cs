/*
 * Attaches one store bundle pack weapon entry to a GameObject.
 */
using UnityEngine;

public class IAP_Bundle_WeaponContent : MonoBehaviour
{
    public GUI_Store_Bundle_Pack.WeaponContent weaponContent;
}
