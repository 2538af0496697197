/// <summary>
/// Older name for the new-feature kinds of a map button: None shows no badge.
/// </summary>
public static class NewFeatureType_v2
{
    public const eNewFeatureOnLevel None = eNewFeatureOnLevel.none;
}
