/*
 * Receives string-valued calls, converts them to typed values and forwards them to C# event
 * subscribers and to the GameUnityHandler and ServerTime components on the same GameObject.
 * Lifecycle messages arrive as enum names through Handle, while purchase ids and times arrive as
 * decimal strings. The video, skip and interstitial events are one-shot: after firing, each clears
 * its own subscriber list. Loading a level resets the lifecycle, purchase, time and claim
 * subscriptions.
 */
using System;
using UnityEngine;
using jalriNor.Unity.GameObjects;

public class UnityHandler : MonoBehaviour
{
    /// <summary>
    /// Handle parses incoming strings by exact member name, so they must match these members.
    /// </summary>
    public enum Message
    {
        onCreate,
        onStart,
        onResume,
        onPause,
        onStop,
        onDestroy,
        onFullScreenClosed,
    }

    private static UnityHandler sInstance;
    public static UnityHandler Instance
    {
        get
        {
            if (sInstance == null)
            {
                GameObject go = GameObject.Find("UnityHandler");
                UnityHandler instance = go.GetComponentOrNew<UnityHandler>();
                sInstance = instance;
                return instance;
            }
            else
            {
                return sInstance;
            }
        }
    }

    public delegate void OnHandle(Message message);
    public event OnHandle onHandle;

    public delegate void OnPurchaseSuccess(int id);
    public event OnPurchaseSuccess onPurchaseSuccess;

    public delegate void OnGetServerTime(long time);
    public event OnGetServerTime onGetServerTime;

    public delegate void OnClaim(string data);
    public event OnClaim onClaim;

    public delegate void OnVideoClose(string data);
    public event OnVideoClose onVideoClose;

    public delegate void OnInterstitialClose(string data);
    public event OnInterstitialClose onInterstitialClose;

    public delegate void OnVideoSkip(string data);
    public event OnVideoSkip onVideoSkip;

    public delegate void OnResume();
    public event OnResume onResume;

    public virtual void Awake()
    {
        // The first instance to wake becomes the singleton, and later instances leave it
        // unchanged.
        if (sInstance == null || sInstance == this)
        {
            sInstance = this;
        }
    }

    public void OnLevelWasLoaded(int level)
    {
        Clear();
    }

    public void Handle(string message)
    {
        Message m = GetMessage(message);
        if (onHandle != null)
        {
            onHandle(m);
        }

        // onResume fires after onHandle, so ServerTime, which listens through onHandle, has
        // already re-requested the time before onResume subscribers run.
        if (m == Message.onResume)
        {
            if (onResume != null)
            {
                onResume();
            }
        }
    }

    public void PurchaseSuccess(string id)
    {
        if(onPurchaseSuccess != null)
        {
            // int.Parse throws on a non-numeric id, and then GameUnityHandler below is not
            // reached; subscribers run before the reward is applied.
            onPurchaseSuccess(int.Parse(id));
        }

        var gameHandler = GetComponent<GameUnityHandler>();
        if(gameHandler != null)
        {
            gameHandler.OnPurchaseSuccess(int.Parse(id));
        }
    }

    public void PurchaseError(string id)
    {
        var gameHandler = GetComponent<GameUnityHandler>();
        if (gameHandler != null)
        {
            gameHandler.OnPurchaseError(int.Parse(id));
        }
    }

    public void GetServerTime(string time)
    {
        var server = GetComponent<ServerTime>();
        if(server != null)
        {
            // ServerTime is updated before onGetServerTime subscribers run, so they can read the
            // new STime.
            server.OnGetServerTime(long.Parse(time));
        }

        if (onGetServerTime != null)
        {
            onGetServerTime(long.Parse(time));
        }
    }

    public void VideoClosed(string type)
    {
        if (onVideoClose != null)
        {
            onVideoClose(type);
            // Removing the delegate from itself leaves the event null, so each handler runs once
            // per registration. The AD mission count rises only when a handler was registered.
            onVideoClose -= onVideoClose;
            UIManger.Instance.UI<VMission>().AddConut(TaskStatistics.TaskType.AD, 1);
        }
    }

    public void VideoSkipped(string type)
    {
        if (onVideoSkip != null)
        {
            onVideoSkip(type);
            onVideoSkip -= onVideoSkip;
        }
    }

    public void InterstitialClosed(string type)
    {
        if (onInterstitialClose != null)
        {
            onInterstitialClose(type);
            onInterstitialClose -= onInterstitialClose;
        }
    }

    /// <summary>
    /// Drops pending video and skip handlers without invoking them.
    /// </summary>
    public void CLearAllVideoEvent()
    {
        if (onVideoClose != null)
        {
            onVideoClose -= onVideoClose;
        }
        if(onVideoSkip != null)
        {
            onVideoSkip -= onVideoSkip;
        }
    }

    public void CLearAllInterstitialEvent()
    {
        if (onInterstitialClose != null)
        {
            onInterstitialClose -= onInterstitialClose;
        }
    }

    public void Claim(string data)
    {
        if (onClaim != null)
        {
            onClaim(data);
        }
    }

    public void Clear()
    {
        // Only these four events are reset here; video, skip, interstitial and onResume
        // subscribers survive a level load.
        onHandle = null;
        onPurchaseSuccess = null;
        onGetServerTime = null;
        onClaim = null;
    }

    public static Message GetMessage(string message)
    {
        // Enum.Parse throws ArgumentException for a name that is not in Message.
        return (Message)Enum.Parse(typeof(Message), message);
    }
}
