/*
 * Owns particle pools indexed by eParticle value and spawns effects from them. Awake publishes the
 * static Instance and turns off Bullet prewarming when no weapon is selected or it has no ammo.
 * Depending on gore mode, it then either moves each "_Green" pool's prefabs into its base pool or
 * just drops the green pools. Either way the green slots become null, so only the remaining pools
 * are initialised under this transform. The spawn methods index the list by the enum value and do
 * nothing when the value is past the list's end.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleManager : MonoBehaviour {

    public static ParticleManager Instance;
    /// <summary>
    /// The position in this list must match the eParticle value, since pools are looked up by
    /// (int)particle.
    /// </summary>
    public List<Pool> pools;

    // Util
    [ContextMenu("Copy LOD to normal")]
    void CopyLOD()
    {
        // Editor-only action: for each pool whose LOD prefab list is non-empty, that list replaces
        // prefab and prefab_lod is cleared.
        foreach(var pool in pools)
        {
            if (pool.prefab_lod.Count > 0)
            {
                pool.prefab = pool.prefab_lod;
                pool.prefab_lod = null;
            }
        }
    }

    [ContextMenu("Delete LOD")]
    void DeleteLOD()
    {
        foreach (var pool in pools)
        {
            pool.prefab_lod = null;
        }
    }

    void Awake()
    {   
        ParticleManager.Instance = this;

        if(User.Me.SelectedWeapon == 0 || User.Me.Inventory.GetAmmo(User.Me.SelectedWeapon) == 0)
        {
            pools[(int)eParticle.Bullet].prewarm = false;
        }

        if (!User.IsGoreModeEnabled)
        {
            SetGreenParticles();
        }
        else
        {
            RemoveGreenParticles();
        }

        // Null check needed because the green slots were cleared just above.
        foreach (var pool in pools)
        {
            if (pool != null)
                pool.Init(this.transform);
        }               
    }

    void SetGreenParticles()
    {
        for(int i=0; i<pools.Count;++i)
        {
            // An entry named X_Green supplies the prefabs for X; X is found by stripping "_Green"
            // from the name and parsing it back to eParticle, so the base value must exist.
            if(((eParticle)i).ToString().Contains("Green"))
            {
                var t = (eParticle)System.Enum.Parse(typeof(eParticle), ((eParticle)i).ToString().Replace("_Green", string.Empty));
                pools[(int)t].prefab = pools[i].prefab;
                pools[(int)t].prefab_lod = pools[i].prefab_lod;
                // The green slot is cleared so it is not initialised as a pool of its own.
                pools[i] = null;
            }
        }
    }

    void RemoveGreenParticles()
    {
        for (int i = 0; i < pools.Count; ++i)
        {
            if (((eParticle)i).ToString().Contains("Green"))
            {    
                pools[i] = null;
            }
        }                
    }

    public ZParticle CreateParticle(eParticle particle, Vector3 pos, Quaternion rot)
    {
        if (pools.Count-1 < (int)particle)
            return null;

        ZParticle p = (ZParticle)pools[(int)particle].Spawn(pos, rot, true, false);

        if(p != null)
        {      
            p.transform.localPosition = pos;
            p.transform.localRotation = rot;
            // Stores the effect kind on the spawned particle.
            p.type = particle;
        }

        return p;
    }

    public void MakeParticle(eParticle particle, Vector3 pos, Quaternion rot)
    {
        if (pools.Count - 1 < (int)particle)
            return;

        pools[(int)particle].Spawn(pos, rot, true, false);
    }

    public void MakeParticle(eParticle particle, Vector3 pos, Quaternion rot, float speed)
    {
        if (pools.Count - 1 < (int)particle)
            return;

        var po = pools[(int)particle].Spawn(pos, rot, true, false);

        if (po != null)
        {
            var p = po.GetComponentsInChildren<ParticleSystem>();
            foreach (var pi in p)
            {
                // Every ParticleSystem under the spawned object gets the same start speed.
                pi.startSpeed = speed;
            }
        }
    }

    public void MakeParticle(eParticle particle, Vector3 pos, Quaternion rot, Transform parent, float duration = 2)
    {
        if (pools.Count - 1 < (int)particle)
            return;

        var po = pools[(int)particle].Spawn(pos, rot, true, false);

        if (po != null)
        {
            // pos and rot are reapplied as local values, so they are relative to parent.
            po.transform.parent = parent;
            po.transform.localPosition = pos;
            po.transform.localRotation = rot;

            // After duration seconds (2 by default) the effect is handed back to the manager's
            // transform; a duration of zero or less leaves it attached to parent.
            if(duration > 0)
            {
                Util.CallWithDelay(duration, () =>
                {
                    po.transform.parent = this.transform;
                });
            }
        }
    }
}
