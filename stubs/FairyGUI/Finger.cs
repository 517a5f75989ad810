// Player input for the start and the tests (not part of FairyGUI): a finger that clicks and drags
// objects named by paths ("Main/MainSlot/0/DartsIcon": a shown page, then child names or item
// indexes; a loader leads into its component), and Screen, a text picture of the shown pages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace FairyGUI
{
    public static class Finger
    {
        const int TouchId = 0;
        static readonly List<GObject> captured = new List<GObject>();
        internal static Vector2 At { get; private set; }

        /// <summary>Touches and releases the object, firing onClick up its parents, then runs a frame.</summary>
        public static void Click(string path)
        {
            GObject target = Reach(path);
            Press(target, Centre(target));
            Release(target);
            Bubble(target, o => o.onClick, EventListener.lastInput);
            PlayerLoop.Frame();
        }

        /// <summary>Touches `from`, moves over half a second of frames to `to` and lets go there.</summary>
        public static void Drag(string from, string to)
        {
            GObject source = Reach(from);
            GObject dest = Reach(to, false);
            Vector2 start = Centre(source), end = Centre(dest);
            DragDropManager drag = DragDropManager.inst;
            Press(source, start);
            // Fires onDragStart as soon as the touch begins; FairyGUI fires it only after the
            // touch has moved past a small drag sensitivity distance.
            if (source.draggable) source.onDragStart.Fire(TouchId);
            const int steps = 15;
            for (int i = 1; i <= steps; i++)
            {
                MoveTo(Vector2.Lerp(start, end, (float)i / steps));
                Vector2 corner = dest.LocalToGlobal(Vector2.zero);
                // Only dest can become the touch target here, and only while the finger is inside
                // its rectangle; FairyGUI's touchTarget is the topmost touchable object under the
                // pointer.
                if (At.x >= corner.x && At.y >= corner.y && At.x <= corner.x + dest.width && At.y <= corner.y + dest.height)
                    GRoot.inst.touchTarget = dest;
                foreach (GObject o in captured.ToArray()) o.onTouchMove.Fire(EventListener.lastInput);
                if (drag.dragging)
                {
                    // The finger moves the drag agent itself and keeps it centred under the
                    // finger; in FairyGUI the agent follows the touch on its own once
                    // DragDropManager starts the drag.
                    drag.dragAgent.xy = At - new Vector2(drag.dragAgent.width, drag.dragAgent.height) / 2;
                    drag.dragAgent.onDragMove.Fire(EventListener.lastInput);
                }
                PlayerLoop.Frame();
            }
            Release(dest);
            if (drag.dragging)
            {
                // Here the agent is removed and then given onDragEnd; in FairyGUI,
                // DragDropManager's own drag-end handler removes the agent and fires onDrop on the
                // first object, going up from the touch target, that listens for it.
                GRoot.inst.RemoveChild(drag.dragAgent);
                drag.dragAgent.onDragEnd.Fire(EventListener.lastInput);
            }
            PlayerLoop.Frame();
        }

        /// <summary>The shown pages, bottom to top, as an indented tree of their visible objects.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (GObject page in GRoot.inst.children)
                if (page.Shown) Print(sb, page, page.name, 0);
            return sb.ToString();
        }

        internal static void Reset()
        {
            captured.Clear();
            At = Vector2.zero;
            EventListener.lastInput = new InputEvent();
        }

        static void Press(GObject target, Vector2 at)
        {
            captured.Clear();
            MoveTo(at);
            GRoot.inst.touchTarget = target;
            Bubble(target, o => o.onTouchBegin, EventListener.lastInput);
        }

        static void Release(GObject target)
        {
            GRoot.inst.touchTarget = target;
            List<GObject> chain = Bubble(target, o => o.onTouchEnd, EventListener.lastInput);
            foreach (GObject o in captured.ToArray())
                if (!chain.Contains(o)) o.onTouchEnd.Fire(EventListener.lastInput);
            captured.Clear();
        }

        static void MoveTo(Vector2 at)
        {
            At = at;
            Input.mousePosition = new Vector3(at.x, UnityEngine.Screen.height - at.y, 0);
            EventListener.lastInput = new InputEvent { x = at.x, y = at.y, touchId = TouchId };
        }

        /// <summary>Fires the event on the object and each of its parents; remembers who captured the touch.</summary>
        static List<GObject> Bubble(GObject target, Func<GObject, EventListener> pick, object data)
        {
            var chain = new List<GObject>();
            for (GObject o = target; o != null; o = o.Up)
            {
                chain.Add(o);
                if (pick(o).Fire(data).captured && !captured.Contains(o)) captured.Add(o);
            }
            return chain;
        }

        static Vector2 Centre(GObject o) => o.LocalToGlobal(new Vector2(o.width / 2, o.height / 2));

        static GObject Inner(GObject o)
        {
            while (o is GLoader l && l.component != null) o = l.component;
            return o;
        }

        static GObject Find(string path, out GObject page)
        {
            string[] parts = path.Split('/');
            page = GRoot.inst.children.FindLast(c => c.name == parts[0] && c.Shown);
            if (page == null) throw new InvalidOperationException("no page " + parts[0] + " is shown");
            GObject o = page;
            for (int i = 1; i < parts.Length; i++)
            {
                var com = Inner(o) as GComponent;
                GObject next = com == null ? null
                    : int.TryParse(parts[i], out int n) ? (n < com.numChildren ? com.GetChildAt(n) : null) : com.GetChild(parts[i]);
                if (next == null) throw new InvalidOperationException(path + ": " + o.name + " has no " + parts[i]);
                o = next;
            }
            return Inner(o);
        }

        /// <summary>Finds the object and checks that a finger can touch it: shown, touchable, not covered.
        /// A place to drag to needs only to be shown.</summary>
        static GObject Reach(string path, bool touch = true)
        {
            GObject target = Find(path, out GObject page);
            for (GObject o = target; o != GRoot.inst; o = o.Up)
            {
                if (!o.Shown) throw new InvalidOperationException(path + ": " + o.name + " is hidden");
                if (!o.touchable && touch) throw new InvalidOperationException(path + ": " + o.name + " is not touchable");
            }
            if (!touch) return target;
            List<GObject> pages = GRoot.inst.children;
            for (int i = pages.IndexOf(page) + 1; i < pages.Count; i++)
                if (pages[i].Shown && pages[i].touchable)
                    throw new InvalidOperationException(path + ": page " + page.name + " is covered by page " + pages[i].name);
            return target;
        }

        static string Kind(GObject o) =>
            o is GList ? "list" : o is GProgressBar ? "progress" : o is GButton ? "button" : o is GComponent ? "com"
            : o is GTextField ? "text" : o is GLoader ? "loader" : o is GImage ? "image" : o is GGraph ? "graph"
            : o is GGroup ? "group" : "movieclip";

        static void Print(StringBuilder sb, GObject o, string label, int depth)
        {
            sb.Append(' ', depth * 2).Append(label).Append(' ').Append(Kind(o));
            if (o is GTextField t) sb.Append(" \"").Append(t.text.Replace("\n", "\\n")).Append('"');
            if (o is GLoader l && l.url != null) sb.Append(" url=").Append(l.url);
            if (o is GProgressBar p) sb.Append(" value=").Append(p.value.ToString("0.##", CultureInfo.InvariantCulture));
            var com = Inner(o) as GComponent;
            if (com != null)
                foreach (Controller c in com.controllers) sb.Append(' ').Append(c.name).Append('=').Append(c.selectedIndex);
            if (o.alpha < 1) sb.Append(" alpha=").Append(o.alpha.ToString("0.###", CultureInfo.InvariantCulture));
            if (o.grayed) sb.Append(" grayed");
            if (!o.touchable) sb.Append(" touchable=false");
            sb.Append('\n');
            if (com == null) return;
            for (int i = 0; i < com.numChildren; i++)
            {
                GObject child = com.children[i];
                if (child.Shown) Print(sb, child, com is GList ? i.ToString() : child.name, depth + 1);
            }
        }
    }
}
