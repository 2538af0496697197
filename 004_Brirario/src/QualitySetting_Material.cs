/*
 * Replaces the renderer's material array with materials loaded from Resources for the given tier,
 * and skips the work when the tier has not changed.
 */
using System.Collections.Generic;
using UnityEngine;

public class QualitySetting_Material : QualitySetting
{
    public List<string> strLevelMax = new List<string>();    //  max
    public List<string> strLevelUltra = new List<string>();  //  ultra
    public List<string> strLevelHigh = new List<string>();   //  high
    public List<string> strLevelMedium = new List<string>(); //  medium
    public List<string> strLevelLow = new List<string>();    //  low

    private int lastQuality = -10;     //  암묵적으로 선언했으나 조건문에 걸리지 않도록 하기 위해
    
    public override void SetQuality(eQuality quality)
    {
        // Repeated calls with the same tier return early, so materials are loaded only when the
        // tier changes.
        if (lastQuality == (int)quality)
            return;

        lastQuality = (int)quality;

        //  이하의 selectedLevel 에 해당되는 quality level에 대한 값에 대해서는 검증하지 않음.
        MeshRenderer selectRenderer = GetComponent<MeshRenderer>();
        SkinnedMeshRenderer skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();

        List<string> selectedLevel = null;

        switch (quality)
        {
            case eQuality.low: selectedLevel = this.strLevelLow; break;
            case eQuality.medium: selectedLevel = strLevelMedium; break;
            case eQuality.high: selectedLevel = strLevelHigh; break;
            case eQuality.ultra: selectedLevel = strLevelUltra; break;
            case eQuality.max: selectedLevel = strLevelMax; break;
        }
        
        // The array length follows the tier's path list, and entry i becomes the material for
        // submesh i.
        Material[] materials = new Material[selectedLevel.Count];
        for(int i = 0; i < selectedLevel.Count; ++i)
        {
            // Paths are relative to a Resources folder, and a path that fails to load leaves a
            // null in that slot.
            var res = Resources.Load<Material>(selectedLevel[i]);
            materials[i] = res;
        }

        if(selectRenderer != null)
        {
            selectRenderer.sharedMaterials = materials;
        }
        // Both renderer types get the same array when present. sharedMaterials replaces the shared
        // materials, not per-instance copies.
        if(skinnedMeshRenderer != null)
        {
            skinnedMeshRenderer.sharedMaterials = materials;
        }
    }
}
