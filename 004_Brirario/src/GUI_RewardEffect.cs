/*
 * Animates a reward burst: after `Init` sets the kind, amount and screen endpoints, `Update`
 * spawns up to `maxCount` cash, gold or beast copies near `from`. It moves each copy along a curve
 * to `to` and destroys each one on arrival. When every copy is spawned and gone, it destroys its
 * own object. `Init` must run before the first `Update`; otherwise `maxCount` is 0, the list is
 * empty and the object destroys itself at once.
 */
using UnityEngine;
using System.Collections.Generic;
public class GUI_RewardEffect : MonoBehaviour
{
	public Transform cash;
	public Transform gold;
	public Transform beast;
	private bool isSet;
	private Vector3 from;
	private Vector3 to;
	private int type;
	private int val;
	private int count;
	private int maxCount;
	private float nextParticleTime;
	private List<Particle> particles = new List<Particle>();
	/// <summary>
	/// Expects `values` as int type, int amount, Vector3 start, Vector3 end; a wrong type or order
	/// fails at the cast.
	/// </summary>
	public void Init(params object[] values)
	{
		type = (int)values[0];
		val = (int)values[1];
		from = (Vector3)values[2];
		to = (Vector3)values[3];
		// Both endpoints share z = -110 so the copies travel in one flat plane.
		from.z = to.z = -110f;
		if (type == 1)
		{
			// Cash gets one copy per 35 units, capped at 100; for example 700 gives 20 and 34
			// gives 0.
			maxCount = Mathf.Clamp(val / 35, 0, 100);
		}
		else if (type == 2)
		{
			// Gold gets five copies per unit, capped at 100; for example 3 gives 15.
			maxCount = Mathf.Clamp(val * 5, 0, 100);
		}
		else
		{
			maxCount = val;
		}
		isSet = true;
	}
	private void Update()
	{
		// At most one copy spawns per frame, roughly every 0.01–0.015 s.
		if (count < maxCount)
		{
			nextParticleTime -= Time.deltaTime;
			if (nextParticleTime <= 0f)
			{
				nextParticleTime += Random.Range(0.01f, 0.015f);
				Particle p = new Particle();
				Vector2 offset = Random.insideUnitCircle * 20f;
				p.P0 = from + new Vector3(offset.x, offset.y, 0);
				p.P1 = to;
				p.T0 = new Vector3(UnityEngine.Random.Range(-300, 300), Random.Range(-100f, 100f), 0);
				// The end tangent points up or down toward the destination, for example -500 when
				// `to` is below `from`.
				p.T1 = new Vector3(UnityEngine.Random.Range(-300, 300), Mathf.Sign(to.y - from.y) * 500f, 0);
				p.Q0 = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
				p.Q1 = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
				if (type == 1)
				{
					p.tr = Instantiate(cash);
				}
				else if (type == 2)
				{
					p.tr = Instantiate(gold);
				}
				else
				{
					p.tr = Instantiate(beast);
				}
				// At 1.5–2 per second, a copy would cover t in about 0.5–0.67 s before the pause
				// below.
				p.speed = Random.Range(1.5f, 2.0f);
				particles.Add(p);
				count++;
			}
		}
		else
		{
			if (particles.Count == 0)
			{
				Destroy(gameObject);
			}
		}
		foreach (Particle particle in particles)
		{
			// Once t passes 0.2, the copy pauses for 0.5 s and crawls at a tenth of its speed. The
			// clamp then holds `tWait` at 0, so the pause runs only once.
			if (particle.t > 0.2f && particle.tWait == -1f)
			{
				particle.tWait = 0.5f;
			}
			if (particle.tWait > 0f)
			{
				particle.tWait -= Time.deltaTime;
				particle.tWait = Mathf.Clamp01(particle.tWait);
				particle.t += Time.deltaTime * particle.speed * 0.1f;
			}
			else
			{
				particle.t += Time.deltaTime * particle.speed;
				particle.t = Mathf.Clamp01(particle.t);
			}
			particle.tr.position = Util.Hermite(particle.P0, particle.T0, particle.P1, particle.T1, particle.t);
			// Arrival is tested with exact equality; the clamp above makes t reach exactly 1. The
			// Transform is destroyed before `RemoveAll` drops the record.
			if (particle.t == 1f)
			{
				Destroy(particle.tr.gameObject);
			}
		}
		particles.RemoveAll(p => p.t == 1f);
	}
	#region Particle Class
	private class Particle
	{
		public Transform tr;
		public Vector3 P0;
		public Vector3 P1;
		public Vector3 T0;
		public Vector3 T1;
		public Quaternion Q0;
		public Quaternion Q1;
		public float t;
		public float speed;
		/// <summary>
		/// -1 marks a copy that has not yet started its pause.
		/// </summary>
		public float tWait = -1;
	}
	#endregion
}
