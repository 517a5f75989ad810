/*
 * Base for every UI page. SetComponent stores a package item name and builds the FairyGUI
 * component from UIManger.PackageName. It parents the component's GameObject under this behaviour,
 * makes it full screen, then calls InitItems so subclasses can look up their children. Show adds
 * the component to GRoot, makes it visible and calls SetContent to refresh it; Close only hides
 * it. LateUpdate runs a timer that fires SecondUpdate every SecondUpdataTime seconds, and fires
 * SecondUpdateByShowing as well while IsShowing is true.
 */
using FairyGUI;
using System.Collections.Generic;
using UnityEngine;

public class PageBase : MonoBehaviour
{
    public string name;
    public GComponent Self;
    public GameObject Root;
    /// <summary>
    /// While true, the UI manager's Back returns without doing anything.
    /// </summary>
    public bool BackLock = false;
    /// <summary>
    /// -1 means no layer. The UI manager only queues a dialog behind another dialog that shares the
    /// same layer when that layer is not -1.
    /// </summary>
    public int Layer=-1;

    public bool IsShowing = false;

    private float time = 0;
    public float SecondUpdataTime = 1;
    public virtual void SetComponent(string name)
    {
        this.name = name;
        init();
    }

    private void init()
    {
        // A Self assigned before SetComponent is kept. A component is only created from the
        // package when Self is empty and a name is given.
        if (Self == null && !string.IsNullOrEmpty(name))
        {
            Self = UIPackage.CreateObject(UIManger.PackageName, name).asCom;
        }

        if (Self == null)
        {
            Debug.LogError("init component error");
        }

        if (Self != null)
        {
            Root = Self.displayObject.gameObject;
            Root.transform.parent = this.transform;
            Self.fairyBatching = true;
            Self.MakeFullScreen();
            InitItems();
        }
    }

    /// <summary>
    /// Scans only the direct children of component, or of Self when component is null, and returns
    /// the first exact name match; nested children are not searched. Returns null for an empty
    /// name, or when Self is null even if a component is passed.
    /// </summary>
    public GObject FindObject(string name, GComponent component = null)
    {
        if (!string.IsNullOrEmpty(name) && Self != null)
        {
            int ts = component == null ? Self.numChildren : component.numChildren;
            for (int i = 0; i < ts; i++)
            {
                GObject child = component == null ? Self.GetChildAt(i) : component.GetChildAt(i);
                if (child.name == name)
                {
                    return child;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Same scan as FindObject, but it collects every direct child with that name. It returns an
    /// empty list rather than null.
    /// </summary>
    public List<GObject> FindAllObjects(string name, GComponent component = null)
    {
        List<GObject> objs = new List<GObject>();
        if (!string.IsNullOrEmpty(name) && Self != null)
        {
            int ts = component == null ? Self.numChildren : component.numChildren;
            for (int i = 0; i < ts; i++)
            {
                GObject child = component == null ? Self.GetChildAt(i) : component.GetChildAt(i);
                if (child.name == name)
                {
                    objs.Add(child);
                }
            }
        }
        return objs;
    }

    public virtual void InitItems()
    {
    }

    public virtual void SetContent()
    {
    }

    public virtual void Show()
    {
        IsShowing = true;
        Self.visible = true;
        // The component is attached to GRoot before SetContent runs, so content is filled on a
        // component that is already on screen.
        GRoot.inst.AddChild(Self);
        SetContent();
    }

    public virtual void Close()
    {
        // The component stays under GRoot and is only hidden, so the next Show reuses it.
        IsShowing = false;
        Self.visible = false;
    }

    public virtual void Disappear()
    {
    }

    /// <summary>
    /// UI type the layer returns View or Dialog
    /// </summary>
    public virtual string GetPageType()
    {
        return string.Empty;
    }

    public virtual string Esc()
    {
        return string.Empty;
    }

    public virtual void DisableChildrenTouch()
    {
        if (Self != null)
        {
            int ts = Self.numChildren;
            for (int i = 0; i < ts; i++)
            {
                GObject child = Self.GetChildAt(i);
                child.touchable = false;
            }
        }
    }

    public virtual void EnableChildrenTouch()
    {
        if (Self != null)
        {
            int ts = Self.numChildren;
            for (int i = 0; i < ts; i++)
            {
                GObject child = Self.GetChildAt(i);
                child.touchable = true;
            }
        }
    }

    public virtual void LateUpdate()
    {
        // Time keeps adding up even while the page is hidden. With SecondUpdataTime 1 at 60 fps,
        // SecondUpdate fires about once per second, and resetting to 0 drops any overshoot.
        time += Time.deltaTime;
        if(time >= SecondUpdataTime)
        {
            time = 0;
            SecondUpdate();

            if (IsShowing)
            {
                SecondUpdateByShowing();
            }
        }
    }

    public virtual void SecondUpdate()
    {
    }

    public virtual void SecondUpdateByShowing()
    {
    }
}
