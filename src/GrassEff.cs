/*
 * Plays both particle systems, then stops and clears them after the first system's duration, or
 * sooner if manual cutting ends. It then waits that duration again before returning the object to
 * the grass effect pool.
 */
using UnityEngine;
using System.Collections;

public class GrassEff : MonoBehaviour {

    public ParticleSystem particle1;
    public ParticleSystem particle2;

    public void Play()
    {
        this.StartCoroutine(DelayRecycle(particle1.duration));
    }


    private IEnumerator DelayRecycle(float time)
    {
        particle1.Play(false);
        particle2.Play(false);

        float t = time;
        while (t > 0 && SingletonObj<GameManger>.Instance.ManuallyCutPlaying)
        {
            t -= Time.deltaTime;
            yield return null;
        }

        particle1.Stop(false);
        particle2.Stop(false);
        particle1.Clear(false);
        particle2.Clear(false);
        if (time > 0)
        {
            yield return new WaitForSeconds(time);
        }
        yield return null;

        SingletonObj<PoolManger>.Instance.GrassEffPool.Recycle(this.gameObject);
    }
}
