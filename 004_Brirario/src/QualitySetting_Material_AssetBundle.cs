/*
 * Does the same tier-driven material swap as the Resources version, but loads each material by
 * name through AssetBundleManager from the bundle named in AssetBundleName.
 */
using Brirario.Game.ResourceManaging;
using System.Collections.Generic;
using UnityEngine;

public class QualitySetting_Material_AssetBundle : QualitySetting
{
    public string AssetBundleName = string.Empty;
    public List<string> strLevelMax = new List<string>();    //  max
    public List<string> strLevelUltra = new List<string>();  //  ultra
    public List<string> strLevelHigh = new List<string>();   //  high
    public List<string> strLevelMedium = new List<string>(); //  medium
    public List<string> strLevelLow = new List<string>();    //  low

    private int lastQuality = -10;     //  암묵적으로 선언했으나 조건문에 걸리지 않도록 하기 위해

    public override void SetQuality(eQuality quality)
    {
        // Skips reloading when the tier matches the one applied last.
        if (this.lastQuality == (int)quality) return;
        this.lastQuality = (int)quality;

        MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
        SkinnedMeshRenderer skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();

        List<string> levelPaths = null;

        // Every tier has a list, and the order of the chosen list sets the submesh order in the
        // new array.
        switch (quality)
        {
            case eQuality.low: levelPaths = this.strLevelLow; break;
            case eQuality.medium: levelPaths = this.strLevelMedium; break;
            case eQuality.high: levelPaths = this.strLevelHigh; break;
            case eQuality.ultra: levelPaths = this.strLevelUltra; break;
            case eQuality.max: levelPaths = this.strLevelMax; break;
        }

        Material[] loaded = new Material[levelPaths.Count];
        for (int i = 0; i < levelPaths.Count; ++i)
        {
            loaded[i] = AssetBundleManager.LoadResource<Material>(levelPaths[i], this.AssetBundleName, false);
        }

        // Unity's boolean conversion treats a missing or destroyed renderer as false, so only
        // existing renderers receive the array.
        if (meshRenderer) meshRenderer.sharedMaterials = loaded;
        if (skinnedMeshRenderer) skinnedMeshRenderer.sharedMaterials = loaded;
    }

}
