/*
 * Highlights existing scene objects during a tutorial step. Show reads a title, a text, a lock
 * renderer and a list of objects from values, records each object's parent, local scale and local
 * position, and then moves the objects under tr_new_parent; it pulses the first object for as long
 * as the panel is shown. PlayShowAnim then disables the objects' animators, shakes the first
 * object, bursts the lock with particles, slides in the popup and zooms a focus ring onto that
 * object. PlayHideAnim undoes all of this, restoring each object by index from the recorded lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_MenuTutorial : GUI_Base
{
	public GameObject go_popup;
	public Transform tr_new_parent;
	public TextMesh lbl_title;
	public TextMesh lbl_text;
    public GameObject buttonFocusEffect;

    string _title;
	string _text;
	MeshRenderer _img_lock;

    public ParticleSystem p_ps_fx_ChainExplosion;
    ParticleSystem ps_fx_ChainExplosion;

    /// <summary>
    /// Entry i of each of the three lists below belongs to entry i of this list, so their order
    /// must match.
    /// </summary>
    List<GameObject> go_original_objects = new List<GameObject>();	
	List<Transform> tr_original_parents = new List<Transform>();
	List<Vector3> original_scales = new List<Vector3>();
	List<Vector3> original_positions = new List<Vector3>();	

	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);
		go_popup.SetActive(false);

		// Title and text may be missing or null; a null title skips the shake and the popup slide
		// in PlayShowAnim.
		_title = values.Length > 0 && values[0] != null ? (string)values[0] : null;
		_text = values.Length > 1 && values[1] != null ? (string)values[1] : null;
		// values[2] and values[3] must be present, but the lock renderer may be null, which skips
		// showing and bursting the lock.
		_img_lock = (MeshRenderer)values[2];

        if (_title != null)
            lbl_title.SetText(_title, eFont.Font1);
        if (_text != null)
            lbl_text.SetText(_text, eFont.Font1);

        tr_original_parents.Clear();
        original_scales.Clear();
        original_positions.Clear();
        // The caller's list is kept by reference, so later changes to it also change what gets
        // restored.
        go_original_objects = (List<GameObject>)values[3];

        foreach (GameObject go in (List<GameObject>)values[3])
        {
            tr_original_parents.Add(go.transform.parent);
        }
        foreach (GameObject go in (List<GameObject>)values[3])
        {
            original_scales.Add(go.transform.localScale);
        }
        foreach (GameObject go in (List<GameObject>)values[3])
        {
            original_positions.Add(go.transform.localPosition);
        }
        foreach (GameObject go in (List<GameObject>)values[3])
        {
            // Setting Transform.parent keeps the world position, which changes local scale and
            // position; that is why they are recorded first.
            go.transform.parent = tr_new_parent;            
        }

        buttonFocusEffect.SetActive(false);

        yield return base.Show();

		// The this != null check uses Unity's destroyed-object comparison, so the pulse loop ends
		// once the component is destroyed.
		while (isShown && this != null)
        {
			yield return GUIAnimation.PlayPulse(go_original_objects[0].gameObject, 3f);
		}
	}

    public override IEnumerator PlayShowAnim()
    {
        Debug.Log("PlayShowAnim...");

        go_popup.SetActive(false);

        yield return 0;

        foreach (var go in go_original_objects)
        {
            if (go != null)
                if (go.GetComponent<Animator>() != null)
                    if (go.GetComponent<Animator>().enabled)
                        go.GetComponent<Animator>().enabled = false;
        }

        if (_img_lock != null)
        {
            _img_lock.gameObject.SetActive(true);
        }

        if (_title != null)
        {
            // The shake runs on GUI_2D's instance, so StopAllCoroutines here does not stop it; the
            // one-second wait lets it play before the lock bursts.
            GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayShake(go_original_objects[0], 1f, 10f));
            yield return new WaitForSeconds(1f);
        }

        if (_img_lock != null)
        {            
            // The particle is spawned under the first object, and the two-second wait lets the
            // burst play before the popup appears.
            GenerateChainExplosionParticle(go_original_objects[0].gameObject);
            _img_lock.gameObject.SetActive(false);
            yield return new WaitForSeconds(2f);
        }

        if (_title != null)
        {
            if (go_popup != null)
                go_popup.SetActive(true);
            yield return GUIAnimation.PlayShowAnim_RIGHT(go_popup);
        }

        if (go_original_objects != null)
            if (go_original_objects[0] != null)
                yield return PlayButtonFocusEffect(go_original_objects[0].gameObject);
    }

    public override IEnumerator PlayHideAnim()
    {
        // Only coroutines started on this component stop; those started through GUI_2D.Instance
        // keep running.
        StopAllCoroutines();

        if (ps_fx_ChainExplosion != null)
            Destroy(ps_fx_ChainExplosion.gameObject);

        foreach (var go in go_original_objects)
        {
            if (go != null)
                if (go.GetComponent<Animator>() != null)
                    go.GetComponent<Animator>().enabled = true;
        }

        if (_img_lock != null)
        {
            _img_lock.gameObject.SetActive(false);
        }

        // Parents are restored before scale and position, because the recorded local values are
        // relative to the original parents.
        for (int i = 0; i < tr_original_parents.Count; i++)
        {
            go_original_objects[i].transform.parent = tr_original_parents[i];
        }
        for (int i = 0; i < original_scales.Count; i++)
        {
            go_original_objects[i].transform.localScale = original_scales[i];
        }
        for (int i = 0; i < original_positions.Count; i++)
        {
            go_original_objects[i].transform.localPosition = original_positions[i];
        }

        Debug.Log("MenuTutorial ondestroy");

        yield return 0;
    }
		
	void GenerateChainExplosionParticle(GameObject go_parent)
	{
        // Instantiated as a child of the target, placed 20 units toward the camera on local z and
        // moved to the last sibling.
        ps_fx_ChainExplosion = Instantiate<ParticleSystem>(p_ps_fx_ChainExplosion, go_parent.transform);
		ps_fx_ChainExplosion.transform.localPosition = new Vector3(0f, 0f, -20f);
		ps_fx_ChainExplosion.transform.localScale = V3.one;
		ps_fx_ChainExplosion.transform.SetAsLastSibling();
        ps_fx_ChainExplosion.Play();
	}

    /// <summary>
    /// Shrinks the ring from the screen width down to scale 1 while fading its alpha from 1 to 0,
    /// then hides it.
    /// </summary>
    public IEnumerator PlayButtonFocusEffect(GameObject button)
    {
        buttonFocusEffect.SetActive(true);
        buttonFocusEffect.transform.position = button.transform.position;

        float deltaTime = 0;
        float lastTime = Time.realtimeSinceStartup;

        float t = 0;
        float scaleFrom = CGame.GetScreenWidth();
        float scaleTo = 1;
        Color colorFrom = new Color(1f, 1f, 1f, 1f);
        Color colorTo = new Color(1f, 1f, 1f, 0f);

        while (t < 1f)
        {
            deltaTime = Time.realtimeSinceStartup - lastTime;
            lastTime = Time.realtimeSinceStartup;
            // Because t advances at twice real time, the effect lasts about half a second; for
            // example, a 0.1 s frame adds 0.2. Real time is used, so Time.timeScale does not
            // affect it, and Clamp01 keeps the last frame's overshoot at the end values.
            t += deltaTime * 2f;

            float sc = Mathf.Lerp(scaleFrom, scaleTo, Mathf.Clamp01(t));
            buttonFocusEffect.transform.localScale = new Vector3(sc, sc, sc);
            buttonFocusEffect.GetComponent<MeshRenderer>().material.color = Color.Lerp(colorFrom, colorTo, Mathf.Clamp01(t));

            yield return 0;
        }

        buttonFocusEffect.SetActive(false);
    }
}
