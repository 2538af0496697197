/*
 * Represents a player's vehicle part, keyed by vehicle ID and part ID and carrying owned and
 * equipped flags. Static part details are looked up on first use and cached, and only the equipped
 * state round-trips through a hashtable.
 */
using System.Collections;


public class DPart : DItem
{
	
	protected bool _equipped;
	protected bool _owned;
	
	private PartDatas partData;

    // Properties
	public bool Equipped { get {return _equipped; } }
	public bool Owned{ get { return _owned; } }

	public void SetEquipped(bool used)
	{
		_equipped  = used;
	}
	public void SetOwned(bool owned)
	{
		_owned  = owned;
	}
	public VehicleParameters Parameters { get{ return (PartData != null) ? PartData.Parameters : null; }}

	/// <summary>
	/// Copies only the two flags; the IDs and cached part data are left as they are.
	/// </summary>
	public void Set(DPart dPart)
	{
		_equipped  = dPart.Equipped;
		_owned  = dPart.Owned;
		
	}

    public DPart(int vehicleID, int partID, bool owned, bool used = false)
        : base(eItemID.vehiclePart, vehicleID, partID) {
        _equipped = used;
        _owned = owned;
    }
    public int VehicleID { get { return SpecialID; } }
    public int PartID { get { return SpecialID2; } }

    public bool IsWeapon() {
        return PartData != null && PartData.IsWeapon();
    }

    public DPart(int vehicleID, int partID, bool owned, Hashtable data ) 
		: base( eItemID.vehiclePart,vehicleID,partID ) {
        // Only the equipped flag is read from the hashtable. Key u is parsed as an integer, 1
        // means equipped, and a missing key means not equipped. Ownership comes from the
        // parameter.
        _equipped = data["u"] != null ? int.Parse(data["u"].ToString()) == 1 : false;
        _owned = owned;
    }

    public PartDatas PartData {
        get {
            // A null lookup result is not cached, so later accesses try the lookup again.
            if (partData == null) partData = PartDatas.GetPartData(VehicleID, PartID);
            return partData;
        }
    }

	/// <summary>
	/// Writes only the equipped flag, as "1" or "0", under the same key the hashtable constructor
	/// reads.
	/// </summary>
	public Hashtable ToHashtable()
	{
		return new Hashtable{
			{"u",_equipped ? "1" : "0" },
		};
        
	}
}
