/*
 * Plays a pooled coin particle effect; one second later it stops the effect and returns the object
 * to its pool.
 */
using UnityEngine;
using System.Collections;
public class GoldProp : MonoBehaviour {

    ParticleSystem particle;
    public GrassGoldActionpool Pool;

    public void Play()
    {
        if (particle == null) particle = GetComponent<ParticleSystem>();
        particle.Play();
        StartCoroutine(DelayRecycle());
    }

    IEnumerator DelayRecycle()
    {
        yield return new WaitForSeconds(1);
        particle.Stop();
        Pool.Recycle(gameObject);
    }
}
