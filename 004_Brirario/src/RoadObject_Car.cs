/*
 * Spawns a randomly chosen car model under this road object and gives the object its own collider
 * copied from the model's, so one component handles contacts for whichever model was picked.
 * Activate randomizes the pose, sets the car down so its bounds touch y = 0, and after half a
 * second makes the collider solid and turns on gravity. In turret mode, non-explodable cars are
 * frozen instead. A fast vehicle hit at a suitable angle may break the model, while striker hits,
 * fat zombie hits and explosions throw the car with random forces.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoadObject_Car : RoadObject
{
    protected Rigidbody rbody;
    public CarModel[] cars;
    [HideInInspector]
    public CarModel usedModel;
    public static float chanceToBurn = 0.1f;
    /// <summary>
    /// Cleared on each Activate and set by any physics collision afterwards.
    /// </summary>
    private bool collideChecked;
    protected override void Init()
    {
        base.Init();
        // Random.Range on ints excludes the upper bound, so every model can be picked; cars must
        // not be empty.
        int k = Random.Range(0, cars.Length);
        usedModel = Instantiate(cars[k], transform);
        usedModel.transform.localPosition = Vector3.zero;
        usedModel.transform.localRotation = Quaternion.identity;
        // The model's collider decides the shape. A box is copied by center and size; otherwise
        // the model must carry a MeshCollider, whose mesh is used as a convex collider so it can
        // work as a trigger on a moving body.
        BoxCollider bcol = usedModel.GetComponent<BoxCollider>();
        MeshCollider mcol = usedModel.GetComponent<MeshCollider>();
        if (bcol != null)
        {
            collider = gameObject.AddComponent<BoxCollider>();
            ((BoxCollider)collider).center = bcol.center;
            ((BoxCollider)collider).size = bcol.size;
            // The model's own collider is disabled so only the object's copy reacts to contacts.
            bcol.enabled = false;
        }
        else
        {
            collider = gameObject.AddComponent<MeshCollider>();
            ((MeshCollider)collider).sharedMesh = mcol.sharedMesh;
            ((MeshCollider)collider).convex = true;
            mcol.enabled = false;
        }
        rbody = GetComponent<Rigidbody>();
        // The car starts as a trigger without gravity, so it neither falls nor pushes anything
        // until StartPhysics runs.
        collider.isTrigger = true;
        rbody.useGravity = false;
        usedModel.shadow.Init(rbody);
        usedModel.shadow.enabled = false;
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
            // Moves the car so the bottom of its bounds sits at y = 0. For example, with the
            // object at y 1 and its lowest bound point at y 0.3, the new y is 0.7.
            var dp = collider.ClosestPointOnBounds(tr.position + Vector3.down * 10);
            var newpos = tr.position;
            newpos.y -= dp.y;
            tr.position = newpos;
        }
        usedModel.shadow.enabled = true;
        usedModel.shadow.SetStart();
        usedModel.SetColor();
        collider.enabled = true;
        collider.isTrigger = true;
        rbody.useGravity = false;
        // Outside turret mode, or for explodable cars, physics starts after a delay; otherwise the
        // body is fully frozen.
        if (GameLogic.Instance.gameMode.LevelMode != eLevelMode.turret || type == eRoadObjectType.explodable_car)
            StartCoroutine(StartPhysics());
        else
        {
            var cont = GetComponent<Rigidbody>();
            cont.constraints = RigidbodyConstraints.FreezeAll;
        }
        // While active, the shadow hangs under the generator rather than the car; Deactivate puts
        // it back under the model.
        usedModel.shadow.transform.parent = RoadObjectGenerator.Instance.transform;
        usedModel.lmUpdater.SetLM(true);
        collideChecked = false;
    }
    public override void Deactivate()
    {
        base.Deactivate();
        usedModel.Reset();
        // Undoes the kinematic flag that a breaking hit in OnHit may have set.
        rbody.isKinematic = false;
        usedModel.shadow.enabled = false;
        usedModel.shadow.transform.parent = usedModel.transform;
    }
    private IEnumerator StartPhysics()
    {
        // The 0.5-second delay lets the car settle at its placed pose before it becomes solid and
        // starts to fall.
        yield return new WaitForSeconds(0.5f);
        collider.isTrigger = false;
        rbody.useGravity = true;
    }
    private bool IsGoodAngleToBreak()
    {
        // Accepts yaw 0 to 40, 140 to 230 and 320 to 360. A car placed at yaw -30 reads 330 here
        // and passes; one at 90 fails.
        float angle = this.transform.localEulerAngles.y;
        if (angle >= 0f && angle <= 40f)
            return true;
        else if (angle >= 140f && angle <= 230f)
            return true;
        else if (angle >= 320 && angle <= 360f)
            return true;
        return false;
    }
    public override void OnHit(RoadObject.eCollisionObject oType, Vector3 hitPosition)
    {
        usedModel.shadow.enabled = true;
        var speed = GameLogic.Instance.vehicle.vehiclePhysics.currentSpeed;
        // All four conditions must hold, and because && stops at the first false,
        // usedModel.SetHit() runs only when the other three already hold. A broken car then stops
        // colliding and is held still.
        if (IsGoodAngleToBreak() && oType == eCollisionObject.vehicle && GameLogic.Instance.vehicle.vehiclePhysics.currentSpeed > 50f && usedModel.SetHit())
        {
            collider.enabled = false;
            rbody.isKinematic = true;
        }
        // isHitWithVehicle is checked before base.OnHit, which runs only at the end of this
        // method.
        if (oType == eCollisionObject.vehicle && !isHitWithVehicle)
        {
            SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Hit_Car_01, this.transform.position, 6, 1);
			GameLogic.Instance
									 .vehicle.OnCollideRoadObject(this.type);
            if (speed > 50f)
                GameLogic.Instance.vehicle.vehicleEffects.PlayCarHitParticle(hitPosition);
        }
        if (oType == eCollisionObject.striker || oType == eCollisionObject.fatzombie)
        {
            float dir = Mathf.Sign(Random.value - 0.5f);
            // The force is 2000 times (300 to 1000 with a random sign, 100 to 350, -500 to -700),
            // so the car is thrown sideways, upward and toward -z.
            this.rbody.AddForce(new Vector3(Random.Range(300f, 1000f) * dir, Random.Range(100f, 350f), Random.Range(-500f, -700f)) * 2000f);
            this.rbody.AddTorque(new Vector3(Random.Range(300f, 700f) * Mathf.Sign(Random.value - 0.5f), Random.Range(-500f, 500f), Random.Range(400f, 700f)) * 10000f);
        }
        base.OnHit(oType, hitPosition);
    }
    public override void OnExploded(Vector3 dir, float force, bool asShoot)
    {
        usedModel.shadow.enabled = true;
        base.OnExploded(dir, force, asShoot);
        rbody.WakeUp();
        rbody.AddForce(dir * force * 2000f, ForceMode.Impulse);
        rbody.AddTorque(new Vector3(Random.Range(30f, 70f) * Mathf.Sign(Random.value - 0.5f), Random.Range(-50f, 50f), Random.Range(40f, 70f)) * force * 3000f, ForceMode.Impulse);
    }
    /// <summary>
    /// Assigns newLayer to obj and, depth first, to every descendant. A null object ends that
    /// branch.
    /// </summary>
    private void SetLayerRecursively(GameObject obj, int newLayer)
    {
        if (null == obj)
        {
            return;
        }

        obj.layer = newLayer;

        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }
    public override void UpdateObject()
    {
        base.UpdateObject();
        zPos = usedModel.GetZ();
    }
    public override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);
        // On touching the Road layer, vertical velocity is zeroed so the car keeps sliding without
        // bouncing.
        if (collision.gameObject.layer == LayerMask.NameToLayer("Road"))
        {
            var cars = rbody.velocity;
            cars.y = 0;
            rbody.velocity = cars;
        }
        collideChecked = true;
    }

}
