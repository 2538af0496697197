using UnityEngine;

/// <summary>
/// Floating health bar over a damaged road object: Init takes the full health, SetHealth scales
/// the fill to the part left.
/// </summary>
public class HealthBar : MonoBehaviour
{
    public Transform fill;
    public float Progress { get; private set; }

    private float maxHealth = 1f;

    public void Init(float maxHealth)
    {
        this.maxHealth = maxHealth > 0 ? maxHealth : 1f;
        SetHealth(maxHealth);
    }

    public void SetHealth(float health)
    {
        Progress = Mathf.Clamp01(health / maxHealth);
        if (fill != null)
        {
            Vector3 s = fill.localScale;
            s.x = Progress;
            fill.localScale = s;
        }
    }
}
