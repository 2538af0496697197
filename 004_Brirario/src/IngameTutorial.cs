/// <summary>
/// One in-race tutorial step; IngameTutorialDatas lists them. SlowDownTimeScale slows the race
/// while it is shown, NeedToStopGame pauses it instead.
/// </summary>
public class IngameTutorial
{
    public enum eTutorialId
    {
        selectControl_and_killZombies,
        beastmode,
        beastmode2,
        useWeapon,
        jumper,
        fatZombie,
        combo,
        turretMode,
    }

    public eTutorialId ID;
    public bool SlowDownTimeScale;
    public bool NeedToStopGame;

    public IngameTutorial(eTutorialId id, bool slowDownTimeScale, bool needToStopGame = false)
    {
        ID = id;
        SlowDownTimeScale = slowDownTimeScale;
        NeedToStopGame = needToStopGame;
    }
}
