/*
 * Makes a road barrier breakable by swapping one intact mesh for a set of loose physics pieces
 * (gibs) when it is hit. Activate calls Reset each time the barrier is placed: Reset restores
 * every piece to the local pose captured on the first Reset, hides the pieces and re-enables the
 * intact renderers. Vehicle, striker, moving car and fat zombie contacts, fatal bullet damage and
 * explosions above force 1 all pass through SetHit, which hides the intact mesh, shows the pieces,
 * disables the collider and adds achievement progress. UpdateObject raises zPos to the furthest
 * piece.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadObject_Barrier : RoadObject
{
    public GameObject gibs_parent;
    public GameObject render_parent;
    public GameObject softshadow;
    public MeshRenderer mainRenderer;
    /// <summary>
    /// Pieces shown after destruction. Sleep, OnSpotted and SetHit fetch each piece's Rigidbody or
    /// Renderer with no null check, so every piece needs both.
    /// </summary>
    public List<GameObject> gibs = new List<GameObject>();
    /// <summary>
    /// Holds local positions captured once by SaveGibs, indexed in step with gibs. SetGibs reads
    /// them by the same index, so gibs must not grow after the first Reset.
    /// </summary>
    private List<Vector3> gibPos = new List<Vector3>();
    private List<Quaternion> gibRot = new List<Quaternion>();
    public LmUpdater lmUpdater;
    /// <summary>
    /// Set on the first Reset so the starting poses are saved only once; later Resets would
    /// otherwise append poses of pieces that have already moved.
    /// </summary>
    private bool saved;
    public override void UpdateObject()
    {
        base.UpdateObject();
        if (gibs != null)
            foreach (GameObject gib in gibs)
            {
                // Keeps the larger of zPos and each piece's world z: with zPos 10 and pieces at 8
                // and 12, zPos ends at 12.
                if (zPos < gib.transform.position.z)
                    zPos = gib.transform.position.z;
            }
    }
    public override void OnSpotted()
    {
        base.OnSpotted();
        foreach (GameObject gib in gibs)
        {
            // Pieces were put to sleep by Reset or Deactivate, so they are woken here to take part
            // in physics again.
            gib.GetComponent<Rigidbody>().WakeUp();
        }
    }
    public void Reset()
    {
        // Poses must be saved before SetGibs, which indexes gibPos and gibRot by piece.
        if (!saved) { saved = true; SaveGibs(); }
        MeshRenderer[] mrs = mainRenderer.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer mr in mrs)
        {
            mr.enabled = true;
        }
        mainRenderer.enabled = true;
        SetGibs();
        // Shows the pieces' parent and hides render_parent only when gibs_parent is assigned; the
        // pieces themselves stay invisible because SetGibs disabled their renderers.
        if (gibs_parent != null) { gibs_parent.gameObject.SetActive(true); if (render_parent != null) render_parent.gameObject.SetActive(false); }
        Sleep();
    }
    private void Sleep()
    {
        foreach (GameObject gib in gibs)
        {
            // Velocities are cleared before Sleep, so a later WakeUp starts the pieces from rest
            // instead of resuming earlier motion.
            gib.GetComponent<Rigidbody>().velocity = Vector3.zero;
            gib.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
            gib.GetComponent<Rigidbody>().Sleep();
        }
    }
    private void SaveGibs()
    {
        foreach (GameObject gib in gibs)
        {
            gibPos.Add(gib.transform.localPosition);
            gibRot.Add(gib.transform.localRotation);
        }
    }
    private void SetGibs()
    {
        for (int i = 0; i < gibs.Count; i++)
        {
            gibs[i].transform.localPosition = gibPos[i];
            gibs[i].transform.localRotation = gibRot[i];
            gibs[i].gameObject.GetComponent<Renderer>().enabled = false;
        }
    }
    /// <summary>
    /// Switches the barrier to its broken look: collider off, pieces visible, intact mesh and soft
    /// shadow hidden.
    /// </summary>
    private void SetHit(bool b = true)
    {
        // Once the barrier's own collider is disabled, it stops registering further contacts.
        this.collider.enabled = false;
        for (int i = 0; i < gibs.Count; i++)
        {
            gibs[i].gameObject.GetComponent<Renderer>().enabled = true;
        }
        MeshRenderer[] mrs = mainRenderer.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer mr in mrs)
        {
            mr.enabled = false;
        }
        mainRenderer.enabled = false;
        softshadow.gameObject.SetActive(false);
        // Each destroyed barrier adds 1 to all three achievement tiers at once.
        GameLogic.Instance.AddAchievementProgress(eAchievement.DestroyBarriers_Level1, 1f);
        GameLogic.Instance.AddAchievementProgress(eAchievement.DestroyBarriers_Level2, 1f);
        GameLogic.Instance.AddAchievementProgress(eAchievement.DestroyBarriers_Level3, 1f);
    }
    public override void Activate()
    {
        base.Activate();
        Reset();
        if (!isFixedRotation)
        {
            // Half the time the barrier yaws between -40 and 40 degrees, otherwise between 140 and
            // 220, which is roughly facing one way or the other. Barriers with a fixed rotation
            // are left as placed.
            if (Random.value < 0.5f)
                this.tr.eulerAngles = new Vector3(0f, Random.Range(-40f, 40f), 0f);
            else
                this.tr.eulerAngles = new Vector3(0f, Random.Range(140f, 220f), 0f);
        }
        softshadow.gameObject.SetActive(true);
        lmUpdater.SetLM(true);
    }
    public override void Deactivate()
    {
        base.Deactivate();
        RemoveZombieMarker();
        softshadow.gameObject.SetActive(false);
        Sleep();
    }
    public override void OnHit(RoadObject.eCollisionObject oType, Vector3 hitPosition)
    {
        base.OnHit(oType, hitPosition);
        // Only these four contact types break the barrier; any other type gets only the base
        // handling.
        if (oType == eCollisionObject.vehicle || oType == eCollisionObject.striker || oType == eCollisionObject.moving_car || oType == eCollisionObject.fatzombie)
        {
            if (oType == eCollisionObject.vehicle)
                GameLogic.Instance.vehicle.vehicleEffects.PlayBarrierHitParticle(hitPosition);
            else
                ParticleManager.Instance.MakeParticle(eParticle.BarrierHit, this.transform.position, Quaternion.identity);
            SetHit(oType != eCollisionObject.striker);
            // A barrier with no pieces has nothing left to show once broken, so it is removed at
            // once.
            if (gibs.Count == 0)
                Deactivate();
            SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Hit_Barrier_01, this.transform.position, 3, 1);
            // Only the player vehicle receives the collision callback.
            if (oType == eCollisionObject.vehicle)
                GameLogic.Instance.vehicle.OnCollideRoadObject(this.type);
        }
    }
    public override void OnHitByBullet(float damage)
    {
        base.OnHitByBullet(damage);
        // The barrier breaks only once the base call has brought health to zero or below.
        if (this.health <= 0)
        {
            SetHit();
            MissionSystem.OnEvent(Mission.eType.ShootXBarriers, 1, true);
            if (gibs.Count == 0)
                Deactivate();
            foreach (GameObject gib in gibs)
                gib.GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(0f, 0.2f), 1f) * 50000f, ForceMode.Impulse);
            collider.enabled = false;
        }
    }
    public override void OnExploded(Vector3 dir, float force, bool asShoot)
    {
        // Blasts of force 1 or less do nothing at all, and no base handling runs for them.
        if (force > 1f)
        {
            SetHit();
            isHit = true;
            if (gibs.Count == 0)
                Deactivate();
            else
            {
                foreach (GameObject gib in gibs)
                {
                    if (gib.GetComponent<Rigidbody>() != null)
                    {
                        // The impulse scales with force. At force 2 it is 4000 times a random 1.5
                        // to 2, so 6000 to 8000 along dir.
                        gib.GetComponent<Rigidbody>().AddForce(dir * force * 2000f * Random.Range(1.5f, 2f), ForceMode.Impulse);
                        gib.GetComponent<Rigidbody>().AddTorque(Random.onUnitSphere * 100f);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Assigns newLayer to obj and, depth first, to every descendant. A null object ends that
    /// branch.
    /// </summary>
    private void SetLayerRecursively(GameObject obj, int newLayer)
    {
        if (null == obj)
            return;
        obj.layer = newLayer;
        foreach (Transform child in obj.transform)
        {
            if (null == child)
                continue;
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }
}
