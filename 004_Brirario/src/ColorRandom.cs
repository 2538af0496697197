using UnityEngine;

/// <summary>
/// Paints a traffic car's renderer with one of the listed colours at random.
/// </summary>
public class ColorRandom : MonoBehaviour
{
    public Color[] colors;
    public string colorProperty = "_Color";

    public void SetColor()
    {
        Renderer r = GetComponent<Renderer>();
        if (r == null || colors == null || colors.Length == 0)
            return;

        r.material.SetColor(colorProperty, colors[Random.Range(0, colors.Length)]);
    }
}
