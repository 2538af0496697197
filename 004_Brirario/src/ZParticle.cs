/*
 * Pooled particle effect that plays its ParticleSystem either directly or through ParticleFix. It
 * deactivates when playback ends or after main.duration, and can pin its depth to the camera or
 * let CameraFollowObject follow it. Activate and Deactivate bracket each use and reset the per-use
 * state.
 */
using UnityEngine;

public class ZParticle : PoolObject 
{
	public ParticleSystem pSystem;
	public ParticleFix px;

	[HideInInspector]
	public CameraFollowObject camFollowComp;

	public bool stayWithCamera;
	public eParticle type;
	
	//-----

    public bool needDestroy = true;
    public bool inheritLocalRotation = true;

	void Awake()
	{
       camFollowComp = GetComponent<CameraFollowObject>();
		if(px != null) px.enabled = false;
		gameObject.SetActive(false);
	}

    //-----
    public float time = -1;
    int hotfix;
    public override void Activate()
    {
        gameObject.SetActive(true);
        if (px != null)
        {
            px.enabled = true;
        }

        base.Activate();
        if (px == null)
        {
            pSystem.Stop(true);
            pSystem.Play(true);
        }
        else
        {
            px.Restart();
        }

        // With needDestroy, a delayed Deactivate also fires after main.duration seconds, on top of
        // LateUpdate's end check.
        if (needDestroy)
            Util.CallWithDelay(pSystem.main.duration, () => { Deactivate(); });

        hotfix = 0;
        // A large start value lets the first Mathf.Min in LateUpdate take the particle time at
        // which the camera window is entered.
        stayWithCamStartTime = 9999999;
    }

	//-----

	public override void Deactivate()
	{
		// Unity's null check is true for destroyed objects, so a delayed call arriving after
		// destruction returns here.
		if(this == null || gameObject == null || transform == null) return;

		if(ParticleManager.Instance != null)
        {
            transform.parent = ParticleManager.Instance.transform;
		}
		base.Deactivate();

		if(pSystem != null)
		{
			pSystem.Stop(true);
		}

		SetCamerFollow(false, -1);

		if(px != null)
		{
			px.Stop();
			px.enabled = false;
		}

		transform.localScale = V3.one;


		gameObject.SetActive(false);
	}

	//-----

    float stayWithCamStartTime;
	void LateUpdate()
	{
		if(!this.isActive) return;

        if(time == pSystem.time)
        {
            hotfix++;
        }

        // A ParticleFix-driven system is advanced by Simulate, so its end is read from the playing
        // flag rather than the system state.
        bool condition = px == null && (pSystem.isPaused || !pSystem.isPlaying);
        condition |= px != null && !px.playing;

        if (condition)
        {
            Deactivate();
            return;
        }
        if (!inheritLocalRotation)
        {
            transform.rotation = V4.identity;
        }

        if (stayWithCamera && CGame.Instance.MainCamera != null)
        {
            Vector3 p = transform.position;
            Vector3 cp = CGame.Instance.MainCamera.transform.position;
            if (p.z < cp.z + 10f && p.z > cp.z)
            {
                stayWithCamStartTime = Mathf.Min(time, stayWithCamStartTime);
                // Example: with duration 2 and the window entered at 0.5, the lerp fraction at
                // time 1.25 is 0.5, which places the effect at the camera's z. Lerp clamps past
                // the end.
                p.z = CGame.Instance.MainCamera.transform.position.z + Mathf.Lerp(10f, -10f, (time - stayWithCamStartTime) / (pSystem.main.duration - stayWithCamStartTime));
                transform.position = p;
            }
        }
        time = pSystem.time;
	}

	//-----

	#region Interface

	public void SetCamerFollow(bool enable, float dist)
	{
		if(camFollowComp == null) return;

		camFollowComp.enabled = enable;

		if(enable)
		{
			camFollowComp.Init();
			camFollowComp.DistanceLimit = dist;
		}
	}
	#endregion
}
