/*
 * Fades a mesh material's alpha by the main camera's z distance from the object's z plus zPosCorr,
 * scaling the alpha read at Start; the object is hidden when night effects are on, and the
 * component removes itself in scene index 3.
 */
using UnityEngine;

public class VolumeFader : MonoBehaviour {


    Material mat;

	public float nearFadeout = 10;

	public float farFadeIn = 300;
	public float zPosCorr;
	
	Color color;
	float fadeing;
	float defaultAlpha = 1;
	
	// Use this for initialization
	void Start () 
	{
        if (Application.loadedLevel == 3)
        {
            Destroy(this);
            return;
        }

        if (Weather.Instance != null && Weather.Instance.NeedNightEffects)
        {
            gameObject.SetActive(false);
        }

		mat = GetComponent<MeshRenderer>().material;
		
		color = mat.GetColor(ShProperties._Color);

        defaultAlpha = color.a;

    }

	void Update()
	{
        if (CGame.Instance.MainCamera == null)
            return;

		float cPosZ = CGame.Instance.MainCamera.transform.position.z;

        // A camera past the point gives 0; within nearFadeout alpha ramps with distance, so 5
        // units with nearFadeout 10 gives half; up to farFadeIn it is full.
        if (cPosZ > transform.position.z  + zPosCorr)
        {
            fadeing = 0;
        }
		else if(Mathf.Abs(cPosZ - (transform.position.z + zPosCorr)) <= nearFadeout)
		{
			fadeing = Mathf.Abs(cPosZ - (transform.position.z + zPosCorr)) / nearFadeout;
		}
		else if(Mathf.Abs(cPosZ - transform.position.z) <= farFadeIn)
		{
			fadeing = 1;
		}
		else
		{
			fadeing = Mathf.Clamp01(1 - Mathf.Min(Mathf.Abs(cPosZ - (transform.position.z + zPosCorr)) - farFadeIn, nearFadeout) / nearFadeout);
		}

        color.a = defaultAlpha * fadeing;

		mat.SetColor(ShProperties._Color, color);
	}
}
