/*
 * Keeps a local clock seeded from a server timestamp, in seconds since 1970, and advances it with
 * frame time. Awake subscribes to the UnityHandler on the same GameObject and requests the time.
 * The reply arrives through OnGetServerTime, and until it does, Update retries every five seconds.
 * A resume message clears IsGetTime and requests the time again.
 */
using UnityEngine;
using System;

public class ServerTime : MonoBehaviour
{
    private static ServerTime sInstance;

    public System.DateTime STime;
    private System.DateTime initDate;
    public bool IsGetTime = false;
    public UnityHandler hander;

    public static ServerTime Instance
    {
        get
        {
            if (sInstance == null)
            {
                GameObject go = GameObject.Find("UnityHandler");
                ServerTime instance = go.GetComponent<ServerTime>();
                sInstance = instance;
                return instance;
            }
            else
            {
                return sInstance;
            }
        }
    }
    public delegate void OnRefreshTime(System.DateTime time);
    public event OnRefreshTime OnRefreshServerTime;

    public void Awake()
    {
        initDate = new System.DateTime(1970, 1, 1);
        hander = GetComponent<UnityHandler>();
        hander.onHandle += OnMessange;
        PullServerTime();
    }


    void OnMessange(UnityHandler.Message message)
    {
        if (message == UnityHandler.Message.onResume)
        {
            OnResume();
        }
    }

    public void PullServerTime()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            // In the Windows editor the reply is produced locally as whole seconds since the Unix
            // epoch, taken from the UTC clock.
            OnGetServerTime((long)(new TimeSpan(DateTime.UtcNow.Ticks - initDate.Ticks).TotalSeconds));
        }
        else
        {
            DoodlePlatform.GetTime();
        }
    }

    public void OnGetServerTime(long time)
    {
        // The epoch offset is converted to local time, so STime and OnRefreshServerTime
        // subscribers see local time.
        STime = initDate.AddSeconds(time).ToLocalTime();
        IsGetTime = true;
        if (OnRefreshServerTime != null)
            OnRefreshServerTime(STime);
    }

    private float seconds;
    public void Update()
    {
        if(IsGetTime)
        {
            seconds += Time.deltaTime;
            // Time is added in steps of at least one second. For example, frames of 0.4, 0.4 and
            // 0.3 seconds advance STime by 1.1 at once.
            if (seconds >= 1)
            {
                STime = STime.AddSeconds(seconds);
                seconds = 0;
            }
        }
        else
        {
            seconds += Time.deltaTime;
            if (seconds >= 5)
            {
                PullServerTime();
                seconds = 0;
            }
        }
    }

    public void OnResume()
    {
        IsGetTime = false;
        PullServerTime();
    }


}
