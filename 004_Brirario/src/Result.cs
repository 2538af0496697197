/// <summary>
/// The outcome of one run, handed to the results screens: what was achieved, the cash it earned
/// and its parts, and the bests before the run. In a challenge Armor carries the stars earned.
/// </summary>
public class Result
{
    public GameMode GameMode;
    public GameLogic.eState State;

    public int Score;
    public int Kills;
    public int Distance;
    public int Combo;
    public int Time;
    public int ElapsedTime;
    public int CoinsCollected;
    public int Armor;

    public int CashReward;
    public int CashRewardVIP;
    public int DoubleCashBonus;
    public int CashRewardWithDoubleCoins;
    public int CashReward_score;
    public int CashReward_kills;
    public int CashReward_collected;
    public int CashReward_vehicle;
    public int VehicleCashBonus;

    public bool IsJustCompleted;
    public bool IsBestScore;
    public bool IsTurretCompleted;
    public bool IsDebugCompleted;

    public int BestScore;
    public int BestDistance;
    public int BestKills;
    public int BestCombo;
}
