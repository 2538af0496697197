/*
 * Applies a flag to the particle system's collision settings at startup.
 */
using UnityEngine;

public class ParticleCollision : MonoBehaviour
{
	public bool enableCollision;

	void Start()
	{
		var ps = GetComponent<ParticleSystem>();
		var collision = ps.collision;

		collision.enabled = enableCollision;
		collision.enableDynamicColliders = enableCollision;
		// A zero layer mask collides with no layers.
		collision.collidesWith = 0;
	}
}
