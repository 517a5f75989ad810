// Stand-in for the Android device that the game's DoodlePlatform calls: every activity method it
// names exists. Video and interstitial ads are always ready; shown, one ends a moment later with
// VideoClosed or InterstitialClosed sent to "UnityHandler", as a watched ad does (the back key
// while it shows skips a video: VideoSkipped). Billing is ready but refuses every purchase and
// subscription (PurchaseError) and no subscription is active, unless a test switches it to paid.
// fetchServerTimeSec answers GetServerTime with this machine's clock. Banner, vibration, splash,
// rate, notifications and the like do nothing.
using System;
using UnityEngine;

namespace Android
{
    public class UnityPlayerActivity
    {
        const float AdLength = 1f;
        static UnityPlayerActivity current;
        /// <summary>Billing answers paid; only test code sets it.</summary>
        internal static bool Paid;
        string showing;
        bool subscribed;

        static UnityPlayerActivity()
        {
            PlayerLoop.Resetting += () => current = null;
        }

        public static UnityPlayerActivity Current => current ?? (current = new UnityPlayerActivity());

        static void Send(string method, string arg) => PlayerLoop.SendMessage("UnityHandler", method, arg);

        void ShowAd(string kind, string closed)
        {
            showing = kind;
            PlayerLoop.Schedule(AdLength, () =>
            {
                if (showing != kind) return;
                showing = null;
                Send(closed, "");
            });
        }

        /// <summary>The back key while a video shows skips it; it returns whether the device took the key.</summary>
        public static bool BackPressed()
        {
            if (current == null || current.showing == null) return false;
            if (current.showing == "video") Send("VideoSkipped", "");
            current.showing = null;
            return true;
        }

        public void showVideoAds() => ShowAd("video", "VideoClosed");
        public void showInterstitial() => ShowAd("interstitial", "InterstitialClosed");
        public bool isVideoAdsReady() => true;
        public bool hasInterstitialAdsReady() => true;
        public bool isGoogleBillingReady() => true;
        public void purchase(int id) => Send(Paid ? "PurchaseSuccess" : "PurchaseError", id.ToString());
        public void purchaseSub(int id)
        {
            subscribed = Paid;
            Send(Paid ? "PurchaseSuccess" : "PurchaseError", Paid ? "100" : id.ToString());
        }
        public int GetSubActive() => subscribed ? 1 : 0;
        public void QueryPurchasesInApp() { }
        public void fetchServerTimeSec() => Send("GetServerTime", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
        public void ShowBanner() { }
        public void CloseBanner() { }
        public void vibrate(int level) { }
        public void EnableInput(bool touchable) { }
        public void HideSplash() { }
        public void liaolihoushi() { }
        public bool isNetworkOk() => true;
        public string getUuid() => "local-device";
        public string getStorageRoot() => Application.persistentDataPath;
        public void rate() { }
        public void setNotifiSwitch(bool status) { }
        public void moreGames() { }
        public void clearNotification() { }
        public void showQuests() { }
        public void updateQuest(string eventId, int increment) { }
        public void showTotast(string message) => Debug.Log("Toast: " + message);
    }
}
