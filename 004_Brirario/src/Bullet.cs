/*
 * Base bullet component whose lifeTime caps BulletAlternateRifleGun's flight time in seconds.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public float lifeTime = 2.0f;

	public Bullet()
	{
	}
}
