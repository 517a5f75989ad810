// Stands in for FairyGUI's Transition and GTweener. A transition animates nothing: it plays for its
// length from the layout file (scaled by timeScale) in game time, calls its hooks at their times,
// then its completion callback. A tweener moves an object's xy to a point over a duration.
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public delegate void PlayCompleteCallback();
    public delegate void TransitionHook();
    public delegate void GTweenCallback();

    public class Transition
    {
        internal float length = 0.3f;
        internal readonly List<KeyValuePair<string, float>> hookTimes = new List<KeyValuePair<string, float>>();
        readonly Dictionary<string, TransitionHook> hooks = new Dictionary<string, TransitionHook>();
        PlayCompleteCallback onComplete;
        float elapsed;
        int nextHook;
        bool paused;
        public string name { get; internal set; }
        public bool playing { get; private set; }
        public float timeScale = 1;
        public bool invalidateBatchingEveryFrame;

        public void Play() => Play(null);
        public void Play(PlayCompleteCallback onComplete)
        {
            this.onComplete = onComplete;
            elapsed = 0;
            nextHook = 0;
            if (!playing) UIUpdater.transitions.Add(this);
            playing = true;
            UIUpdater.Need();
            Step(0);
        }

        /// <summary>Stops without calling the completion callback.</summary>
        public void Stop()
        {
            playing = false;
            onComplete = null;
            UIUpdater.transitions.Remove(this);
        }

        public void SetHook(string label, TransitionHook callback) { hooks[label] = callback; }
        public void SetPaused(bool paused) { this.paused = paused; }

        internal void Step(float dt)
        {
            if (paused || !playing) return;
            elapsed += dt * timeScale;
            while (playing && nextHook < hookTimes.Count && hookTimes[nextHook].Value <= elapsed + 1e-4f)
            {
                KeyValuePair<string, float> h = hookTimes[nextHook++];
                if (hooks.TryGetValue(h.Key, out TransitionHook hook)) hook();
            }
            if (!playing || elapsed < length - 1e-4f) return;
            PlayCompleteCallback done = onComplete;
            Stop();
            if (done != null) done();
        }
    }

    public class GTweener
    {
        readonly GObject target;
        readonly Vector2 start, end;
        readonly float duration;
        float elapsed;
        GTweenCallback onComplete;

        internal GTweener(GObject target, Vector2 end, float duration)
        {
            this.target = target;
            start = target.xy;
            this.end = end;
            this.duration = duration;
            UIUpdater.tweens.Add(this);
            UIUpdater.Need();
        }

        public GTweener OnComplete(GTweenCallback callback)
        {
            onComplete = callback;
            return this;
        }

        /// <summary>Stops where it is, without calling the completion callback.</summary>
        public void Kill() { UIUpdater.tweens.Remove(this); }

        internal void Step(float dt)
        {
            if (!UIUpdater.tweens.Contains(this)) return;
            elapsed += dt;
            // Moves at an even speed; a FairyGUI GTweener eases by default and slows down towards
            // the end.
            target.xy = Vector2.Lerp(start, end, duration <= 0 ? 1 : elapsed / duration);
            if (elapsed < duration) return;
            Kill();
            if (onComplete != null) onComplete();
        }
    }
}
