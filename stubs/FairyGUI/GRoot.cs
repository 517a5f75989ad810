// Stands in for FairyGUI's stage side: GRoot (the screen, holding the shown pages), DragDropManager
// (a drag agent the finger carries), UIPanel (a component on a Unity object) and the hidden updater
// that plays transitions and tweens in game time. PlayerLoop.Reset starts all of it afresh.
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public class GRoot : GComponent
    {
        static GRoot instance;
        public static GRoot inst => instance ?? (instance = new GRoot());
        public GObject touchTarget { get; internal set; }

        GRoot()
        {
            UIUpdater.Watch();
            name = "GRoot";
            width = Screen.width;
            height = Screen.height;
        }

        /// <summary>There is no sound to turn on or off.</summary>
        public void EnableSound() { }
        public void DisableSound() { }

        internal static void Reset() { instance = null; }
    }

    public class DragDropManager
    {
        static DragDropManager instance;
        public static DragDropManager inst => instance ?? (instance = new DragDropManager());
        DragDropManager() { UIUpdater.Watch(); }
        public GLoader dragAgent { get; } = new GLoader { name = "DragAgent", touchable = false };
        public bool dragging => dragAgent.parent != null;

        public void StartDrag(GObject source, string icon, object sourceData, int touchId = -1)
        {
            dragAgent.url = icon;
            dragAgent.data = sourceData;
            dragAgent.xy = Finger.At - new Vector2(dragAgent.width, dragAgent.height) / 2;
            GRoot.inst.AddChild(dragAgent);
        }

        public void Cancel()
        {
            GRoot.inst.RemoveChild(dragAgent);
            dragAgent.data = null;
        }

        internal static void Reset() { instance = null; }
    }

    public class UIPanel : MonoBehaviour
    {
        GComponent made;
        public string componentName;

        public GComponent ui
        {
            get
            {
                if (made != null) return made;
                if (!UIPackage.Loaded("plane")) UIPackage.AddPackage("FairyGUI/plane");
                return made = UIPackage.CreateObject("plane", componentName).asCom;
            }
        }
    }

    /// <summary>Steps the playing transitions and tweens by the game's frame time.</summary>
    class UIUpdater : MonoBehaviour
    {
        static GameObject holder;
        internal static readonly List<Transition> transitions = new List<Transition>();
        internal static readonly List<GTweener> tweens = new List<GTweener>();

        static UIUpdater() { PlayerLoop.Resetting += ResetAll; }
        /// <summary>Makes sure that PlayerLoop.Reset reaches the UI state.</summary>
        internal static void Watch() { }

        internal static void Need()
        {
            if (holder != null) return;
            holder = new GameObject("FairyGUI.Updater");
            holder.AddComponent<UIUpdater>();
        }

        void Update()
        {
            foreach (Transition t in transitions.ToArray()) PlayerLoop.Call(() => t.Step(Time.deltaTime));
            foreach (GTweener t in tweens.ToArray()) PlayerLoop.Call(() => t.Step(Time.deltaTime));
        }

        static void ResetAll()
        {
            holder = null;
            transitions.Clear();
            tweens.Clear();
            GRoot.Reset();
            DragDropManager.Reset();
            UIPackage.Reset();
            Finger.Reset();
        }
    }
}
