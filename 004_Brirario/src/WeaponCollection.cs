using System.Collections.Generic;

/// <summary>
/// The weapon the player would take from a collection: the best one owned.
/// </summary>
public static class WeaponCollection
{
    public static WeaponDatas GetActualWeaponData(eWeaponCollection collection)
    {
        int partID = User.Me.GetBestWeaponForCollection(new List<eWeaponCollection>() { collection }, null);
        return WeaponDatas.GetDatas(partID);
    }
}
