/*
 * Returns the mystery boxes that give any of the given reward items and are either on sale at the
 * current server time or already owned by the player, as a new list that is never null.
 */
using System.Collections.Generic;

public static class MysteryBoxDatasExtensions
{
    public static List<DMysteryBox> GetAvailableMysteryBoxDatasByReward(List<eItemID> itemIDs)
    {
        List<DMysteryBox> availableMysteryBoxes = new List<DMysteryBox>();
        List<DMysteryBox> contains = MysteryBoxDatas.GetMysteryBoxDatasByReward(itemIDs);

        if (contains != null)
        {
            for (int i = 0; i < contains.Count; i++)
            {
                // A box the player holds at least one of is kept even when it is not on sale now.
                if (contains[i].IsAvailable(ServerCommunication.Instance.GetServerTime()) || User.Me.Inventory.GetMysteryBoxCount(contains[i].SpecialID) > 0)
                {
                    availableMysteryBoxes.Add(contains[i]);
                }
            }
        }

        return availableMysteryBoxes;
    }
}
