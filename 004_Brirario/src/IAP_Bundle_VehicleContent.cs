/*
 * Attaches one store bundle pack vehicle entry to a GameObject.
 */
using UnityEngine;

public class IAP_Bundle_VehicleContent : MonoBehaviour
{
    public GUI_Store_Bundle_Pack.VehicleContent vehicleContent;
}
