using UnityEngine;

/// <summary>
/// Shows one of its variants at random on Init (barrel looks), and turns it by a random yaw.
/// </summary>
public class Randomizer : MonoBehaviour
{
    public GameObject[] variants;
    public bool randomRotation = true;

    public void Init()
    {
        if (variants != null && variants.Length > 0)
        {
            int index = Random.Range(0, variants.Length);
            for (int i = 0; i < variants.Length; i++)
            {
                if (variants[i] != null)
                    variants[i].SetActive(i == index);
            }
        }

        if (randomRotation)
        {
            transform.localRotation = Quaternion.Euler(0, Random.Range(0f, 360f), 0);
        }
    }
}
