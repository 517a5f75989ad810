// Stand-in for the maker's small helper library: SingletonYx (one instance per type), Logger and
// GameObject.GetComponentOrNew. Written from the game's calls; the library itself can't be had.
using System;
using UnityEngine;

namespace jalriNor.Cs
{
    public class SingletonYx<T> where T : new()
    {
        static T instance;
        public static T Instance => instance == null ? (instance = new T()) : instance;
    }
}

namespace jalriNor.Devs
{
    public static class Logger
    {
        public static void D(Exception e) => Debug.Log(e.Message);
    }
}

namespace jalriNor.Unity.GameObjects
{
    public static class GameObjects
    {
        public static T GetComponentOrNew<T>(this GameObject go) where T : Component
        {
            Component c = go.GetComponent(typeof(T));
            return (T)(c ?? go.AddComponent(typeof(T)));
        }
    }
}
