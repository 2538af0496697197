/// <summary>
/// New-feature badge kind on a map button; None shows no badge.
/// </summary>
public enum NewFeatureType_v2
{
    None,
}
