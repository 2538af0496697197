using UnityEngine;

/// <summary>
/// Zombie marker variants: SetType shows the child object of that index (0 = normal, 1 = boss)
/// and hides the others.
/// </summary>
public class Marker : MonoBehaviour
{
    public GameObject[] types;

    public void SetType(int type)
    {
        if (types == null)
            return;

        for (int i = 0; i < types.Length; i++)
        {
            if (types[i] != null)
            {
                types[i].SetActive(i == type);
            }
        }
    }
}
