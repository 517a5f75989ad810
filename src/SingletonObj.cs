/*
 * Defines two MonoBehaviour singleton bases. SingletonObj creates its instance when needed:
 * Instance looks for a GameObject named "@" plus the type name, creates it if it is absent and
 * adds the component if it is missing. SingletonObject never creates one, so its Instance stays
 * null until an instance has run Awake.
 */
using UnityEngine;

/// <summary>
/// 单例组件,不存在时自动创建
/// </summary>
/// <typeparam name="TInstance"></typeparam>
public class SingletonObj<TInstance> : MonoBehaviour where TInstance : SingletonObj<TInstance>
{
    private static TInstance sInstance;
    public bool IsDontDestroy = false;
    public bool IsDestroyGameObject = false;

    public static TInstance Instance
    {
        get
        {
            if (sInstance == null)
            {
                GameObject o = GameObject.Find("@" + typeof(TInstance).Name);

                if (o == null)
                    o = new GameObject("@" + typeof(TInstance).Name);
                TInstance sInst = o.GetComponent<TInstance>();
                if (sInst == null)
                    sInst = o.AddComponent<TInstance>();
                sInstance = sInst;
                return sInst;
            }
            return sInstance;
        }
    }

    public virtual void Awake()
    {
        // The first instance to wake registers itself, and later duplicates remove either their
        // whole GameObject or just this component.
        if (sInstance == null || sInstance == this)
        {
            sInstance = this as TInstance;
        }
        else
        {
            if (IsDestroyGameObject)
                Destroy(this.gameObject);
            else
                Destroy(this);
        }
        // An instance created by Instance runs Awake inside AddComponent, before these flags can
        // be set, so it keeps the default false.
        if (IsDontDestroy)
            DontDestroyOnLoad(this.gameObject);
    }

}



/// <summary>
/// 单例对象
/// </summary>
/// <typeparam name="TInstance"></typeparam>
public class SingletonObject<TInstance> : MonoBehaviour where TInstance : SingletonObject<TInstance>
{
    private static TInstance sInstance;

    public static TInstance Instance
    {
        get
        {
            return sInstance;
        }
    }

    public virtual void Awake()
    {


        // Later instances neither replace the registered one nor get destroyed.
        if (sInstance == null || sInstance == this)
        {
            sInstance = this as TInstance;
          
        }

    }

}
