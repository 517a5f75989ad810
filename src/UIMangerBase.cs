/*
 * Generic singleton manager for pages. Subclasses register pages with AddUI under their type name,
 * and ShowList is a history stack whose last entry is the current page. Showing a View closes
 * every listed page and clears ClashList. Showing a dialog while another dialog on the same layer
 * (not -1) is on top parks it in ClashList, and it is shown when that top dialog closes. Escape
 * calls Back, which follows the page's Esc target or closes the current page; GoBack closes the
 * top page without restoring dialogs and is throttled to one call per half second.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// UI管理器
/// </summary>
public class UIMangerBase<IT> : MonoBehaviour where IT : UIMangerBase<IT>
{
    /// <summary>
    /// Set in Awake from this object's IT component, so it can only be used after Awake.
    /// </summary>
    public static IT Instance;

    /// <summary>
    /// 全部加载的UI
    /// </summary>
    public Dictionary<string, PageBase> AllUIs = new Dictionary<string, PageBase>();

    /// <summary>
    /// 界面历史列表
    /// </summary>
    public List<string> ShowList;

    /// <summary>
    /// Dialogs waiting for a same-layer dialog above them to close, with the newest last.
    /// </summary>
    public List<PageBase> ClashList;

    public void Awake()
    {
        Instance = GetComponent<IT>();
    }

    public string CurrentView
    {
        get
        {
            if (ShowList == null || ShowList.Count == 0)
            {
                return string.Empty;
            }
            return ShowList[ShowList.Count - 1];
        }
    }

    private void Start()
    {
        // Both lists stay null until Start runs; CurrentView, GetLastPage and GoBack treat a null
        // ShowList as empty.
        ShowList = new List<string>();
        ClashList = new List<PageBase>();

        Init();
    }

    public virtual void Init()
    {
    }

    public virtual T UI<T>() where T : PageBase
    {
        // Keys are full type names, so UI<T> finds the page that AddUI<T> registered; a type that
        // was never registered throws KeyNotFoundException.
        return AllUIs[typeof(T).ToString()] as T;
    }

    public virtual void AddUI<T>(string name) where T : PageBase
    {
        // The page becomes a component on this manager's GameObject. Calling AddUI twice for the
        // same type throws on the duplicate dictionary key.
        T ui = gameObject.AddComponent<T>();

        ui.SetComponent(name);
        AllUIs.Add(typeof(T).ToString(), ui);
    }

    public virtual PageBase GetLastPage()
    {
        if (ShowList != null && ShowList.Count > 0)
        {
            return AllUIs[ShowList[ShowList.Count - 1]];
        }
        return null;
    }

    public virtual void Show<T>() where T : PageBase
    {
        Show(typeof(T).ToString());
    }

    public virtual void DelayShow<T>(float time) where T : PageBase
    {
        StartCoroutine(delayShow(time, typeof(T)));
    }

    IEnumerator delayShow(float time, System.Type type)
    {
        yield return new WaitForSeconds(time);
        Show(type.ToString());
    }

    /// <summary>
    /// UI Show，view界面會折叠全部UI，dialog記錄屏蔽UI
    /// </summary>
    public virtual void Show(string name)
    {
        PageBase ui = AllUIs[name];
        if (ui != null)
        {
            if (ui.GetPageType() == "View")
            {
                // A View hides everything: every page in ShowList is closed, but ShowList keeps
                // its entries, so the view is pushed on top of them and Close can later return to
                // them.
                ClashList.Clear();
                for (int i = 0; i < ShowList.Count; i++)
                {
                    AllUIs[ShowList[i]].Close();
                }
            }
            else
            {
                PageBase last = GetLastPage();

                // Example: the top page is a dialog on layer 2 and ui is also on layer 2, so ui is
                // added to ClashList and is neither shown nor pushed.
                if (last != null && last.GetPageType() == "Dialog" && last.Layer == ui.Layer && last.Layer != -1)
                {
                    ClashList.Add(ui);
                    return;
                }

            }

                AllUIs[name].Show();
            ShowList.Add(name);

        }
    }

    /// <summary>
    /// UI Close 需要指明關閉哪個對象
    /// </summary>
    public virtual void Close<T>(bool isRestoreDialog = true) where T : PageBase
    {
        Close(typeof(T).ToString(), isRestoreDialog);
    }

    /// <summary>
    /// UI Close 需要指明關閉哪個對象
    /// </summary>
    public virtual void Close(string name, bool isRestoreDialog = true)
    {
        // Only the top page can be closed; any other name is ignored.
        if (ShowList == null || ShowList[ShowList.Count - 1] != name) return;
        PageBase cp = AllUIs[name];
        ShowList.RemoveAt(ShowList.Count - 1);
        if (cp.GetPageType() == "Dialog")
        {
            cp.Close();
            if(ClashList.Count > 0)
            {
                PageBase last = ClashList[ClashList.Count - 1];
                // Show pushes the queued dialog back onto ShowList and can queue it again if
                // another same-layer dialog is now on top. Only the newest queued dialog is
                // handled per close.
                Show(last.GetType().ToString());
                ClashList.RemoveAt(ClashList.Count - 1);
            }
        }
        else
        {
            cp.Close();
            // Closing a view walks down ShowList to the nearest earlier View and shows it. With
            // isRestoreDialog, every page listed above that view is reopened; otherwise those
            // entries are popped. Example: for [A(View), D1, B(View)], closing B shows A and then
            // D1 when restoring, or leaves [A] when not.
            for (int i = ShowList.Count - 1; i >= 0; i--)
            {
                cp = AllUIs[ShowList[i]];
                if (cp.GetPageType() == "View")
                {
                    cp.Show();
                    if (isRestoreDialog)
                    {
                        for (int j = i + 1; j < ShowList.Count; j++)
                        {
                            cp = AllUIs[ShowList[j]];
                            cp.Show();
                        }
                    }
                    else
                    {
                        int length = ShowList.Count;
                        for (int j = i + 1;j< length; j++)
                        {
                            ShowList.RemoveAt(ShowList.Count - 1);
                        }
                    }
                    break;
                }
            }
        }
    }

    bool lockBack;
    public virtual void GoBack()
    {
        // Keeps at least one page in the history and ignores calls made within 0.5 seconds of the
        // previous one.
        if (ShowList == null || ShowList.Count <= 1|| lockBack) return;
        StartCoroutine(LockBack());
        Close(ShowList[ShowList.Count - 1], false);
    }

    IEnumerator LockBack()
    {
        lockBack = true;
        yield return new WaitForSeconds(0.5f);
        lockBack = false;
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) Back();
    }

    public virtual void Back()
    {
        // Escape does nothing in the ManuallyCut game type or while the top page has BackLock set.
        if (SingletonObj<GameManger>.Instance.CurrentGameType == GameManger.GameType.ManuallyCut) return;
        PageBase now = AllUIs[ShowList[ShowList.Count - 1]];
        if (now.BackLock) return;
        string next = now.Esc();
        // An empty Esc result means close the current page, unless it is the only entry in
        // ShowList.
        if (string.IsNullOrEmpty(next))
        {
            if (ShowList.Count <= 1) return;
            // GetType().ToString() matches the dictionary key because pages are registered under
            // their own type name.
            Close(now.GetType().ToString(), true);
        }
        else
        {
            if (AllUIs.ContainsKey(next))
            {
                PageBase npage = AllUIs[next];
                // For a View target every listed page is closed. The history is cleared in both
                // cases, so afterwards it holds only the target, plus the current page when the
                // target is a dialog.
                if (npage.GetPageType() == "View") ShowList.ForEach(page => AllUIs[page].Close());
                ShowList.Clear();
                if (npage.GetPageType() == "Dialog")
                {
                    ShowList.Add(now.GetType().ToString());
                    Show(next);
                }
                else
                {
                    now.Close();
                    Show(next);
                }
            }
        }
    }
}
