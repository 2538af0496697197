/*
 * Implements a pickup that deactivates and reports itself to the player vehicle on vehicle
 * contact, ignoring every other contact type. When spotted, its soft shadow is shown only if the
 * pickup sits at height 1 or below and either quality isn't ultra or the system doesn't support
 * shadows.
 */
using UnityEngine;

public class RoadObject_PowerUp : RoadObject
{
    public GameObject softShadow;

    public override void UpdateObject()
    {
        base.UpdateObject();
    }

    public override void OnHit(RoadObject.eCollisionObject oType, Vector3 hitPosition)
    {
        Logger.Log("Powerup OnHit - " + type.ToString() + " " + oType);
        if (oType != eCollisionObject.vehicle) return;

        Deactivate();
        GameLogic.Instance.vehicle.OnCollideRoadObject(this.type);
    }
    public override void Activate()
    {
        base.Activate();
    }
    public override void OnSpotted()
    {
        base.OnSpotted();

        bool showSoftShadow = (transform.position.y <= 1);
        showSoftShadow &= User.Quality != eQuality.ultra || !SystemInfo.supportsShadows;

        if (softShadow != null)
            softShadow.gameObject.SetActive(showSoftShadow);
    }
    public override void Deactivate()
    {
        base.Deactivate();

    }
}
