/*
 * Fades the alpha of the eye renderers' _Color with the player vehicle's distance: minAlpha within
 * minDistance, rising to maxAlpha at maxDistance. Start caches each renderer's color and whether
 * it has the property. Update recomputes alpha and writes it only when it changes.
 */
using UnityEngine;

public class GreenEye : MonoBehaviour
{
	public float maxDistance = 50f;
	public float minDistance = 15f;

	public float minAlpha = 0f;
	public float maxAlpha = 1f;

	public Renderer[] eyeRenderers;

	private float _lastAlpha = -1f;

	private int[] propIDs;
	private int length;
	private Color[] colors;

	private float maxSqrDistance;
	private float reciprocalRange;

	// Use this for initialization
	void Start ()
	{
		maxSqrDistance = maxDistance * maxDistance;
		// A zero or inverted range falls back to a factor of 1.
		reciprocalRange = maxDistance - minDistance > 0 ? 1 / (maxDistance - minDistance) : 1;

		length = eyeRenderers.Length;

		propIDs = new int[length];
		colors = new Color[length];

		for (int i = 0 ; i < length ; i++)
		{
			// Renderers whose material lacks _Color are flagged -1 and skipped in Update. Reading
			// Renderer.material gives each renderer its own material instance.
			bool hasColor = eyeRenderers[i].material.HasProperty(ShProperties._Color);
			propIDs[i] = hasColor ? ShProperties._Color : -1; 
			
			if (hasColor)
				colors[i] = eyeRenderers[i].material.GetColor(ShProperties._Color);
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (GameLogic.Instance == null || GameLogic.Instance.vehicle == null)
			return;

		float sqrDistance = Vector3.SqrMagnitude(transform.position - GameLogic.Instance.vehicle.transform.position);

		// Beyond maxDistance nothing is written, so the eyes keep the last alpha set.
		if (sqrDistance > maxSqrDistance)
			return;

		float distance = Mathf.Sqrt(sqrDistance); 
		float alpha = minAlpha;
		if (distance > minDistance)
		{
			// With distances 15 and 50, a distance of 32.5 gives factor 0.5, so alpha lands
			// halfway between minAlpha and maxAlpha.
			float factor = ((distance - minDistance) * reciprocalRange);

			alpha = Mathf.Lerp(minAlpha, maxAlpha, factor);
		}

		// Skips material writes when alpha is unchanged. The -1 start value normally forces a
		// write on the first frame in range.
		if (alpha == _lastAlpha)
			return;

		_lastAlpha = alpha;
		
		for (int i = 0 ; i < length ; i++)
		{
			if (propIDs[i] == -1)
				continue;

			colors[i].a = alpha;
			eyeRenderers[i].material.SetColor(ShProperties._Color, colors[i]);
		}
	}
}
