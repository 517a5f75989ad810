/*
 * Plays this object's particle system, then destroys the whole object one second later through a
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class BoomPritcle : MonoBehaviour {

    public void Play()
    {
        StartCoroutine(play());
    }
    IEnumerator  play ()
    {
        ParticleSystem p = this.GetComponent<ParticleSystem>();
        p.Play();
        yield return new WaitForSeconds(1);
        Destroy(this.gameObject);
    }
}
