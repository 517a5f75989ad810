/*
 * Coroutine wrappers that expose an IEnumerator. WaitForRealSeconds yields each frame until the
 * given seconds of real time pass, measured with Time.realtimeSinceStartup so Time.timeScale does
 * not slow it.
 */
using System.Collections;
using UnityEngine;

namespace jalriNor.Async
{
    public abstract class AbsCustomCoroutine
    {
        public abstract IEnumerator CoroutineMethod();
    }

    public class WaitForRealSeconds : AbsCustomCoroutine
    {
        private float time;

        public WaitForRealSeconds(float time)
        {
            this.time = time;
        }

        public override IEnumerator CoroutineMethod()
        {
            float start = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup < start + time)
            {
                yield return null;
            }
        }
    }
}
