/*
 * A ramp road object: activating it runs the base activation and then enables its LmUpdater, and a
 * collider tagged "Vehicle" entering its trigger plays the ramp-up 3D sound.
 */
using UnityEngine;

public class RoadObject_Ramp: RoadObject
{
    public GameObject mesh;
    public LmUpdater lmUpdater;

    public RoadObject_Ramp()
    {
    }

    public override void Activate()
    {
        base.Activate();
        lmUpdater.SetLM(true);
        
    }

    void SetLayerRecursively(GameObject obj, int newLayer)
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

    void OnTriggerEnter(Collider collider)
    {
        if(collider.tag =="Vehicle")
        {
            // The sound is placed at the ramp's own position, not at the vehicle's.
            SoundManager.Instance.Play3D(SoundManager.eSoundClip3D.fx_Car_Ramp_Up_01, transform.position);
        }
    }
}
