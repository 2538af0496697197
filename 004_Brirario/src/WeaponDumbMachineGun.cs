/*
 * Machine gun that fires a bullet at each fireRate interval while shooting, spins its barrel and
 * lights its glow as it spins up. It tracks heat as cooldown, which is shown on the HUD. It also
 * owns two pools of hit particles that its bullets use on barrier and car hits. Init fills the
 * bullet pool from a single template and then the particle pools, so it must run before firing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponDumbMachineGun : Weapon
{
    RoadObject target;

    float spinSpeed = 0.0f;
    /// <summary>
    /// Spin speed rises by 4 per second while shooting and falls by 10 per second otherwise,
    /// clamped to 0..maxSpinSpeed.
    /// </summary>
    float maxSpinSpeed = 50;
    public Transform gat;
    public Renderer glow;
    public Color noGlowColor;
    public Color fullGlowColor;
    public ParticleSystem barrierHitParticle_prefab;
    public ParticleSystem carHitParticle_prefab;
    List<ParticleSystem> barrierHitParticlePool;
    List<ParticleSystem> carHitParticlePool;

    public override void Init()
    {
        base.Init();
        FillBulletPool();
        FillHitParticlePool();
    }
    public override bool PullTrigger()
    {
        if (base.PullTrigger() == false)
        {
            return false;
        }
        muzzleFlash.Play();

        // The looping fire sound is parented to the gun so it follows it. ReleaseTrigger stops it
        // and plays the end clip.
        AudioSource asrc = SoundManager.Instance.Play3D(SoundManager.eSoundClip3D.fx_Game_Weapon_MachineGun_Loop,transform.position, 50, true);

        if(asrc!=null)
            asrc.transform.parent =this.transform;
        
        return true;
    }
    public override void ReleaseTrigger()
    {
        base.ReleaseTrigger();
        muzzleFlash.Stop();


        SoundManager.Instance.Stop3D(SoundManager.eSoundClip3D.fx_Game_Weapon_MachineGun_Loop);
        SoundManager.Instance.Play3D(SoundManager.eSoundClip3D.fx_Game_Weapon_MachineGun_End, transform.position, 1);

    }
    protected override void FillBulletPool()
    {
        // Expects exactly one template bullet in the pool; anything else logs a message and leaves
        // the pool unfilled.
        if(bulletPool.Count != 1)
        {
            Debug.Log("Bad Bullet pool for "+ gameObject.name+"!!!");
            return;
        }
        // let it be more then enought
        int i = (int)(bulletPool[0].lifeTime / fireRate)+1;
        for(int k=0; k < i; k++)
        {
            Bullet bullet = GameObject.Instantiate(bulletPool[0],bulletPoolTransform) as Bullet;
            bullet.gameObject.SetActive(false);
            bulletPool.Add(bullet);
        }
    }

    private void FillHitParticlePool()
    {
        // Ten particles of each kind. When all of them are busy, a new hit shows no particle.
        int countsPerParticle = 10;
        barrierHitParticlePool = new List<ParticleSystem>();
        for (int i=0; i < countsPerParticle; i++) {
			ParticleSystem ps = GameObject.Instantiate (barrierHitParticle_prefab, GameLogic.Instance.transform);
			ps.gameObject.SetActive (false);
			barrierHitParticlePool.Add (ps);
		}

		carHitParticlePool = new List<ParticleSystem>();
		for (int i=0; i < countsPerParticle; i++) {
			ParticleSystem ps = GameObject.Instantiate (carHitParticle_prefab, GameLogic.Instance.transform);
			ps.gameObject.SetActive (false);
			carHitParticlePool.Add (ps);
		}
    }

    public void MakeBarrierHitParticle(Vector3 pos)
    {
        foreach(ParticleSystem ps in barrierHitParticlePool)
        {
            if(ps.gameObject.activeInHierarchy == false)
            {
                ps.transform.position = pos;
                ps.gameObject.SetActive(true);
                ps.Play();
                // Each particle returns to its pool 1.5 seconds after it starts.
                StartCoroutine(DisableParticle(ps, 1.5f));
                break;
            }
        }
    }

    public void MakeCarHitParticle(Vector3 pos)
    {
        foreach (ParticleSystem ps in carHitParticlePool)
        {
            if (ps.gameObject.activeInHierarchy == false)
            {
                ps.transform.position = pos;
                ps.gameObject.SetActive(true);
                ps.Play();
                StartCoroutine(DisableParticle(ps, 1.5f));
                break;
            }
        }
    }

    IEnumerator DisableParticle(ParticleSystem ps, float delay)
    {
        yield return new WaitForSeconds(delay);
        ps.gameObject.SetActive(false);
    }


    protected override void Update()
    {
        if (isShooting)
        {
            if (((Time.time - lastFireTime) >= fireRate) && (currentAmmoInMagazine > 0))
            {
                Shoot();
            }
            // Heat rises so that a full magazine of continuous fire adds about maxCooldown. With a
            // magazine of 50 and fireRate 0.1, it grows by maxCooldown/5 per second.
            cooldown += Time.deltaTime / (currentMagazineSize * fireRate) * maxCooldown;
            GameLogic.Instance.hud.SetWeaponProgress(1.0f - (cooldown / maxCooldown), isShooting, magazines);
            spinSpeed += Time.deltaTime * 4.0f;
        }
        else
        {
            spinSpeed -= Time.deltaTime * 10.0f;
        }
        spinSpeed = Mathf.Clamp(spinSpeed, 0.0f, maxSpinSpeed);
        // The barrel turns spinSpeed*5 degrees per frame. The glow blends from noGlowColor to
        // fullGlowColor as spinSpeed nears maxSpinSpeed.
        gat.transform.Rotate(0.0f, 0.0f, spinSpeed * 5.0f);
        glow.material.SetColor("_EffectColor",Color.Lerp(noGlowColor,fullGlowColor, spinSpeed / maxSpinSpeed));
        if (GameLogic.Instance != null)
        {
            if (GameLogic.Instance.State == GameLogic.eState.inprogress)
            {
                // During play the gun is turned to face world forward every frame.
                transform.LookAt(transform.position + Vector3.forward * 1000.0f);
            }
        }
        if ((GameLogic.Instance != null) && (GameLogic.Instance.hud != null))
        {
            // Cooling happens only while not shooting, at one unit per second, and stops at zero.
            if ((isShooting == false) && (cooldown > 0.0f))
            {
                cooldown -= Time.deltaTime;
                if (cooldown <= 0.0f)
                {
                    cooldown = 0.0f;
                }
                GameLogic.Instance.hud.SetWeaponProgress(1.0f - (cooldown / maxCooldown), isShooting, magazines);                
            }
        }
    }

    protected void Shoot()
    {        
        lastFireTime = Time.time;
        BulletDumbMachineGunOptimized bullet = GetBulletFromPool() as BulletDumbMachineGunOptimized;
        bullet.gameObject.SetActive(true);
        bullet.Init(bulletPos.position, bulletPos.transform.rotation, this);

        currentAmmoInMagazine--;

        // Emptying the magazine stops fire and resets the heat through ResetCooldown.
        if(currentAmmoInMagazine <= 0)
        {
            //
            // releasing current weapon
            ReleaseTrigger();            

            ResetCooldown();
        }
    }
}
