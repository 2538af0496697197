/*
 * Microwave pulse that expands and fades over lifeTime in fixed steps, damaging the zombies it
 * touches. Init copies the weapon's damage and starts Grow. The trigger and collision callbacks
 * check the normal, striker and jumper zombie types in turn and pass the first match to Hit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletMicrowaveGun : Bullet
{
    public float minScale = 0.2f;
    public float maxScale = 10.0f;
    public float damage = 10000.0f;
    public void Init(WeaponMicrowaveGun weapon)
    {
        damage = weapon.Damage;
        StartCoroutine(Grow());
    }
    IEnumerator Grow()
    {
        float t = 0.0f;
        // Because sharedMaterial is edited, the offset and tint changes apply to every renderer
        // that uses this material.
        Material mat = GetComponent<Renderer>().sharedMaterial;
        while(t < lifeTime)
        {
            yield return new WaitForFixedUpdate();
            t += Time.fixedDeltaTime;
            mat.mainTextureOffset = mat.mainTextureOffset + new Vector2(Random.Range(0, 1) * Time.fixedDeltaTime, Random.Range(0, 1) * Time.fixedDeltaTime);
            // Alpha and scale both follow t/lifeTime. Halfway through, alpha is 0.5 and scale is
            // the midpoint of minScale and maxScale, which is 5.1 with the defaults.
            float alpha = 1.0f - t / lifeTime;
            //
            Color c = mat.GetColor("_TintColor");
            c.a = alpha;
            mat.SetColor("_TintColor", c);
            //
            float sc = Mathf.Lerp(minScale, maxScale, t / lifeTime);
            transform.localScale = new Vector3(sc, sc, sc);
        }
        //
        gameObject.SetActive(false);
    }

    void OnTriggerEnter(Collider other)
    {
        // Only these three zombie components take damage; anything else entering the trigger is
        // ignored.
        RoadObject ro = other.GetComponent<RoadObject_ZombieNormal>();
        if (ro != null)
        {
            Hit(ro);
        }
        else
        {
            ro = other.GetComponent<RoadObject_ZombieStriker>();
            if(ro != null)
            {
                Hit(ro);
            }
            else
            {
                ro = other.GetComponent<RoadObject_ZombieJumper>();
                if (ro != null)
                {
                    Hit(ro);
                }
            }
        }
    }

    void OnColliderEnter(Collision other)
    {
        RoadObject ro = other.gameObject.GetComponent<RoadObject_ZombieNormal>();
        if (ro != null)
        {
            Hit(ro);
        }
        else
        {
            ro = other.gameObject.GetComponent<RoadObject_ZombieStriker>();
            if (ro != null)
            {
                Hit(ro);
            }
            else
            {
                ro = other.gameObject.GetComponent<RoadObject_ZombieJumper>();
                if (ro != null)
                {
                    Hit(ro);
                }
            }
        }
    }
    void Hit(RoadObject ro)
    {
        ro.OnHitByBullet(damage);
    }
}
