/*
 * At Start, loads a texture from Resources by texture_path and assigns it to one property of the
 * renderer's shared or per-renderer material. In play mode, OnDestroy clears that property again.
 * If the property already holds a texture at Start, it logs an error that names the object's full
 * hierarchy path.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LoadTextureOnDemand : MonoBehaviour
{
	[HideInInspector]
	public string texture_path;
	public string materialProperty = "_MainTex";
	public bool isSharedMaterial = true;

	
	private void OnDestroy()
	{
		if (Application.isPlaying)
		{
			Material m = null;
			if (isSharedMaterial)
			{
				m = gameObject.GetComponent<Renderer>().sharedMaterial;
			}
			else
			{
				m = gameObject.GetComponent<Renderer>().material;
			}
			m.SetTexture(materialProperty, null);
		}
	}
	
	
	private void Start()
	{
		Material m = null;
		if (isSharedMaterial)
		{
			m = gameObject.GetComponent<Renderer>().sharedMaterial;
		}
		else
		{
			m = gameObject.GetComponent<Renderer>().material;
		}

		if (m.GetTexture(materialProperty) != null)
		{
			  string gameObjectPath = gameObject.name;

			Transform t = transform.parent;

			  while (t != null)
			{

				// Each parent name is put in front, so a child C under A/B gives "A/B/C".
				gameObjectPath = gameObjectPath.Insert(0, "/");
				gameObjectPath = gameObjectPath.Insert(0, t.gameObject.name);

				t = t.parent;

			}

			Debug.LogError("ELFELEJTETTED TÖRÖLNI A TEXTÚRÁT!!!  " + gameObjectPath);
		}


		m.SetTexture(materialProperty, Resources.Load<Texture2D>(texture_path));

	}
}
