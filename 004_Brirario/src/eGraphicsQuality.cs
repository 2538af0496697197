/// <summary>Graphics quality steps by name; they are the eQuality levels.</summary>
public static class eGraphicsQuality
{
    public const eQuality LOW = eQuality.low;
    public const eQuality MID = eQuality.medium;
    public const eQuality HIGH = eQuality.high;
}
