/*
 * Animates one pooled damage number. Show sets the rounded text and starts Animate, which drifts,
 * fades and faces the main camera, then hands the indicator back to the pool; the loop ends early
 * if the camera is gone.
 */
using UnityEngine;
using System.Collections;

public class FloatingDamageIndicator : MonoBehaviour 
{
	public TextMesh text;

	//-----

	public void Show(float damage, float duration, Vector3 pos)
	{
		text.SetText(damage.ToString("0"), eFont.Font1, true, true);
		StartCoroutine(Animate(duration, pos));
	}

	//-----

	private IEnumerator Animate(float duration, Vector3 startPos)
	{
		transform.position = startPos;

		Color oc = new Color(1f, 1f, 1f, 1f);
		Color dc = new Color(1f, 1f, 1f, 0f);

		MaterialColorAnimator mca = text.GetComponent<MaterialColorAnimator>();
		mca.Start();

		float t = 0f;
		// Upward speed loses 20 units per second, so a start of 6 rises for 0.3 s and then falls,
		// while side drift eases toward 0.15.
		float acc = UnityEngine.Random.Range(5f, 8f);
		float sideSpeed = UnityEngine.Random.Range(-5f, 5f);

		while (t <= duration && CGame.Instance.MainCamera != null)
		{
			Vector3 pos = transform.localPosition;
			pos.y += acc * Time.deltaTime;
			pos.x += sideSpeed * Time.deltaTime;

			transform.localPosition = pos;

			acc -= Time.deltaTime * 20;
			sideSpeed = Mathf.Lerp(sideSpeed, .15f, Time.deltaTime * .75f);

			mca.color = Color.Lerp(oc, dc, (t)/duration);

			transform.LookAt(CGame.Instance.MainCamera.transform);
            float distance = Vector3.Distance(transform.position, CGame.Instance.MainCamera.transform.position);
            // Scale grows from 1 at the camera to 4 at 80 units or more; at 40 units it is 2.5.
            float scale = Mathf.InverseLerp(0, 80, distance) * 3 + 1;
            transform.localScale = new Vector3(scale, scale, scale);
			yield return 0;
			t += Time.deltaTime;
		}
		
		FloatingDamageIndicatorPool.instance.Put(this);
	}

}
