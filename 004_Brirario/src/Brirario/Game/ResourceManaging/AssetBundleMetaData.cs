/*
 * Fixed pair of an asset bundle name and its integer version, set once in the constructor.
 */
namespace Brirario.Game.ResourceManaging
{
    public class AssetBundleMetaData
    {
        public readonly string Name;
        public readonly int Version;

        public AssetBundleMetaData(string name, int version)
        {
            Name = name;
            Version = version;
        }
    }
}
