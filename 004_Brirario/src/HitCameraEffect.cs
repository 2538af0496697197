/*
 * Flashes a camera-filling plane when gore mode is on. The mesh's vertex alpha rises to 0.7 in
 * 0.05 s and fades to 0 over 0.85 s, and the plane is refitted to the camera every frame before it
 * is hidden again.
 */
using System.Collections;
using UnityEngine;

public class HitCameraEffect : MonoBehaviour {
    public Renderer plane;
    public Camera cam;
    
	//-----

	void Start()
	{
        plane.gameObject.SetActive(false);
	}

	//-----

	public void PlayEffect()
	{
        if ( User.IsGoreModeEnabled )
            StartCoroutine(Playing());
	}

	private IEnumerator Playing()
	{
		plane.gameObject.SetActive(true);      
        
        // MeshFilter.mesh gives this renderer its own mesh copy, so alpha changes don't touch the
        // shared asset.
        var m = plane.GetComponent<MeshFilter>().mesh;
        float oAlpha = 0f, dAlpha = 0.7f;

        //-- ONE
        float t = 0;
        while (t < 1)
        {

            Color[] c = m.colors;
            for (int i = 0; i < c.Length; i++)
                c[i].a = Mathf.Lerp(oAlpha, dAlpha, t);
            m.colors = c;

            t += Time.deltaTime / 0.05f;
            Stretch();
            yield return 0;
        }
        {
            // The last alpha set in the loop used a t below 1, so the target alpha is written here
            // exactly.
            Color[] c = m.colors;
            for (int i = 0; i < c.Length; i++)
                c[i].a = dAlpha;
            m.colors = c;
            
            oAlpha = 0.7f;
            dAlpha = 0f;
            //-- TWO
            t = 0;
            while (t < 1)
            {

                c = m.colors;
                for (int i = 0; i < c.Length; i++)
                    c[i].a = Mathf.Lerp(oAlpha, dAlpha, t);
                m.colors = c;

                t += Time.deltaTime / 0.85f;
                Stretch();
                yield return 0;
            }
        }
        {
            Color[] c = m.colors;
            for (int i = 0; i < c.Length; i++)
                c[i].a = dAlpha;
            m.colors = c;
        }

		plane.gameObject.SetActive(false);
		yield break;
	}

    private void Stretch()
    {
        // Sets x and y to what Util.GetCameraPlaneSize returns for the current z scale, then sets
        // z to 1, so every later call passes 1.
        var scale = Util.GetCameraPlaneSize(cam, plane.transform.localScale.z);
        plane.transform.localScale = new Vector3(scale.x, scale.y, 1);
    }
}
