/// <summary>
/// Older name for the level modes: story is the campaign level mode.
/// </summary>
public static class eGameModeType
{
    public const eLevelMode story = eLevelMode.level;
}
