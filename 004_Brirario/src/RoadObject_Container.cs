/*
 * Spawns one randomly chosen model from containers and copies its box collider's center and size
 * onto this object's own collider. Activate randomizes the pose, then after 0.5 seconds makes the
 * collider solid and enables gravity. A player vehicle hit reports the collision and plays a hit
 * effect, and a striker hit throws the object with force scaled by mass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoadObject_Container : RoadObject
{
    protected Rigidbody rbody;
    public CarModel[] containers;
    private CarModel usedModel;
    protected override void Init()
    {
        base.Init();
        int k = Random.Range(0, containers.Length);
        usedModel = Instantiate(containers[k], transform);
        usedModel.transform.localPosition = Vector3.zero;
        usedModel.transform.localRotation = Quaternion.identity;
        // The model must carry a BoxCollider, and this object's collider must itself be a
        // BoxCollider, or the cast fails.
        BoxCollider col = usedModel.GetComponent<BoxCollider>();
        ((BoxCollider)collider).center = col.center;
        ((BoxCollider)collider).size = col.size;
        col.enabled = false;
        rbody = GetComponent<Rigidbody>();
        collider.isTrigger = true;
        rbody.useGravity = false;
        usedModel.shadow.Init(rbody);
    }
    public override void Activate()
    {
        base.Activate();
        if (!isFixedRotation)
        {
            if (Random.value < 0.5f)
                this.tr.eulerAngles = new Vector3(Random.Range(0, 5) * 90f, Random.Range(-30f, 30f), 0f);
            else
                this.tr.eulerAngles = new Vector3(Random.Range(0, 5) * 90f, Random.Range(150f, 210f), 0f);
        }
        usedModel.shadow.Refresh();
        collider.enabled = true;
        collider.isTrigger = true;
        rbody.useGravity = false;
        StartCoroutine(StartPhysics());
    }
    private IEnumerator StartPhysics()
    {
        yield return new WaitForSeconds(0.5f);
        collider.isTrigger = false;
        rbody.useGravity = true;
    }
    public override void OnHit(RoadObject.eCollisionObject oType, Vector3 hitPosition)
    {
        // isHitWithVehicle is read before base.OnHit runs at the end of this method.
        if (oType == eCollisionObject.vehicle && !isHitWithVehicle)
        {
            GameLogic.Instance.vehicle.OnCollideRoadObject(this.type);
            GameLogic.Instance.vehicle.vehicleEffects.PlayCarHitParticle(hitPosition);
        }
        if (oType == eCollisionObject.striker)
        {
            float dir = Mathf.Sign(Random.value - 0.5f);
            // Force is scaled by half the mass and torque by the full mass, so heavier models get
            // proportionally stronger pushes.
            this.rbody.AddForce(new Vector3(Random.Range(300f, 1000f) * dir, Random.Range(200f, 600f), Random.Range(-500f, -700f)) * rbody.mass * 0.5f);
            this.rbody.AddTorque(new Vector3(Random.Range(300f, 700f) * Mathf.Sign(Random.value - 0.5f), Random.Range(-500f, 500f), Random.Range(400f, 700f)) * rbody.mass);
        }
        base.OnHit(oType, hitPosition);
    }
}
