// Stands in for FairyGUI's component and its kinds of child: GComponent (children in display order,
// the first bottom-most, with controllers and transitions), GButton, GTextField, GLoader, GImage,
// GGraph, GGroup, GProgressBar, GMovieClip and Controller. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public class GComponent : GObject
    {
        internal readonly List<GObject> children = new List<GObject>();
        internal readonly List<Controller> controllers = new List<Controller>();
        internal readonly List<Transition> transitions = new List<Transition>();
        public bool fairyBatching;

        public int numChildren => children.Count;
        public GObject GetChildAt(int index) => children[index];
        public GObject[] GetChildren() => children.ToArray();
        public GObject GetChild(string name) => children.Find(c => c.name == name);
        public Controller GetController(string name) => controllers.Find(c => c.name == name);
        public Transition GetTransition(string name) => transitions.Find(t => t.name == name);

        /// <summary>Adds on top; a child that is already here moves to the top.</summary>
        public GObject AddChild(GObject child)
        {
            if (child.parent != null) child.parent.children.Remove(child);
            children.Add(child);
            child.parent = this;
            if (child.displayObject.Made) Attach(child.displayObject.gameObject.transform, displayObject.gameObject.transform);
            return child;
        }

        public GObject RemoveChild(GObject child)
        {
            // FairyGUI also takes the child's display object out of this component's container;
            // this stub only drops the list entry and the parent, so the child's Unity object
            // stays where it was.
            if (children.Remove(child)) child.parent = null;
            return child;
        }

        public void RemoveChildren()
        {
            foreach (GObject c in children.ToArray()) RemoveChild(c);
        }
    }

    public class GButton : GComponent { }

    public class GTextField : GObject
    {
        public string text = "";
    }

    public class GImage : GObject
    {
        public float fillAmount = 1;
    }

    public class GGroup : GObject { }

    public class GMovieClip : GObject { }

    public class GProgressBar : GComponent
    {
        public double value;
        public double max = 100;
    }

    public class GGraph : GObject
    {
        /// <summary>Puts a Unity object under this graph's display object.</summary>
        public void SetNativeObject(DisplayObject obj)
        {
            Attach(obj.gameObject.transform, displayObject.gameObject.transform);
        }
    }

    /// <summary>Shows a picture or, for the url of a component of the package, that component.</summary>
    public class GLoader : GObject
    {
        string urlValue;
        public GComponent component { get; private set; }
        public Image image { get; }

        public GLoader()
        {
            image = new Image(() => displayObject.gameObject.transform.Find("Image").gameObject);
        }

        internal override GameObject MakeGameObject()
        {
            GameObject go = base.MakeGameObject();
            var picture = new GameObject("Image");
            picture.transform.SetParent(go.transform);
            picture.AddComponent<MeshRenderer>();
            return go;
        }

        public string url
        {
            get { return urlValue; }
            set
            {
                if (value == urlValue) return;
                urlValue = value;
                if (component != null) component.host = null;
                component = UIPackage.CreateObjectFromURL(value) as GComponent;
                if (component != null) component.host = this;
            }
        }

        public override string icon { get { return url; } set { url = value; } }
    }

    public class Controller
    {
        int index;
        internal int pageCount;
        public string name { get; internal set; }

        public int selectedIndex
        {
            get { return index; }
            set
            {
                // This stub also throws for a negative index, while FairyGUI checks only the upper
                // bound.
                if (value < 0 || value >= pageCount)
                    throw new IndexOutOfRangeException("controller " + name + " has " + pageCount + " pages, not page " + value);
                index = value;
            }
        }
    }
}
