/*
 * Attaches one store bundle pack item entry to a GameObject.
 */
using UnityEngine;

public class IAP_Bundle_ItemContent : MonoBehaviour
{
    public GUI_Store_Bundle_Pack.ItemContent itemContent;
}
