using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The backend's admin channel: pushes the player's pending profile changes (the UserInfo bulk,
/// CMD_UPDATE_USER), keeps the item transactions and purchase results of the session for the log,
/// and holds a reward granted by an admin until it is taken.
/// </summary>
public class AdminTool
{
    private static AdminTool _instance;

    public static AdminTool Instance
    {
        get
        {
            if (_instance == null)
                _instance = new AdminTool();
            return _instance;
        }
    }

    private readonly List<string> transactions = new List<string>();
    private DReward managedReward = new DReward();

    public void Send_UpdateUserInfo()
    {
        User.Me.UpdateUserInfo(User.Me.OnUpdateUserInfoSuccess, User.Me.OnUpdateUserInfoFailed);
    }

    public void Send_Progress()
    {
        User.Me.AddTiersToBulk();
        User.Me.AddTimersToBulk();
        Send_UpdateUserInfo();
    }

    public void Send_VehicleSaveData()
    {
        User.Me.AddSelectedVehicleToBulk();
        Send_UpdateUserInfo();
    }

    public void Send_WeaponSaveData()
    {
        User.Me.AddSelectedWeaponToBulk();
        Send_UpdateUserInfo();
    }

    public void AddVehicleSaveDataToBulk(Vehicle vehicle)
    {
        User.Me.AddSelectedVehicleToBulk();
    }

    public void AddTransactionToBulk(eItemID itemID, int amount, string description)
    {
        transactions.Add(itemID + " " + amount + " " + description);
    }

    public void Send_BulkTransactions()
    {
        foreach (string transaction in transactions)
            Debug.Log("Transaction: " + transaction);
        transactions.Clear();
    }

    public void Send_Purchase(eIAP iap, int bundleID, int status, string message)
    {
        Debug.Log("Purchase " + iap + " bundle " + bundleID + " status " + status + ": " + message);
    }

    public DReward GetManagedReward()
    {
        return managedReward;
    }

    public void Send_ConsumeManagedReward()
    {
        managedReward = new DReward();
    }
}
