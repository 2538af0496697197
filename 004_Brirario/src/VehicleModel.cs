/*
 * Builds and animates the visible model of one vehicle. Init stores the vehicle and its saved
 * DPart list, then mounts the saved parts, strips unowned ones, fills empty placements with stock
 * parts and registers dummy meshes with the lightmap updater. SetUpPart and RemovePart keep three
 * things in step: the vehicle's addedParts list, the spawned Part game objects, and the equipped
 * flags in the DPart list. Each frame, Update bobs the body on a decaying cosine spring and spins
 * and steers the wheel transforms. Zombie slots, bumper tearing and wheel breaking add in-race
 * passengers and damage on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Brirario.Game.ResourceManaging;

public class VehicleModel : MonoBehaviour {

	/// <summary>
	/// The side of a slot is read from its local x position: negative x counts as left in
	/// HasZombieSlot, AttachZombie and GetZombieSlot. The per-side count methods instead read index
	/// 0 and index 1 directly.
	/// </summary>
	public ZombieSlot[] zombieSlots;
	public Transform body;
	public MeshRenderer meshRenderer;
	/// <summary>
	/// Inspector-assigned mount points used by AddPartMeshes, InitSteering and GetDummy. Init
	/// counts wheel and weapon mounts from a fresh child search instead of this array.
	/// </summary>
	public PartDummy[] partDummies = new PartDummy[0];


	/// <summary>
	/// Filled by InitSteering from the wheel dummies. It is read every frame by UpdateWheels and by
	/// the wheel-breaking methods.
	/// </summary>
	[HideInInspector]
	public List<Transform> wheels = new List<Transform>();


	private Vehicle vehicle;
	/// <summary>
	/// Holds the same list object the caller passed to Init. Equipped-flag changes made here are
	/// therefore visible to the caller.
	/// </summary>
	private List<DPart> vehicleParts;

    public Vehicle GetVehicle()
    {
        return vehicle;
    }

	public void SetVehicle(Vehicle vhc) {
        vehicle = vhc;
    }

	public Transform ZombieConnectionPoint;
	/// <summary>
	/// Static, so the paint-material suffix keeps counting across all vehicles. For example, a
	/// first vehicle with two paint slots yields m_paint0 and m_paint1, and the next vehicle
	/// continues at m_paint2.
	/// </summary>
	public static int matieralCount = 0;
	/// <summary>
	/// Returns instanced copies of every material on any child renderer whose shared name contains
	/// the paint substring, applying the user's quality setting along the way.
	/// </summary>
	public List<Material> GetMainMaterials()
	{
		MeshRenderer[] meshRenderers = gameObject.GetComponentsInChildren<MeshRenderer>();

		string mainMaterialName = "paint";

		var materials = new List<Material>();

		foreach (var renderer in meshRenderers)
		{	
            for (int j = 0; j < renderer.sharedMaterials.Length; j++)
            {
                // Fetched once per material slot, so a renderer with three slots has its
                // asset-bundle quality applied three times.
                var quality = renderer.GetComponent<QualitySetting_Material_AssetBundle>();

                if (quality !=null)
                {
                    quality.SetQuality(User.Quality);
                }
                

                if (renderer != null  && renderer.sharedMaterials[j] != null && renderer.sharedMaterials[j].name.Contains(mainMaterialName))
                {
					QualitySetting_Material mat = renderer.GetComponent<QualitySetting_Material>();

					if (mat !=null)
					{
						mat.SetQuality(User.Quality);
					}

                    // Reading renderer.materials makes Unity give the renderer its own material
                    // instances. The returned list can therefore be recoloured without changing
                    // the shared assets.
                    renderer.materials[j].name = "m_paint"+matieralCount;
					matieralCount++;

                    materials.Add(renderer.materials[j]);
                }
            }
		}
		
		return materials;
	}

	private MeatGrinder meatGrinder;
	public LmUpdater lmUpdater;
	public bool IsGarage;
	private int wheelCount;
	private int weaponCount;

	private WeaponDatas weaponData;

	/// <summary>
	/// Prepares the model for a vehicle. The steps run in a fixed order, and later steps depend on
	/// the parts mounted by earlier ones.
	/// </summary>
	public void Init(Vehicle vehicle, List<DPart> parts, bool isGarage, bool isOpponent = false, int weaponID = 0) {
		IsGarage = isGarage;
		this.vehicle = vehicle;
		this.vehicleParts = parts;

		// For the local player, a weaponID of 0 falls back to the user's selected weapon.
		// Opponents always use the given ID, even when it is 0.
		if (weaponID != 0 || isOpponent) {
			this.weaponData = WeaponDatas.GetDatas(weaponID);
		} else {
			this.weaponData = WeaponDatas.GetDatas(User.Me.SelectedWeapon);
		}

		wheelCount = 0;
		// This local array shadows the partDummies field, so the mount counts come from all
		// PartDummy children, not from the inspector array.
		PartDummy[] partDummies = gameObject.GetComponentsInChildren<PartDummy>();
		if (partDummies != null) {
			for(int j = 0; j < partDummies.Length; j++) {
				if (partDummies[j] != null) {
					if (partDummies[j].placement == ePartPlacement.Wheel) {
						wheelCount++;
					}
				}
			}
		}

		weaponCount = 0;
		if (partDummies != null) {
			for(int j = 0; j < partDummies.Length; j++) {
				if (partDummies[j] != null) {
					if (partDummies[j].placement == ePartPlacement.Weapon) {
						weaponCount++;
					}
				}
			}
		}

		// Saved parts are mounted first and unowned ones removed. Stock parts then fill only the
		// placements still empty, so a saved part is not replaced by its stock counterpart.
		SetUpAddedParts();
		if (!isOpponent) { // 상대방은 체크하지 않음.
			CheckOwnedParts();
		}
		CheckStockParts();

		InitSteering();
		if(!isOpponent) {
			InitBodySpring();
		}

		// Uses the inspector partDummies array, not the local search above.
		AddPartMeshes();

		if (gameObject != null)
        {
            meatGrinder = gameObject.GetComponentInChildren<MeatGrinder>();
        }
	}
	
	public void OnZombieSplash()
    {	
		if (meatGrinder != null)
		{
			meatGrinder.DoParticle();
		}
	}

	/// <summary>
	/// Appends every mesh renderer found under each inspector dummy to the updater's list, then
	/// applies lightmaps. The list is not cleared here, so calling this again adds the renderers
	/// again.
	/// </summary>
	public void AddPartMeshes()
	{
		foreach(var dummy in partDummies)
		{
			MeshRenderer[] meshRenderers = dummy.GetComponentsInChildren<MeshRenderer>();
			foreach (var renderer in meshRenderers)
			{
				lmUpdater.mRenderers.Add(renderer);
			}
		}

		lmUpdater.SetLM();
	}

	/// <summary>
	/// Returns 0 or 1, based only on slot index 0.
	/// </summary>
	public int GetLeftZombieCount()
	{
		int count = 0;
		if (!zombieSlots[0].IsEmpty()) count++;
		return count;
	}

	public int GetRightZombieCount()
	{
		int count = 0;
		if (!zombieSlots[1].IsEmpty()) count++;
		return count;
	}

	/// <summary>
	/// Returns the first added part with a matching PartID, or null. Wheels and weapons put only
	/// their first spawned copy into addedParts, so each placement has one entry here.
	/// </summary>
	public Part GetAddedPart(int partID) {
		if (vehicle != null && vehicle.addedParts != null) {
			foreach(Part part in vehicle.addedParts) {
				if (part != null && part.resourceData.PartID == partID) {
					return part;
				}
			}
		}
		return null;
	}

	public bool IsStockPart(int partID) {
		if (vehicle != null && vehicle.stockParts != null) {
			foreach(Part part in vehicle.stockParts) {
				if (part != null && part.resourceData.PartID == partID) {
					return true;
				}
			}
		}
		return false;
	}

	public Part GetAddedPartAtPlacement(ePartPlacement placement) {
		if (vehicle != null && vehicle.addedParts != null) {
			foreach(Part part in vehicle.addedParts) {
				if (part != null && part.resourceData.PartPlacement == placement) {
					return part;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Picks the stock or owned part with the highest GetSortValue at the placement. The strict
	/// less-than keeps the earlier part on a tie: sort values 3, 5, 5 return the first part valued
	/// 5. Returns null if nothing qualifies.
	/// </summary>
	public Part GetBestPartAtPlacement(ePartPlacement placement) {
		Part newPart = null;
		if (vehicle.parts != null) {
			foreach (var part in vehicle.parts) {
				if (part != null && part.resourceData.PartPlacement == placement) {
					if (part.IsStockPart || part.IsOwned()) {
						if (newPart == null) {
							newPart = part;
						} else {
							if (newPart.GetSortValue() < part.GetSortValue()) {
								newPart = part;
							}
						}
					}
				}
			}
		}
		return newPart;
	}

	/// <summary>
	/// Replaces whatever is mounted at the resource's placement. Weapons and wheels spawn one copy
	/// per counted mount, passing index i, and list only the first copy. Other placements spawn a
	/// single copy at index 0.
	/// </summary>
	public void SetUpPart(PartResourceData resourceData, bool animate = false) {

		
			if(resourceData == null) {
			return;
		}

		bool owned = User.Me.Inventory.HasPart(resourceData.VehicleID, resourceData.PartID);

		// This record is matched against vehicleParts with Contains and ==. Whatever equality
		// DPart defines decides whether an existing entry is updated or this one is appended.
		DPart dpart = new DPart(vehicle.vehicleID, resourceData.PartID, owned, false);

		// The weapon branch never changes equipped flags in vehicleParts; only the other two
		// branches do.
		if (resourceData.PartPlacement == ePartPlacement.Weapon) {
			Part addedPart = GetAddedPartAtPlacement (resourceData.PartPlacement);
			// If nothing is mounted, addedPart is null and RemovePart does nothing.
			RemovePart(addedPart);

			List<Part> parts = new List<Part>();
			for(int i=0, count=weaponCount; i < count; i++) {
				GameObject go = new GameObject(resourceData.PartID.ToString());
				Part part = go.AddComponent<Part>();
				part.SetOwned(owned);
				part.resourceData = resourceData;
				parts.Add(part);

				part.Init(vehicle, resourceData, i, animate);

				// Keeps an Animation component only when animating, so a reused object without
				// animation does not keep an old clip.
				if (animate && part.gameObject.GetComponent<Animation>() == null) {
					part.gameObject.AddComponent<Animation>();
				} else if (!animate && part.gameObject.GetComponent<Animation>() != null) {
					GameObject.Destroy(part.gameObject.GetComponent<Animation>());
				}
				if (animate) {
					AnimateDummy(part.resourceData.PartPlacement, part.GetComponent<Animation>());
				}
			}

			// Nothing is listed if weaponCount is 0, because parts is then empty.
			if (parts.Count > 0) {
				vehicle.addedParts.Add(parts[0]);
			}

			RefreshCar();
		} else if (resourceData.PartPlacement != ePartPlacement.Wheel) {

				Part addedPart = GetAddedPartAtPlacement (resourceData.PartPlacement);
				RemovePart(addedPart);
			GameObject go = new GameObject(resourceData.PartID.ToString());
			Part part = go.AddComponent<Part>();
			part.SetOwned(owned);
			part.resourceData = resourceData;
			if (animate && part.gameObject.GetComponent<Animation>() == null) {
				part.gameObject.AddComponent<Animation>();
			} else if (!animate && part.gameObject.GetComponent<Animation>() != null) {
				GameObject.Destroy(part.gameObject.GetComponent<Animation>());
			}
			vehicle.addedParts.Add(part);

			// Runs only when no equipped matching entry exists. An unmatched record is appended as
			// equipped; a matching but unequipped entry is flipped to equipped.
			DPart usedDPart = GetUsedVehiclePart(dpart);
			if (usedDPart == null) {
				dpart.SetEquipped(true);
				if (!vehicleParts.Contains(dpart)) {
					vehicleParts.Add(dpart);
				} else {
					foreach(DPart p in vehicleParts) {
						if (p == dpart) {
							p.SetEquipped(true);
						}
					}
				}
			}

			// Init runs after the part is listed in addedParts. In the weapon and wheel branches,
			// Init runs before listing.
			part.Init(vehicle, resourceData, 0, animate);

			// In the garage, the part's box colliders are switched off.
			if (IsGarage) {
				BoxCollider[] colliders = part.gameObject.GetComponentsInChildren<BoxCollider>();
				for(int i=0, count=colliders.Length; i < count; i++) {
					colliders[i].enabled = false;
				}
			}

			if (animate) {
				AnimateDummy(part.resourceData.PartPlacement, part.GetComponent<Animation>());
			}
			
			RefreshCar();
		} else if(resourceData.PartPlacement == ePartPlacement.Wheel) {
			Part addedPart = GetAddedPartAtPlacement(resourceData.PartPlacement);
			RemovePart(addedPart);
			List<Part> parts = new List<Part>();
			// With wheelCount 4, four Part objects are spawned with indices 0 to 3, but only index
			// 0 goes into addedParts.
			for(int i=0, count=wheelCount; i < count; i++) {
				GameObject go = new GameObject(resourceData.PartID.ToString());
				Part part = go.AddComponent<Part>();
				part.SetOwned(owned);
				part.resourceData = resourceData;
				parts.Add(part);
				part.Init(vehicle, resourceData, i, animate);

				if (animate && part.gameObject.GetComponent<Animation>() == null) {
					part.gameObject.AddComponent<Animation>();
				} else if (!animate && part.gameObject.GetComponent<Animation>() != null) {
					GameObject.Destroy(part.gameObject.GetComponent<Animation>());
				}
				if (animate) {
					// Only the first wheel passes sound as true, so four wheels animating together
					// play one select sound.
					AnimateDummy(part.resourceData.PartPlacement, part.GetComponent<Animation>(), i == 0);
				}
			}

			if (parts.Count > 0) {
				vehicle.addedParts.Add(parts[0]);
			}


			DPart usedDPart = GetUsedVehiclePart(dpart);
			if (usedDPart == null) {
				dpart.SetEquipped(true);
				if (!vehicleParts.Contains(dpart)) {
					vehicleParts.Add(dpart);
				} else {
					foreach(DPart p in vehicleParts) {
						if (p == dpart) {
							p.SetEquipped(true);
						}
					}
				}
			}

			RefreshCar();
		}
	}

	/// <summary>
	/// Returns the list entry that equals the given record and is equipped, or null.
	/// </summary>
	private DPart GetUsedVehiclePart(DPart part) {
		foreach(DPart p in vehicleParts) {
			if (p == part && p.Equipped) {
				return p;
			}
		}
		return null;
	}

	/// <summary>
	/// Appends an unknown record. A known record has every equal entry overwritten through Set.
	/// </summary>
	public void SetVehiclePart(DPart part) {
		if(part == null) {
			return;
		}

		if (!vehicleParts.Contains(part)) {
			vehicleParts.Add(part);
		} else {
			foreach(DPart p in vehicleParts) {
				if (p == part) {
					p.Set(part);
				}
			}
		}
	}

	public void SetUpPart(Part part, bool animate = false) {
		if(part == null) {
			return;
		}

		SetUpPart(part.resourceData, animate);
	}

	/// <summary>
	/// Weapons and wheels destroy every child Part at that placement, because they were spawned
	/// once per mount but only one copy is listed. Other placements destroy just the given object.
	/// Weapons skip the equipped-flag update.
	/// </summary>
	public void RemovePart(Part part) {
		if (part != null && part.resourceData != null && vehicle != null) {
			bool owned = part.IsOwned();
			DPart dpart = new DPart(vehicle.vehicleID, part.resourceData.PartID, owned, false);
			if (part.resourceData.PartPlacement == ePartPlacement.Weapon) {
				if (vehicle.addedParts != null) vehicle.addedParts.Remove(part);

				Part[] parts = gameObject.GetComponentsInChildren<Part>();
				if (parts != null) {
					// Walks the children backwards while destroying the matching ones.
					for(int j = parts.Length - 1; j >= 0; j--) {
						if (parts[j].resourceData != null && parts[j].resourceData.PartPlacement == part.resourceData.PartPlacement) {
							GameObject.Destroy(parts[j].gameObject);
						}
					}
				}
			} else if (part.resourceData.PartPlacement != ePartPlacement.Wheel) {
				DPart usedDPart = GetUsedVehiclePart(dpart);
				if (usedDPart != null) {
					// Clears the flag on the freshly built record as well as on the matching
					// entries in the list.
					dpart.SetEquipped(false);
					if (vehicleParts != null && vehicleParts.Contains(dpart)) {
						foreach(DPart p in vehicleParts) {
							if (p == dpart) {
								p.SetEquipped(false);
							}
						}
					}
				}
				if (vehicle.addedParts != null) vehicle.addedParts.Remove(part);
				GameObject.Destroy(part.gameObject);
			} else if (part.resourceData.PartPlacement == ePartPlacement.Wheel) {
				DPart usedDPart = GetUsedVehiclePart(dpart);
				if (usedDPart != null) {
					dpart.SetEquipped(false);
					if (vehicleParts != null && vehicleParts.Contains(dpart)) {
						foreach(DPart p in vehicleParts) {
							if (p == dpart) {
								p.SetEquipped(false);
							}
						}
					}
				}
				if (vehicle.addedParts != null) vehicle.addedParts.Remove(part);

				Part[] parts = gameObject.GetComponentsInChildren<Part>();
				for(int j = parts.Length - 1; j >= 0; j--) {
					if (parts[j].resourceData != null && parts[j].resourceData.PartPlacement == part.resourceData.PartPlacement) {
						GameObject.Destroy(parts[j].gameObject);
					}
				}
			}
		}
	}

	/// <summary>
	/// Works on a snapshot of the list. Each entry not flagged as owned has its mounted part
	/// removed; if nothing is mounted, GetAddedPart returns null, which RemovePart ignores.
	/// </summary>
	public void CheckOwnedParts() {
		List<DPart> vParts = new List<DPart>(vehicleParts);
		for(int i=0; i < vParts.Count; i++) {
			if (!vParts[i].Owned) {
				RemovePart(GetAddedPart(vParts[i].PartID));
			}
		}
	}

	/// <summary>
	/// Walks the equipped entries and stops at the first whose part sits at the Paint placement. It
	/// then reinitialises that part's paint.
	/// </summary>
	public void RePaintCar() {
		Part paintPart = null;
		if (vehicleParts == null) {
			return;
		}

		foreach(DPart p in vehicleParts) {
			if (p != null && p.Equipped) {
				paintPart = vehicle.GetPart(p.PartID);
				if (paintPart != null) {
					if (paintPart.resourceData.PartPlacement == ePartPlacement.Paint) {
						break;
					}
				}
			}
		}
		if (paintPart != null) {
			paintPart.ReInitPaint();
		}
	}

	/// <summary>
	/// An equipped weapon entry may be mounted twice: once through vehicle.GetPart and once through
	/// the global resource lookup. SetUpPart clears the placement first, so the last call wins.
	/// </summary>
	public void SetUpAddedParts() {
		if(vehicleParts != null) {
			for(int i = 0; i < vehicleParts.Count; i++) {
				if(vehicleParts[i].Equipped) {
					Part part = vehicle.GetPart(vehicleParts[i].PartID);
					PartResourceData resource = null;
					if(part != null) {
						resource = part.resourceData;
					}
					
					if(resource != null)
					{
						SetUpPart(resource);
					}
					//무기일 경우 해당 무기 장착
					if(vehicleParts[i].IsWeapon())
					{
						resource = PartResourceData.GetPartResourcesDataByPartID(vehicleParts[i].PartID);
						if(resource != null) {
							SetUpPart (resource);
						}
					}
				}
			}
		}

		// The weapon from weaponData is mounted last, but only if the inventory holds save data
		// for it. It replaces any weapon mounted from the list above.
		if (weaponData != null) {
			DWeapon dWeapon = User.Me.Inventory.GetWeaponSaveData (weaponData.partID);
			if (dWeapon != null)
			{
				PartResourceData weaponResource = PartResourceData.GetPartResourcesDataByPartID(weaponData.partID);
				if(weaponResource != null) {
					SetUpPart(weaponResource);
				}
			}
		}
	}

	/// <summary>
	/// Mounts each stock part whose placement has no added part. While NeedToSaveData is true, it
	/// also grants one unit of each stock part the inventory lacks.
	/// </summary>
	public void CheckStockParts(bool animate = false) {
		bool exsit = false;
		foreach(Part part in vehicle.stockParts) {
			exsit = false;
			// The loop does not stop at the first match; it only needs to know whether any added
			// part shares the placement.
			foreach(Part other in vehicle.addedParts) {
				if (other.resourceData.PartPlacement == part.resourceData.PartPlacement) {
					exsit = true;
				}
			}

			if (!exsit) {
				SetUpPart(part, animate);
			}

			if(NeedToSaveData) {
				DPart dpart = new DPart(vehicle.vehicleID, part.resourceData.PartID, true);
				if(!User.Me.Inventory.HasPart(dpart.VehicleID, dpart.PartID, true)) {
					User.Me.Inventory.Items.SetItemAmount(dpart, 1);
				}
			}
		}
	}

	/// <summary>
	/// Placements with no case here, such as Paint, return before any sound or animation plays.
	/// </summary>
	public void AnimateDummy(ePartPlacement placement, Animation animation, bool sound = true) {
		string animName = null;
		switch(placement) {
			case ePartPlacement.BackBumper: {
				animName = "cust_back";
				break;
			}
			case ePartPlacement.FrontBumper: {
				animName = "cust_front";
				break;
			}
			case ePartPlacement.Roof: {
				animName = "cust_up";
				break;
			}
			case ePartPlacement.Window: {
				animName = "cust_up";
				break;
			}
			case ePartPlacement.Side: {
				animName = "cust_side";
				break;
			}
			case ePartPlacement.Wheel: {
				animName = "cust_side";
				break;
			}
			case ePartPlacement.Weapon: {
				animName = "cust_up";
				break;
			}
		}

		if (animName == null) {
			return;
		}

		if (sound) {
			Util.CallWithDelay (0.2f, () => {
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Part_Select_01);
			});
		}

		// An Animation with no clips gets the placement clip loaded from Resources by name. One
		// that already has clips plays its default clip instead.
		if (animation.GetClipCount() == 0) {
			AnimationClip clip = Resources.Load<AnimationClip>(animName);
			animation.AddClip (clip, animName);
		} else {
			animName = animation.clip.name;
		}

		animation.Play (animName);

		// Wheels have an attach animation but no body shake.
		if (body != null) {
			switch(placement) {

				case ePartPlacement.BackBumper: {
					PlayShakeAnim(body.gameObject, "car_shake_back");
					break;
				}

				case ePartPlacement.FrontBumper: {
					PlayShakeAnim(body.gameObject, "car_shake_front");
					break;
				}

				case ePartPlacement.Weapon: {
					PlayShakeAnim(body.gameObject, "car_shake_window");
					break;
				}

				case ePartPlacement.Roof: {
					PlayShakeAnim(body.gameObject, "car_shake_roof");
					break;
				}
				
				case ePartPlacement.Side: {
					PlayShakeAnim(body.gameObject, "car_shake");
					break;
				}

				case ePartPlacement.Window: {
					PlayShakeAnim(body.gameObject, "car_shake_window");
					break;
				}
			}
		}
	}

	/// <summary>
	/// Delayed by 0.2 seconds, the same as the select sound. The body is checked again inside the
	/// callback because it may have been destroyed during the delay.
	/// </summary>
	private void PlayShakeAnim (GameObject body, string anim) {
		Util.CallWithDelay (0.2f, () => {
			if (body != null) {
				Animation letterN = body.GetComponent<Animation>();
				if(letterN != null) {
					letterN.Play(anim);
				}
			}
		});
	}

	/// <summary>
	/// Returns the first inspector dummy at the placement, or null.
	/// </summary>
	public PartDummy GetDummy(ePartPlacement placement) {
		foreach(PartDummy d in partDummies) {
			if (d.placement == placement) {
				return d;
			}
		}
		return null;
	}

	public void RefreshCar() {
	}

	/// <summary>
	/// Not serialized, so every instance starts at true regardless of the prefab's data.
	/// </summary>
	[System.NonSerialized]
	public bool NeedToSaveData = true;

	/// <summary>
	/// Left means local x below zero, so a slot at exactly x = 0 counts as right. Returns true if
	/// any empty slot exists on that side.
	/// </summary>
	public bool HasZombieSlot(bool left) {
		for(int i=0, count=zombieSlots.Length; i < count; i++) {
			if (((zombieSlots[i].transform.localPosition.x < 0) == left) && zombieSlots[i].IsEmpty()) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Tries each empty slot on the side in order and returns the first one whose Attach succeeds,
	/// or null.
	/// </summary>
	public ZombieSlot AttachZombie(RoadObject_ZombieJumper zombie, bool left) {
		for(int i=0, count=zombieSlots.Length; i < count; i++) {
			if (((zombieSlots[i].transform.localPosition.x < 0) == left) && zombieSlots[i].IsEmpty() && zombieSlots[i].Attach(zombie)) {
				return zombieSlots[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Asks every slot to detach the zombie, whichever side it is on.
	/// </summary>
	public void DetachZombie(RoadObject_ZombieJumper zombie) {
		for(int i=0, count=zombieSlots.Length; i < count; i++) {
			zombieSlots[i].DeAttach(zombie);
		}
	}

	public void RemoveJumpers(bool onHit) {
		for(int i=0; i < zombieSlots.Length; i++) {
			zombieSlots[i].RemoveZombie(onHit);
		}
	}

	/// <summary>
	/// Uses the same side and empty test as HasZombieSlot, but returns the slot without attaching
	/// anything.
	/// </summary>
	public ZombieSlot GetZombieSlot(bool left) {
		for(int i=0, count=zombieSlots.Length; i < count; i++) {
			if (((zombieSlots[i].transform.localPosition.x < 0) == left) && zombieSlots[i].IsEmpty()) {
				return zombieSlots[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Rebuilds the wheel list from the inspector dummies and clears the wheel smoke effects.
	/// </summary>
	public void InitSteering() {
		wheels.Clear();

		vehicle.vehicleEffects.ClearWheelSmokes();

		for(int i = 0; i < partDummies.Length; i++) {
			if(partDummies[i].placement == ePartPlacement.Wheel) {
				wheels.Add(partDummies[i].transform);
			}
		}
	}

	/// <summary>
	/// Wheels are matched against these dummies by reference to decide which ones steer.
	/// </summary>
	public Transform[] frontWheelDummies;

	private float wheelRadius = 0.2f;
	/// <summary>
	/// idlePos is the resting height of the body, swing is the bounce amplitude, and cosTime is the
	/// bounce phase.
	/// </summary>
	private class BodySpringParams {
		public float idlePos;
		public float swing;
		public float cosTime;
	}
	BodySpringParams bodySpringParams = new BodySpringParams();
	Vector3 wheelRot = Vector3.right;

	Rigidbody rb;

	void Update() {

		UpdateBodySpring();
		UpdateWheels();
	}

	/// <summary>
	/// In the garage, or for opponents, the parameters stay at zero. With wheelRadius 0.2, the 0.4
	/// terms cancel, so idlePos equals the suspension height; a stock suspension of 1.0 gives a
	/// swing of 0.2.
	/// </summary>
	private void InitBodySpring() {
		if(IsGarage) {
			return;
		}

		bodySpringParams.idlePos = wheelRadius * 2 + vehicle.Parameters.getWheelSuspensionHeight() - 0.4f;
		bodySpringParams.swing = vehicle.dVehicle.Data.stockPhysicsParameter.suspension * 0.2f;
		bodySpringParams.cosTime = 0f;

	}

	/// <summary>
	/// Moves only the body's local y position. While grounded it bounces and decays; while airborne
	/// it drifts up and resets the bounce.
	/// </summary>
	private void UpdateBodySpring() {
		if (vehicle == null || vehicle.vehiclePhysics == null || body == null) {
			return;
		}

		if (bodySpringParams == null) {
			return;
		}
		
		// The rigidbody is looked up once and cached for later frames.
		if (rb == null) {
			rb = vehicle.vehiclePhysics.GetComponent<Rigidbody>();
		}

		if (rb == null) {
			return;
		}
		
		Vector3 lp = body.localPosition;

		if(vehicle.vehiclePhysics.IsGrounded) {
			lp.y = bodySpringParams.idlePos + Mathf.Cos(bodySpringParams.cosTime) * bodySpringParams.swing;
			// Each frame the amplitude shrinks by dt × mass × 0.0004. For mass 1000 at dt 0.02,
			// that is a factor of 0.992 per frame.
			bodySpringParams.swing *= 1f - Time.deltaTime * rb.mass * 0.0004f;
			// The phase advances 5 radians per second, giving a bounce period of about 1.26
			// seconds.
			bodySpringParams.cosTime += Time.deltaTime * 5f;
		} else {
			// Eases towards idlePos + 0.2 at a rate of 1 per second. Resetting swing and phase
			// means landing starts a fresh bounce from its top, since cos(0) = 1.
			lp.y += (bodySpringParams.idlePos + 0.2f - lp.y) * Time.deltaTime * 1f;
			bodySpringParams.swing = vehicle.dVehicle.Data.stockPhysicsParameter.suspension * 0.25f;
			bodySpringParams.cosTime = 0f;
		}

		body.localPosition = lp;
	}

	private float wheelAcceleration;
	private float tearWheel = 0.0f;

	/// <summary>
	/// Damage accumulates with no cap or decay in the code shown.
	/// </summary>
	public void TearWheels(float _tear) {
		tearWheel += _tear;
	}

	/// <summary>
	/// Spin is added per frame, not scaled by deltaTime. At speed 10 and timeScale 1, the wheels
	/// turn 31.4 degrees each frame. When airborne, the spin rate decays by a factor of 1 − 2·dt.
	/// </summary>
	private void UpdateWheels() {
		if (vehicle != null && vehicle.vehiclePhysics != null && vehicle.vehiclePhysics.isGrounded) {
			wheelAcceleration = vehicle.vehiclePhysics.currentSpeed * 3.14f * Time.timeScale;
		} else {
			wheelAcceleration *= 1f - Time.deltaTime * 2f;
		}
		
		wheelRot.x += wheelAcceleration;

		// Past 70 accumulated tear, the wheels wobble up to ±10 degrees on z.
		if(tearWheel > 70f) {
			wheelRot.z = Mathf.Sin(Time.time) * 10f;
		}

		foreach(Transform t in wheels) {
			if(t == null) {
				continue;
			}
			bool isFrontWheel = false;

			for(int i=0, iEnd=frontWheelDummies.Length; i < iEnd; i++) {
				if(frontWheelDummies[i] == t) {
					isFrontWheel = true;
					break;
				}
			}

			// Front wheels take the physics steer angle on y; the rest share wheelRot unchanged.
			if(isFrontWheel) {
				Vector3 rot = wheelRot;
				rot.y = vehicle.vehiclePhysics.frontWheelSteerAngle;
				t.transform.localEulerAngles = rot;
			} else {
				t.transform.localEulerAngles = wheelRot;
			}
		}
	}

	/// <summary>
	/// Holds the state of one loosened bumper: its transform, rotation pivot and axis, a random
	/// direction, accumulated tear and shake strength.
	/// </summary>
	private class TearedBumperParams {
		public Transform tr;
		public Vector3 rotLocalPivot;
		public Vector3 rotAxis;
		public float rotDir;
		public float tearness;
		public float shakeIntensity;
	}
	TearedBumperParams tearedBumper = new TearedBumperParams();

	/// <summary>
	/// The first call finds the back-bumper Part among the children and fixes a random direction.
	/// While accumulated tearness stays below 100, each call bends the bumper by 0.1 to 0.15 ×
	/// _tear degrees.
	/// </summary>
	public void TearBackBumper(float _tear) {
		tearedBumper.tearness += _tear;

		if (tearedBumper.tr == null) {
			Part[] parts = gameObject.GetComponentsInChildren<Part>();
			if (parts != null) {
				foreach (var part in parts) {
					if (part != null)
					{
						if (part.resourceData.PartPlacement == ePartPlacement.BackBumper)
						{
							tearedBumper.tr = part.transform;

							// Mathf.Sign returns 1 for zero, so rotDir is always +1 or −1.
							tearedBumper.rotDir = Mathf.Sign(UnityEngine.Random.value - 0.5f);
							// The pivot sits on the opposite side from the turn direction: rotDir
							// 1 gives x = −1.7.
							tearedBumper.rotLocalPivot = new Vector3(-tearedBumper.rotDir * 1.7f, 0.5f, 0.5f);
							tearedBumper.rotAxis = new Vector3(0.3f, 1f, -0.2f).normalized;
						}
					}
				}
			}
		}

		if (tearedBumper.tr != null) {
			if(tearedBumper.tearness < 100f) {
				tearedBumper.tr.RotateAround(
					tearedBumper.tr.position + tearedBumper.rotLocalPivot,
					tearedBumper.rotAxis,
					UnityEngine.Random.Range(0.1f, 0.15f) * tearedBumper.rotDir * _tear
				);
			}
		}
	}

	/// <summary>
	/// Rocks the bumper with a sine of time. The angle scales with shakeIntensity and with speed /
	/// 50, so at speed 50 and intensity 1 the angle per second is sin(2t).
	/// </summary>
	private void UpdateTear() {
		if (vehicle != null && vehicle.vehiclePhysics != null && tearedBumper != null && tearedBumper.tr != null) {
			if (tearedBumper.shakeIntensity > 0f) {
				tearedBumper.tr.RotateAround(
					tearedBumper.tr.position + tearedBumper.rotLocalPivot,
					tearedBumper.rotAxis,
					Mathf.Sin(Time.time * tearedBumper.shakeIntensity * 2f) * tearedBumper.shakeIntensity * (vehicle.vehiclePhysics.currentSpeed / 50f) * Time.deltaTime
				);
			}
		}
	}

	private List<Transform> brokenWheels = new List<Transform>();

	/// <summary>
	/// Hides one randomly chosen front wheel and throws a physics clone in its place. Does nothing
	/// when no wheel matches a front dummy.
	/// </summary>
	public void BreakRandomWheel(Vector3 vel) {
		List<Transform> frontWheels = new List<Transform>();

		foreach(Transform t in wheels) {
			bool isFrontWheel = false;
			for(int i=0; i < frontWheelDummies.Length; i++) {
				if(frontWheelDummies[i] == t) {
					isFrontWheel = true;
					break;
				}
			}
			if(isFrontWheel) {
				frontWheels.Add(t);
			}
		}

		if(frontWheels.Count == 0) {
			return;
		}

		// The integer Range excludes its upper bound, so every front wheel index can be chosen.
		Transform wheel = frontWheels[UnityEngine.Random.Range(0, frontWheels.Count)];
		Transform newWheel = GameObject.Instantiate(wheel);
		newWheel.position = wheel.position;
		newWheel.rotation = wheel.rotation;
		// Moves the clone to the RoadObject layer.
		newWheel.gameObject.layer = LayerMask.NameToLayer("RoadObject");
		wheel.gameObject.SetActive(false);

		newWheel.gameObject.AddComponent<SphereCollider>();
		Rigidbody rb = newWheel.gameObject.AddComponent<Rigidbody>();
		rb.mass = 20f;
		// Pushes the clone outward along world x, away from the vehicle's centre. The magnitude is
		// mass × 50, which is 1000 for mass 20.
		rb.AddForce(Vector3.right * Mathf.Sign(wheel.position.x - transform.position.x) * rb.mass * 50);
		rb.AddForce(vel * UnityEngine.Random.Range(30f, 70f) * rb.mass, ForceMode.Force);
		// The clone keeps spinning in proportion to the wheel's current spin rate.
		rb.AddRelativeTorque(new Vector3(wheelAcceleration, 0f, 0f) * 20, ForceMode.Force);
		brokenWheels.Add(newWheel);
	}

	/// <summary>
	/// Shows all hidden wheels again and destroys every thrown clone.
	/// </summary>
	public void FixBrokenWheels() {
		for(int i=0; i < wheels.Count; i++) {
			wheels[i].gameObject.SetActive(true);
		}

		for(int i=0, cnt=brokenWheels.Count; i < cnt; i++) {
			GameObject.Destroy(brokenWheels[i].gameObject);
		}
		brokenWheels.Clear();
	}
}
