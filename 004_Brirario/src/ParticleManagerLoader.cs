/*
 * Picks the ParticleManager_LOD1 prefab at MID quality or lower, otherwise LOD0, and instantiates
 * it at local origin under this object's parent. It then destroys its own object, leaving only the
 * manager.
 */
using UnityEngine;
using DG.Tweening;

public class ParticleManagerLoader : MonoBehaviour
{
    void Awake()
    {
        ParticleManager pm = null;
        if (User.Quality <= eGraphicsQuality.MID)
        {
            pm = Resources.Load<ParticleManager>("ParticleManager_LOD1");
        }
        else
        {
            pm = Resources.Load<ParticleManager>("ParticleManager_LOD0");
        }

        pm = Instantiate<ParticleManager>(pm, transform.parent);
        pm.transform.localPosition = V3.zero;
        Destroy(gameObject);
    }
}
