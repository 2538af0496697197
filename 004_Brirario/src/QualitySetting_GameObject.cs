/*
 * Shows or hides its object by tier, and keeps turret-flagged objects always on in turret levels.
 */
using UnityEngine;

public class QualitySetting_GameObject : QualitySetting
{
    public eQuality enableFrom;
    public bool enableInTurret; // Turret 이펙트는 항상 보이게

    public override void SetQuality(eQuality quality)
    {
        if (enableInTurret && MissionSystem.GetLevel(User.LastSelectedTier, User.LastSelectedLevelId).LevelMode == eLevelMode.turret)
        {
            gameObject.SetActive(true);
            return;
        }
        
        // This relies on enum order: the object is active at enableFrom and at every higher tier.
        gameObject.SetActive(quality >= enableFrom);
    }
}
