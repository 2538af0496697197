/// <summary>
/// Older name for the menu tutorial ids: Completed is no tutorial left to run.
/// </summary>
public static class TutorialInGame
{
    public static class eType
    {
        public const MenuTutorial.eID Completed = MenuTutorial.eID.none;
    }
}
