/*
 * Plays the sparks particle system at random intervals of 1 to 4 seconds. Each wait starts a new
 * coroutine before it ends, so the cycle repeats for as long as the object runs coroutines.
 */
using System;
using System.Collections;
using UnityEngine;

public class GarageEffects : MonoBehaviour
{
    public ParticleSystem sparksLight;

    private void Start()
    {
        base.StartCoroutine(this.SparkPump());
    }

    private IEnumerator SparkPump()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 4f));
        this.sparksLight.Play();
        base.StartCoroutine(this.SparkPump());
        yield break;
    }
}
