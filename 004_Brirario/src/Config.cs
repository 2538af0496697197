/// <summary>
/// Older name for the level modes, kept for the mission texts.
/// </summary>
public static class Config
{
    public static class LevelMode
    {
        public const eLevelMode ENDURANCE = eLevelMode.endurance;
    }
}
