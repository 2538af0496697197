using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Re-applies the baked lightmap index and scale/offset to the renderers of an instantiated
/// prefab, which lose them when the prefab is cloned at run time.
/// </summary>
public class LmUpdater : MonoBehaviour
{
    public List<Renderer> mRenderers = new List<Renderer>();
    public int lightmapIndex = -1;
    public Vector4 lightmapScaleOffset = new Vector4(1, 1, 0, 0);

    /// <summary>
    /// With collectChildren set (pooled objects that swap their models), the renderers under this
    /// object are gathered first.
    /// </summary>
    public void SetLM(bool collectChildren = false)
    {
        if (collectChildren)
        {
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
            {
                if (!mRenderers.Contains(r))
                    mRenderers.Add(r);
            }
        }

        foreach (Renderer r in mRenderers)
        {
            if (r == null)
                continue;

            r.lightmapIndex = lightmapIndex;
            r.lightmapScaleOffset = lightmapScaleOffset;
        }
    }
}
