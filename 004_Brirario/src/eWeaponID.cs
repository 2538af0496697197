/// <summary>
/// Weapon part ids by name, for the developer rewards on the profile page (DWeapon takes the part
/// id as an int).
/// </summary>
public static class eWeaponID
{
    public const int MACHINEGUN = 2001;
    public const int MACHINETURBO = 2002;
    public const int PIERCINGTURBO = 2003;
    public const int TIMERGUN = 2004;
    public const int ROCKETLAUNCHER = 2005;
}
