using UnityEngine;

/// <summary>
/// Writes color into its renderer's material every frame, so animating color (floating damage
/// numbers fade out) changes the material. Start takes the material's current colour.
/// </summary>
public class MaterialColorAnimator : MonoBehaviour
{
    public Color color = Color.white;
    public string colorProperty = "_Color";
    private Renderer rend;

    public void Start()
    {
        rend = GetComponent<Renderer>();
        if (rend != null && rend.material != null)
        {
            rend.material.SetColor(colorProperty, color);
        }
    }

    void LateUpdate()
    {
        if (rend != null && rend.material != null)
        {
            rend.material.SetColor(colorProperty, color);
        }
    }
}
