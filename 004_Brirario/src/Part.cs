/*
 * Models one vehicle part as a scene component. resourceData identifies the part, PartData looks
 * its data up lazily by vehicle and part ID, and the read-only properties expose that data with
 * null or 0 when none exists. GetProgress and IsProgressCompleted measure the part's requirement
 * against the user's inventory, and GetSortValue builds a cached ordering key. Init must run first
 * for a vehicle part: it spawns the prefab and an optional particle, textures body materials,
 * caches the vehicle's materials for later ReInitPaint calls, and parents the part onto the
 * matching PartDummy.
 */
using UnityEngine;
using Brirario.Game.ResourceManaging;

using System.Collections.Generic;

public class Part: MonoBehaviour {
    /// <summary>
    /// Must be set, by Init or Copy, before PartData, Equals, GetHashCode, ReInitPaint or
    /// IsAvailable run, since each of them reads it without a null check.
    /// </summary>
    public PartResourceData resourceData;

    private Material material;

	public bool IsStockPart = false;

    /// <summary>
    /// These five fall back to null or 0 when no PartData exists; with vehicleLevelRequired at 0,
    /// IsUnlocked is true for any level of 0 or more.
    /// </summary>
    public VehicleParameters Parameters { get { return PartData != null ? PartData.Parameters : null; } }
    public DReward Requirement { get { return PartData != null ? PartData.Requirement : null; } }
    public float UpgradeTime { get { return PartData != null ? PartData.timer : 0; } }
    public int vehicleLevelRequired { get { return PartData != null ? PartData.vehicleLevelRequired : 0; } }
    public int Prestige { get { return PartData != null ? PartData.prestigePoint : 0; } }

    private float sortValue = -1;
    private PartDatas partData;

    public PartDatas PartData {
        get {
            // A null result is not cached, so the lookup repeats on each access until data is
            // found.
            if(partData == null)
            {
                partData = PartDatas.GetPartData(resourceData.VehicleID, resourceData.PartID);
            }

            return partData;
        }
    }

    public static void Copy(Part a, Part b)
    {
        // Only resourceData moves to b; b's cached partData, sortValue and owned flag stay as they
        // were.
        b.resourceData = a.resourceData;
    }

    public bool IsUnlocked(int vhcLevel) {
        return vhcLevel >= vehicleLevelRequired;
    }

    float requirementCount = 0;
    float progressSum = 0;

    /// <summary>
    /// Averages completion per resource: requirements of 0 or less are skipped and each ratio is
    /// clamped to 0..1, so a surplus cannot offset a shortage. Needing 10 of A with 5 owned and 4
    /// of B with 8 owned gives (0.5 + 1) / 2 = 0.75; with no counted requirement the result is 0.
    /// </summary>
    public float GetProgress() {
        requirementCount = 0;
        progressSum = 0;

        if(Requirement != null) {
            foreach(var requirement in Requirement.Items) {
                if(requirement.Value > 0) {
                    progressSum += Mathf.Clamp01((float) User.Me.Inventory.Get(requirement.Key) / (float) requirement.Value);
                    requirementCount++;
                }
            }
        }

        return requirementCount == 0 ? 0 : progressSum / requirementCount;
    }

    /// <summary>
    /// Completion is judged by the inventory check, not by GetProgress reaching 1.
    /// </summary>
    public bool IsProgressCompleted() {
        return User.Me.Inventory.HasEnoughResources(Requirement);
    }

    /// <summary>
    /// Computes level times 1000 plus the first extra's effect value, so level 3 with effect 25
    /// gives 3025 and level dominates while effects stay under 1000. The result is cached after the
    /// first call, and -1 means not yet computed.
    /// </summary>
    public float GetSortValue() {
        if(sortValue == -1) {
            sortValue = vehicleLevelRequired * 1000;
            if(Parameters != null) {
                if(Parameters.extras.GetFirstItem().Key != null) {
                    sortValue += Parameters.extras.GetFirstItem().Key.GetEffectValue();
                }
            }
        }

        return sortValue;
    }

    /// <summary>
    /// Held only on this instance and changed only through SetOwned.
    /// </summary>
    bool owned = false;

	public bool IsOwned(bool checkVehicleOwned = true) 
    {
		return owned;
    }

	public void SetOwned(bool owned)
	{
		this.owned = owned;
	}

    private Vehicle vehicle;

	/// <summary>
	/// o must be a non-null Part. Equality and the hash below use only PartID, so parts with the
	/// same PartID on different vehicles compare equal.
	/// </summary>
	public override bool Equals(System.Object o) 
    {
		Part other = (Part)o;
		return resourceData.PartID == other.resourceData.PartID;
	}

	public override int GetHashCode() 
    {
		int hash = resourceData.PartID;
		return hash;
	}

    /// <summary>
    /// Captured from the vehicle model by Init when a vehicle is given; until then ReInitPaint
    /// skips both loops.
    /// </summary>
    private QualitySetting_Material_AssetBundle[] qas;
    private List<Material> mats;

    /// <summary>
    /// Reapplies User.Quality to each quality component before swapping the texture. With no
    /// texture name, every cached material logs a missing-texture message and keeps its old
    /// texture.
    /// </summary>
    public void ReInitPaint()
    {
        Texture2D tex = null;

        if(qas != null) {
            for(int i = 0; i < qas.Length; i++) {
                qas[i].SetQuality(User.Quality);
            }
        }

        if(resourceData.TextureName != null && resourceData.TextureName != string.Empty) {
            tex = AssetBundleManager.LoadResource<Texture2D>(resourceData.TextureName, resourceData.AssetBundleName);
        }

        if(mats != null) {
            foreach(Material m in mats) {
                if(tex != null) {
                    m.mainTexture = tex;
                } else {
                    Debug.Log("Missing texture on " + this.name + " prefab");
                }
            }
        }
    }

    public void Init(Vehicle vehicle, PartResourceData prd, int dummyIndex = 0, bool needParticle = false)
    {
        Texture2D tex = null;

        resourceData = prd;

        if(resourceData.PrefabName != null && resourceData.PrefabName != string.Empty) {
            // The prefab instance is parented to this part and reset to a local identity
            // transform, so it sits at the part's origin.
            var obj = GameObject.Instantiate(AssetBundleManager.LoadResource<GameObject>(resourceData.PrefabName, resourceData.AssetBundleName), transform);
            obj.transform.localPosition = V3.zero;
            obj.transform.localRotation = V4.identity;
            obj.transform.localScale = V3.one;
        }

        if(resourceData.ParticleName != null && resourceData.ParticleName != string.Empty) {
            // Particles spawn only in the scene with build index 1 and only when needParticle is
            // set. Wheels need dummyIndex 2 or more, while other placements spawn at any index,
            // and each instance is destroyed after one second.
            if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 1) {

                if(needParticle == true)
                {
                    if((resourceData.PartPlacement == ePartPlacement.Wheel && dummyIndex >= 2) || resourceData.PartPlacement != ePartPlacement.Wheel) {
                        var obj0 = GameObject.Instantiate(AssetBundleManager.LoadResource<GameObject>(resourceData.ParticleName, resourceData.AssetBundleName), transform);
                        obj0.transform.localPosition = V3.zero;
                        obj0.transform.localRotation = V4.identity;
                        obj0.transform.localScale = V3.one;
                        Destroy(obj0, 1.0f);
                    }
                }
            }
        }

        // Body parts texture the vehicle's main materials; an empty TextureName leaves tex null
        // and logs an error for each material.
        if(resourceData.PartPlacement == ePartPlacement.Body) {
            var arr = vehicle.vehicleModel.GetMainMaterials();

            if(resourceData.TextureName != string.Empty) {
                tex = AssetBundleManager.LoadResource<Texture2D>(resourceData.TextureName, resourceData.AssetBundleName);
            }

            foreach(Material m in arr) {
                if(tex != null) {
                    m.mainTexture = tex;
                } else {
                    Debug.LogError("Missing texture on " + this.name + " prefab - " + resourceData.TextureName);
                }
            }
        }

        this.vehicle = vehicle;

        int placementIndex = 0;

        if(this.vehicle != null) {
            qas = this.vehicle.vehicleModel.GetComponentsInChildren<QualitySetting_Material_AssetBundle>();
            mats = this.vehicle.vehicleModel.GetMainMaterials();

            // Counts only dummies with this part's placement, in list order, and attaches to the
            // one at dummyIndex, so dummyIndex 1 picks the second wheel dummy. The early return
            // means the code below runs only when no dummy matched or no vehicle was given.
            foreach(PartDummy dummy in this.vehicle.vehicleModel.partDummies) {
                if(dummy.placement == resourceData.PartPlacement) {
                    if(placementIndex == dummyIndex) {
                        this.transform.parent = dummy.transform;
                        this.transform.localScale = Vector3.one;
                        this.transform.localRotation = Quaternion.identity;
                        this.transform.localPosition = Vector3.zero;
                        return;
                    }
                    placementIndex++;
                }
            }
        }

        Logger.Log(name);

        if(resourceData.PartPlacement == ePartPlacement.Body)
        {
            Logger.Log(name);
            if(material != null) {
                material.mainTexture = tex;
            }
        }
    }

    public bool IsWeapon() {
        // Returns false rather than throwing when resourceData is unset.
        return resourceData != null && resourceData.IsWeapon();
    }           

    public bool IsAvailable() {
        // A LiveOps entry for this part decides by server time and overrides the isAvailable flag;
        // without one, a part lacking PartData counts as available.
        LiveOpsDatas lo = LiveOpsDatas.Get(LiveOpsDatas.eType.part, resourceData.VehicleID, resourceData.PartID);
        if(lo != null) {
            return LiveOpsDatas.IsActiveNow(lo, ServerCommunication.Instance.GetServerTime());
        } 

        return PartData == null || PartData.isAvailable;
    }
}
