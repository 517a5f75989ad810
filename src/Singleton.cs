/*
 * Provides one lazily created shared instance per type T, built with new T() the first time
 * Instance is read; the lock stops two concurrent first reads from creating two instances.
 */
using UnityEngine;

// 普通单例对象
public class Singleton<T> where T : new()
{
    private static readonly object _lock = new object();
    private static T _instance = default(T);

    public static T Instance
    {
        get
        {
            lock (_lock)
            {
                if (_instance != null)
                    return _instance;

                T tmp = default(T);
                if (tmp != null)
                {
                    _instance = tmp;
                }
                else
                {
                    _instance = new T();
                }
                return _instance;
            }
        }
    }
}
