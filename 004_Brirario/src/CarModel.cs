/*
 * Shows a car as wrecked by hiding its main renderer and switching on separate pieces, and
 * remembers each piece's local pose so Reset can undo it. SetHit must run before Reset does
 * anything, because Reset checks the hit flag and reads the saved poses by index. Both do nothing
 * when mainRenderer is unset. The class also turns on one random fire effect, recolors its
 * ColorRandom renderers and reports the car's furthest z.
 */
using UnityEngine;
using System;

public class CarModel : MonoBehaviour {

	public SoftShadow shadow;

	public LmUpdater lmUpdater;
	
	public ColorRandom[] renderers;

	public ParticleSystem[] fires;

	public Renderer mainRenderer;
	public GameObject[] pieces;
	private Vector3[] pos;
	private Vector3[] rot;
	private bool hit = false;

	public void EnableFire() {
		// The integer Range excludes its upper bound, so i is a valid index and exactly one fire
		// stays active; with no fires the loop does nothing.
		int i = UnityEngine.Random.Range(0, fires.Length);
		for (int j=0 ; j<fires.Length ; ++j) {
			fires[j].gameObject.SetActive(j == i);
		}
	}

	public void SetColor() {
		for (int i=0 ; i<renderers.Length ; ++i) {
			renderers[i].SetColor();
		}
	}

	public bool SetHit() {
		if (mainRenderer == null) {
			return false;
		}
		
		this.hit = true;
		// The snapshot arrays are rebuilt on every hit, and Reset indexes them with pieces.Length,
		// so pieces must keep its length between SetHit and Reset.
		this.pos = new Vector3[this.pieces.Length];
		this.rot = new Vector3[this.pieces.Length];
		for (int i = 0; i < this.pieces.Length; i++) {
			this.pos[i] = this.pieces[i].transform.localPosition;
			this.rot[i] = this.pieces[i].transform.localEulerAngles;
			this.pieces[i].SetActive(true);
		}
		this.mainRenderer.enabled = false;

		// Each successful hit adds one to all three bus achievement levels at once.
		if (GameLogic.Instance != null) {
			GameLogic.Instance.AddAchievementProgress(eAchievement.DestroyBuses_Level1, 1f);
			GameLogic.Instance.AddAchievementProgress(eAchievement.DestroyBuses_Level2, 1f);
			GameLogic.Instance.AddAchievementProgress(eAchievement.DestroyBuses_Level3, 1f);
		}

		return true;
	}

	public void Reset() {
		if (mainRenderer == null) {
			return;
		}

		// This guard keeps a second Reset, or one without a hit, from reading pos and rot before
		// SetHit has filled them.
		if (!this.hit) {
			return;
		}

		this.hit = false;
		for (int i = 0; i < this.pieces.Length; i++) {
			this.pieces[i].transform.localPosition = this.pos[i];
			this.pieces[i].transform.localEulerAngles = this.rot[i];
			this.pieces[i].SetActive(false);
		}
		this.mainRenderer.enabled = true;
	}

	public float GetZ() {
		// Returns the largest world z of the root and its pieces: a root at 5 with pieces at 3 and
		// 8 gives 8, and with no pieces it gives the root's z.
		float z = transform.position.z;
		foreach (var item in this.pieces) {
			z = Mathf.Max(z, item.transform.position.z);
		}
		return z;
	}
}
