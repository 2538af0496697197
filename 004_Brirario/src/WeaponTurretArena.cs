using UnityEngine;

/// <summary>
/// The mounted rifle of turret mode, with a spotlight that flares to spotlightFireIntensity while
/// firing and falls back to its set intensity otherwise.
/// </summary>
public class WeaponTurretArena : WeaponAlternateRifleGun
{
    public Light spotlight;
    public float spotlightFireIntensity = 2f;

    private float spotlightIntensity = -1f;

    protected override void Update()
    {
        base.Update();

        if (spotlight == null || !spotlight.enabled)
            return;

        if (isShooting)
        {
            if (spotlightIntensity < 0)
                spotlightIntensity = spotlight.intensity;
            spotlight.intensity = spotlightFireIntensity;
        }
        else if (spotlightIntensity >= 0)
        {
            spotlight.intensity = spotlightIntensity;
            spotlightIntensity = -1f;
        }
    }
}
