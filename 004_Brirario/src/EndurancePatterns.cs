using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The endurance patterns, grouped in easy, medium and hard children. LoadPatterns gives each
/// pattern the distance band of its group and drops the patterns holding zombie kinds the level
/// does not allow.
/// </summary>
public class EndurancePatterns : MonoBehaviour
{
    public Transform easy;
    public Transform medium;
    public Transform hard;

    public void LoadPatterns(bool isStrikerAllowed, bool isCrusherAllowed, bool isJumperAllowed,
        float easyMin, float easyMax, float mediumMin, float mediumMax, float hardMin, float hardMax)
    {
        List<RoadObject.eRoadObjectType> forbidden = new List<RoadObject.eRoadObjectType>();
        if (!isStrikerAllowed) forbidden.Add(RoadObject.eRoadObjectType.zombie_striker);
        if (!isCrusherAllowed) forbidden.Add(RoadObject.eRoadObjectType.zombie_fat);
        if (!isJumperAllowed) forbidden.Add(RoadObject.eRoadObjectType.zombie_jumper);

        SetGroup(easy, easyMin, easyMax, forbidden);
        SetGroup(medium, mediumMin, mediumMax, forbidden);
        SetGroup(hard, hardMin, hardMax, forbidden);
    }

    private void SetGroup(Transform group, float min, float max, List<RoadObject.eRoadObjectType> forbidden)
    {
        if (group == null)
            return;

        foreach (RoadObjectPattern p in group.GetComponentsInChildren<RoadObjectPattern>(true))
        {
            bool allowed = true;
            foreach (RoadObjectPatternElement e in p.elements)
            {
                if (e != null && forbidden.Contains(e.type))
                {
                    allowed = false;
                    break;
                }
            }

            if (!allowed)
            {
                // Detached first, so the generator does not find it before the deferred destroy.
                p.transform.parent = null;
                Destroy(p.gameObject);
                continue;
            }

            p.minDistance = min;
            p.maxDistance = max;
        }
    }
}
