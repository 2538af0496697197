/// <summary>
/// The asset-bundle list command AssetBundleManager sends: eServerCommands GAME_GetAvailableAssetBundles.
/// </summary>
public enum eUser2DServerCommands
{
    GET_ASSETBUNDLE = 1046,
}
