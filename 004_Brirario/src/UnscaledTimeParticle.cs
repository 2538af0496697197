/*
 * Keeps a particle system animating while game time is almost frozen by simulating it with
 * unscaled time.
 */
using UnityEngine;

public class UnscaledTimeParticle : MonoBehaviour
{
    private ParticleSystem ps;

    void Awake()
    {
        ps = GetComponent<ParticleSystem>();
    }

    void Update()
    {
        if (Time.timeScale < 0.01f)
        {
            ps.Simulate(Time.unscaledDeltaTime, true, false);
        }
    }
}
