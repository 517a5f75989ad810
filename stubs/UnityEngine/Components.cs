// Stand-in for Unity's built-in components that the game calls: Camera (real projection maths),
// Physics (the ray hits nothing: there are no colliders without a scene), ParticleSystem and
// AudioSource (they keep their playing state in game time, nothing is drawn or heard), Renderer,
// Material and Animation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main
        {
            get
            {
                foreach (Camera c in PlayerLoop.FindAll<Camera>())
                    if (c.gameObject.tag == "MainCamera" && c.gameObject.activeInHierarchy) return c;
                return null;
            }
        }

        Vector3 Direction(Vector3 screen)
        {
            float tan = Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2);
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3((2 * screen.x / Screen.width - 1) * tan * aspect, (2 * screen.y / Screen.height - 1) * tan, 1);
        }

        public Ray ScreenPointToRay(Vector3 position) => new Ray(transform.position, transform.rotation * Direction(position));
        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + transform.rotation * (Direction(position) * position.z);
    }

    public class Collider : Component { }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            // Always reports no hit with an empty hitInfo; Unity tests the ray against the scene's
            // colliders.
            return false;
        }
    }

    public class ParticleSystem : Component
    {
        bool playing;
        public float duration { get; set; } = 1;
        public bool isPlaying => playing && gameObject.activeInHierarchy;

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            yield return this;
            if (!withChildren) yield break;
            foreach (Transform child in transform.children)
                foreach (Component c in child.gameObject.components)
                    if (c is ParticleSystem p) foreach (ParticleSystem q in p.Systems(true)) yield return q;
        }

        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) p.playing = true; }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) p.playing = false; }
        /// <summary>
        /// Clear does nothing here; in Unity it removes the particles already emitted.
        /// </summary>
        public void Clear() { }
        public void Clear(bool withChildren) { }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        double startedAt;
        /// <summary>Seconds a sound lasts when it doesn't loop (there are no clips).</summary>
        public float length = 0.5f;
        public bool loop;
        public float volume = 1;
        public bool isPlaying => playing && Time.timeAsDouble >= startedAt && (loop || Time.timeAsDouble < startedAt + length);
        public void Play() => PlayDelayed(0);
        public void PlayDelayed(float delay) { playing = true; startedAt = Time.timeAsDouble + delay; }
        public void Stop() { playing = false; }
    }

    public class Material
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetColor(string name, Color value) => values[name] = value;
    }

    public class Renderer : Component
    {
        Material mat;
        public bool enabled = true;
        public Vector3 size = Vector3.one;
        public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
        /// <summary>
        /// A box of the fixed size field around the position; Unity's bounds enclose the rendered
        /// mesh.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, size);
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }
    public class Animation : Behaviour { }
}
