/// <summary>
/// Older name for the menu tutorial ids: None is no tutorial running.
/// </summary>
public static class TutorialManager
{
    public static class eID
    {
        public const MenuTutorial.eID None = MenuTutorial.eID.none;
    }
}
