/*
 * Drops a meteor onto its spawn point using a state field: 0 idle, 1 waiting, 2 falling, 3 landed.
 * On activation the meteor jumps to a start point 30 to 70 above its spawn point, up to 20 to
 * either side and 250 further along +z. After a random 0.3 to 1.5 second wait, it moves back to
 * the spawn point over one second along a Hermite curve with the same tangent at both ends.
 */
using UnityEngine;

public class RoadObject_Meteor : RoadObject
{
    private int state;
    private Vector3 pFrom;
    private Vector3 pTo;
    private Vector3 vel;
    private float t;
    private float waitingTime;

    public override void Activate()
    {
        base.Activate();
        ChangeState( 1 );
    }

    public override void Deactivate()
    {
        base.Deactivate();
        ChangeState( 0 );
    }

    public override void UpdateObject()
    {
        base.UpdateObject();
        switch (state)
        {
            case 1:
                t += Time.deltaTime;
                if (t > waitingTime)
                    ChangeState( 2 );
                break;

            case 2:
                t += Time.deltaTime;

                // t is clamped to 0..1, so the last frame lands exactly on pTo.
                transform.position = Util.Hermite( pFrom, vel, pTo, vel, Mathf.Clamp01( t ) );

                if (t >= 1)
                {
                    ChangeState( 3 );
                }
                break;
        }
    }

    private void ChangeState( int st )
    {
        state = st;

        switch (state)
        {
            case 1:
                waitingTime = Random.Range( 0.3f, 1.5f );
                t = 0;
                // The position at activation becomes the landing point.
                pTo = transform.position;
                pFrom = pTo + new Vector3( Random.Range( -20f, 20f ), Random.Range( 30f, 70f ), 250 );
                vel = (pFrom - pTo).normalized * 100;
                transform.position = pFrom;
                break;

            case 2:
                t = 0;
                transform.rotation = Random.rotation;
                break;

            case 3:
                break;
        }
    }
}
