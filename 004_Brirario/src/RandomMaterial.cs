using UnityEngine;

/// <summary>
/// Gives the renderer one of the listed materials at random on Init (fat zombie skins).
/// </summary>
public class RandomMaterial : MonoBehaviour
{
    public Renderer target;
    public Material[] materials;

    public void Init()
    {
        if (target == null || materials == null || materials.Length == 0)
            return;

        target.sharedMaterial = materials[Random.Range(0, materials.Length)];
    }
}
