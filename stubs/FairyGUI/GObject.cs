// Stands in for FairyGUI's GObject, the base of every UI object: name, visibility, touch, position
// and size in pixels (y down, the root at the top-left of the screen), the `as...` casts and the
// touch events. Its Unity GameObject (displayObject.gameObject) is made only when read.
using System;
using UnityEngine;

namespace FairyGUI
{
    public class DisplayObject
    {
        readonly Func<GameObject> create;
        GameObject go;
        internal DisplayObject(Func<GameObject> create) { this.create = create; }
        public GameObject gameObject => go ?? (go = create());
        internal bool Made => go != null;
    }

    public class NGraphics
    {
        public Material material { get; set; } = new Material();
    }

    public class Image : DisplayObject
    {
        internal Image(Func<GameObject> create) : base(create) { }
        public NGraphics graphics { get; } = new NGraphics();
    }

    public class GoWrapper : DisplayObject
    {
        public GoWrapper(GameObject target) : base(() => target) { }
    }

    public class GObject : EventDispatcher
    {
        float xValue, yValue;
        internal GLoader host;
        internal GGroup group;
        public string name = "";
        public object data;
        public bool visible = true;
        public float alpha = 1;
        public bool touchable = true;
        public bool grayed;
        public bool draggable;
        public float width = 100, height = 100;
        public float z;
        public float rotation;
        public Vector2 scale = Vector2.one;
        public int sortingOrder;
        public string resourceURL { get; internal set; }
        public GComponent parent { get; internal set; }
        public DisplayObject displayObject { get; }

        public readonly EventListener onClick, onTouchBegin, onTouchMove, onTouchEnd, onDragStart, onDragMove, onDragEnd;

        public GObject()
        {
            displayObject = new DisplayObject(MakeGameObject);
            onClick = new EventListener(this, "onClick");
            onTouchBegin = new EventListener(this, "onTouchBegin");
            onTouchMove = new EventListener(this, "onTouchMove");
            onTouchEnd = new EventListener(this, "onTouchEnd");
            onDragStart = new EventListener(this, "onDragStart");
            onDragMove = new EventListener(this, "onDragMove");
            onDragEnd = new EventListener(this, "onDragEnd");
        }

        internal virtual GameObject MakeGameObject()
        {
            var go = new GameObject("ui." + name);
            GObject up = Up;
            if (up != null) Attach(go.transform, up.displayObject.gameObject.transform);
            go.transform.localPosition = new Vector3(xValue, -yValue, 0);
            return go;
        }

        /// <summary>Parents a Unity object and keeps its local pose, as FairyGUI's display list does.</summary>
        internal static void Attach(Transform t, Transform parent)
        {
            Vector3 p = t.localPosition, s = t.localScale;
            Quaternion r = t.localRotation;
            t.SetParent(parent);
            t.localPosition = p;
            t.localRotation = r;
            t.localScale = s;
        }

        /// <summary>The parent, or the loader that shows this component.</summary>
        internal GObject Up => parent ?? (GObject)host;
        /// <summary>Visible itself and through its group (FairyGUI's internal visibility).</summary>
        internal bool Shown => visible && (group == null || group.Shown);

        public bool onStage
        {
            get
            {
                for (GObject o = this; o != null; o = o.Up)
                    if (o == GRoot.inst) return true;
                    else if (!o.Shown) return false;
                return false;
            }
        }

        public float x { get { return xValue; } set { SetXY(value, yValue); } }
        public float y { get { return yValue; } set { SetXY(xValue, value); } }
        public Vector2 xy { get { return new Vector2(xValue, yValue); } set { SetXY(value.x, value.y); } }
        public Vector3 position { get { return new Vector3(xValue, yValue, z); } set { SetPosition(value.x, value.y, value.z); } }
        public virtual string icon { get; set; }

        public void SetXY(float x, float y)
        {
            xValue = x;
            yValue = y;
            if (displayObject.Made) displayObject.gameObject.transform.localPosition = new Vector3(x, -y, 0);
        }

        public void SetPosition(float x, float y, float z) { this.z = z; SetXY(x, y); }
        public void SetScale(float x, float y) { scale = new Vector2(x, y); }
        /// <summary>
        /// Ignores its arguments; FairyGUI sets the pivot that scaling and rotation turn about.
        /// </summary>
        public void SetPivot(float x, float y, bool asAnchor = false) { }
        public void MakeFullScreen() { width = GRoot.inst.width; height = GRoot.inst.height; }

        /// <summary>
        /// Adds up only the xy of the object and of each parent or host loader, leaving out scale,
        /// rotation and pivot; FairyGUI's LocalToGlobal takes them into account.
        /// </summary>
        public Vector2 LocalToGlobal(Vector2 pt)
        {
            for (GObject o = this; o != null; o = o.Up) pt += o.xy;
            return pt;
        }

        public Vector2 GlobalToLocal(Vector2 pt) => pt - LocalToGlobal(Vector2.zero);
        public Vector2 TransformPoint(Vector2 pt, GObject targetSpace) => targetSpace.GlobalToLocal(LocalToGlobal(pt));

        public GTweener TweenMove(Vector2 endValue, float duration) => new GTweener(this, endValue, duration);

        public GComponent asCom => this as GComponent;
        public GButton asButton => this as GButton;
        public GTextField asTextField => this as GTextField;
        public GLoader asLoader => this as GLoader;
        public GImage asImage => this as GImage;
        public GGraph asGraph => this as GGraph;
        public GGroup asGroup => this as GGroup;
        public GProgressBar asProgress => this as GProgressBar;
        public GList asList => this as GList;
        public GMovieClip asMovieClip => this as GMovieClip;
    }
}
