using System;

/// <summary>A quest that can be done only until EndDate (server time).</summary>
public class QuestLimitedTime : Quest
{
    public readonly DateTime EndDate;

    public QuestLimitedTime(int _ID, Mission.eType _mission, int _param, DReward reward, int prestigePoint, DateTime endDate)
        : base(_ID, eType.limited, _mission, _param, reward, prestigePoint)
    {
        EndDate = endDate;
    }

    public override bool IsInTime()
    {
        return DailyBonus.GetNow() < EndDate;
    }

    public override bool IsActive()
    {
        return base.IsActive() && IsInTime();
    }
}
