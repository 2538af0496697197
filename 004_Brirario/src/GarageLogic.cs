/*
 * Loads the player's selected vehicle into the garage as a single instance at the origin. Init
 * cancels any load still running and starts a new one on the GUI_2D object. The static ForceLoad
 * flag makes the next load replace the current vehicle even when the ID matches.
 */
using DradeLio.Diagnostics;
using System.Collections;
using UnityEngine;
using Brirario.Game.ResourceManaging;

public class GarageLogic : MonoBehaviour
{
    public static GarageLogic Instance = null;

    private void Awake() { Instance = this; }

    Vehicle vehicle;

    public Material softShadow;

    public static bool ForceLoad = false;

    public static Coroutine CR_LoadingVehicle;

    public void Init()
    {
        // Only one load runs at a time; the coroutine lives on GUI_2D, so it is stopped there too.
        if (CR_LoadingVehicle != null) GUI_2D.Instance.StopCoroutine(CR_LoadingVehicle);
        CR_LoadingVehicle = GUI_2D.Instance.StartCoroutine(IE_LoadVehicle(User.Me.SelectedVehicle));
    }

    public IEnumerator IE_LoadVehicle(int vID)
    {
        // If the same vehicle is already loaded and no reload is forced, it is only reactivated.
        if (vehicle != null && vehicle.vehicleID == vID && !ForceLoad)
        {
            if (!vehicle.gameObject.activeSelf)
                vehicle.gameObject.SetActive(true);

            yield break;
        }

		VehicleResourceData vehicleInfo = VehicleResourceData.GetVehicleResourceDataByVehicleID(vID);

        if (vehicleInfo == null)
        {
            Debug.LogError("Nincs ilyen auto: " + vID);
            yield break;
        }

        Vehicle v = null;

        // Waits on the asset bundle load. Its result feeds only the log below; the instance itself
        // is cloned from CGame's storage.
        yield return AssetBundleManager.LoadResourceAsync<Vehicle>(
			vehicleInfo.PrefabName, 
            vehicleInfo.AssetBundleName,
            (Vehicle _v)
            =>
            {
                v = _v;
            },
            false);
        if(v == null)
        {
			Debug.LogError("Missing vehicle from prefab list: " + vID);
        }

        Vehicle rVehicle = CGame.Instance.storage.GetVehicle(vID);

        // If storage has no vehicle for this ID, the current one stays and ForceLoad stays set.
        if (rVehicle == null)
            yield break;

        // Destroys the old instance before cloning, so only one garage vehicle exists. The new one
        // is initialised with this ID's inventory data, placed at the origin and turned 180°.
        // ForceLoad clears only after a successful swap.
        if (vehicle != null) Destroy(vehicle.gameObject);
        vehicle = GameObject.Instantiate(rVehicle);
        vehicle.Init(true, User.Me.Inventory.GetVehicle(vID), User.Me.Inventory.GetParts(vID));
        vehicle.transform.position = V3.zero;
        vehicle.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
        ForceLoad = false;
    }

    public Vehicle GetVehicle()
    {
        return vehicle;
    }
}
