using UnityEngine;

/// <summary>
/// A hole in the road that only reports collisions with the vehicle.
/// </summary>
public class RoadObject_Crater : RoadObject
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
    public override void OnHit(eCollisionObject oType, Vector3 hitPosition)
    {
        base.OnHit(oType, hitPosition);
        if (oType == eCollisionObject.vehicle)
        {
            GameLogic.Instance.vehicle.OnCollideRoadObject(this.type);
        }
    }

}
