/*
 * Represents a vehicle part as a DItem whose first two special IDs are the vehicle and part IDs.
 * It adds owned and equipped flags and a PartDatas lookup cached on first use, and it stores its
 * equipped flag in a Hashtable under "u".
 */
using UnityEngine;
using System.Collections;

public class DPart : DItem
{
	protected bool _equipped;
	protected bool _owned;
	private PartDatas partData;

    public DPart(int vehicleID, int partID, bool owned, bool used = false) : base(eItemID.vehiclePart, vehicleID, partID)
	{
		_equipped = used;
		_owned = owned;
	}

	public DPart(int vehicleID, int partID) : this(vehicleID, partID, true, true)
	{
	}
	
	public DPart(int vehicleID, int partID, bool owned, Hashtable data) : base(eItemID.vehiclePart, vehicleID, partID)
	{
		// Equipped only when "u" parses to 1. A missing key means unequipped, and a non-numeric
		// value makes int.Parse throw.
		_equipped = data["u"] != null? int.Parse(data["u"].ToString())==1 : false;
		_owned = owned;
	}
	
	public bool Equipped
	{
		get
		{
			return _equipped;
		}
	}
	
	public bool Owned
	{
		get
		{
			return _owned;
		}
	}
	
	public void SetEquipped(bool used)
	{
		_equipped = used;
	}

	public void SetOwned(bool owned)
	{
		_owned = owned;
	}
	
	public VehicleParameters Parameters
	{
		get
		{
			return PartData!=null? PartData.Parameters : null;
		}
	}
	
	/// <summary>
	/// Copies only the two flags; IDs and cached data stay as they are.
	/// </summary>
	public void Set(DPart dPart)
	{
		_equipped	= dPart.Equipped;
		_owned		= dPart.Owned;
	}
	
	public int VehicleID
	{
		get
		{
			return SpecialID;
		}
	}
	
	public int PartID
	{
		get
		{
			return SpecialID2;
		}
	}

    public bool IsWeapon()
    {
        return PartData != null && PartData.IsWeapon();
    }
	
	public PartDatas PartData
	{
		get
		{
			// A null lookup result is not cached, so the lookup is retried on the next access.
			if(partData == null)
			{
				partData = PartDatas.GetPartData(VehicleID, PartID);
			}
			
			return partData;
		}
	}
	
	public Hashtable ToHashtable()
	{
		// Writes "1" or "0", the form the Hashtable constructor reads back.
		return new Hashtable
				{
					{"u",(_equipped?"1":"0")}
				};
	}
}
