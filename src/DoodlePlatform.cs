/*
 * Each static method reaches the running Android activity through Unity's UnityPlayer class and
 * invokes a Java method on it by name, passing its C# arguments in order. Every native call sits
 * in a try block, and any exception is passed to Logger.D instead of reaching the caller. Methods
 * that return a value then fall back to a fixed result. Several queries skip the native call in
 * the Windows editor and return a fixed answer there. No state is kept between calls: each one
 * builds a fresh AndroidJavaClass and looks up the activity again.
 */
using System;
using UnityEngine;
using Logger = jalriNor.Devs.Logger;

public class DoodlePlatform
{
	/// <summary>
	/// Position codes: the landscape values are 1 to 3 and the portrait values are 11 and 12. They
	/// are public static and not readonly, so any code can reassign them.
	/// </summary>
	public static int LAND_BOTTOM = 1;

	public static int LAND_BOTTOM_LEFT = 2;

	public static int LAND_TOP_RIGHT = 3;

	public static int PORT_BOTTOM = 11;

	public static int PORT_TOP = 12;

	public static void ShowBanner()
	{
		try
		{
			// currentActivity is the static field UnityPlayer holds for the running activity. The
			// Java method is matched by name and arguments, so the activity must declare a
			// no-argument ShowBanner. If it does not, the call throws and lands in the catch
			// block.
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call("ShowBanner", new object[0]);
		}
		catch (Exception ex)
		{
			// The failure is logged and swallowed, so a missing method or a non-Android run simply
			// shows no banner.
			Logger.D(ex);
		}
	}

	public static void CloseBanner()
	{
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call("CloseBanner", new object[0]);
		}
		catch (Exception ex)
		{
			Logger.D(ex);
		}
	}

	public static void ShowAds()
	{
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call("showInterstitial", new object[0]);
		}
		catch (Exception ex)
		{
			Logger.D(ex);
		}
	}

	public static void ShowVideoAds()
	{
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call("showVideoAds", new object[0]);
		}
		catch (Exception ex)
		{
			Logger.D(ex);
		}
	}

	public static bool IsVideoAdsReady()
	{
		// Only the Windows editor is checked. Other desktop editors still try the native call,
		// fail, and return false.
		bool result;
		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			result = true;
		}
		else
		{
			try
			{
				AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				// A successful call returns straight from the try block. The code below runs only
				// after an exception has been caught.
				return androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call<bool>("isVideoAdsReady", new object[0]);
			}
			catch (Exception ex)
			{
				Logger.D(ex);
			}
			result = false;
		}
		return result;
	}

	public static bool IsInterstitialAdsReady()
	{
		// Unlike IsVideoAdsReady, the Windows editor answer here is false, so interstitials always
		// look unavailable in that editor.
		bool result;
		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			result = false;
		}
		else
		{
			try
			{
				AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				return androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call<bool>("hasInterstitialAdsReady", new object[0]);
			}
			catch (Exception ex)
			{
				Logger.D(ex);
			}
			result = false;
		}
		return result;
	}

	public static bool IsBilingReady()
	{
		// In the Windows editor billing reports ready. On a device it reflects
		// isGoogleBillingReady, and any failure gives false.
		bool flag = Application.platform == RuntimePlatform.WindowsEditor;
		bool flag2;
		if (flag)
		{
			flag2 = true;
		}
		else
		{
			try
			{
				AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				return androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call<bool>("isGoogleBillingReady", new object[0]);
			}
			catch (Exception ex)
			{
				Logger.D(ex);
			}
			flag2 = false;
		}
		return flag2;
	}

	public static void QueryPurchasesInApp()
	{
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call("QueryPurchasesInApp", new object[0]);
		}
		catch (Exception ex)
		{
			Logger.D(ex);
		}
	}

	/// <summary>
	/// There are three possible results: 1 in the Windows editor, -1 when the native call fails,
	/// and otherwise whatever the Java GetSubActive returns.
	/// </summary>
	public static int GetSubActive()
	{
		bool flag = Application.platform == RuntimePlatform.WindowsEditor;
		int result;
		if (flag)
		{
			result = 1;
		}
		else
		{
			try
			{
				AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				return androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call<int>("GetSubActive", new object[0]);
			}
			catch (Exception ex)
			{
				Logger.D(ex);
			}
			result = -1;
		}
		return result;
	}

	public static void Purchase(int id)
	{
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			// The int id is boxed into the argument array and arrives as a Java int, so the Java
			// purchase method must take a single int.
			androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call("purchase", new object[]
			{
				id
			});
		}
		catch (Exception ex)
		{
			Logger.D(ex);
		}
	}

	public static void Vibrate(int lv)
	{
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			// The lv value is forwarded unchanged, and no range check is made on this side.
			androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call("vibrate", new object[]
			{
				lv
			});
		}
		catch (Exception ex)
		{
			Logger.D(ex);
		}
	}

	public static void PurchaseSub(int id)
	{
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call("purchaseSub", new object[]
			{
				id
			});
		}
		catch (Exception ex)
		{
			Logger.D(ex);
		}
	}

	public static void SetTouchable(bool touchable)
	{
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			// The C# name differs from the Java method, EnableInput. The bool arrives as a Java
			// boolean.
			androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call("EnableInput", new object[]
			{
				touchable
			});
		}
		catch (Exception ex)
		{
			Logger.D(ex);
		}
	}

	public static void HideLoading()
	{
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call("HideSplash", new object[0]);
		}
		catch (Exception ex)
		{
			Logger.D(ex);
		}
	}

	public static void Quit()
	{
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			// This calls the activity method named "liaolihoushi". Quit does nothing else on the
			// C# side.
			androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call("liaolihoushi", new object[0]);
		}
		catch (Exception ex)
		{
			Logger.D(ex);
		}
	}

	public static bool IsNetworkOk()
	{
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			// There is no editor check here, so in the editor this call throws and falls through
			// to the fallback below.
			return androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call<bool>("isNetworkOk", new object[0]);
		}
		catch (Exception ex)
		{
			Logger.D(ex);
		}
		// On failure the network is reported as available, so callers cannot tell a failed query
		// from a working connection.
		return true;
	}

	public static string GetUuid()
	{
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			return androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call<string>("getUuid", new object[0]);
		}
		catch (Exception ex)
		{
			Logger.D(ex);
		}
		// Every run where the call fails gets the same id, "Test", so ids from such runs cannot be
		// told apart.
		return "Test";
	}

	public static string GetStorageRoot()
	{
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			return androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call<string>("getStorageRoot", new object[0]);
		}
		catch (Exception ex)
		{
			Logger.D(ex);
		}
		// An empty string signals failure. Callers that build file paths from it should check for
		// it first.
		return string.Empty;
	}

	public static bool IsTestA()
	{
		// This always returns true, on every platform, without calling into Java.
		return true;
	}

	public static void Rate()
	{
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call("rate", new object[0]);
		}
		catch (Exception ex)
		{
			Logger.D(ex);
		}
	}

	public static void SetNoti(bool status)
	{
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call("setNotifiSwitch", new object[]
			{
				status
			});
		}
		catch (Exception ex)
		{
			Logger.D(ex);
		}
	}

	public static void MoreGames()
	{
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call("moreGames", new object[0]);
		}
		catch (Exception ex)
		{
			Logger.D(ex);
		}
	}

	public static void GetTime()
	{
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			// The method returns void. It only asks the Java side to run fetchServerTimeSec and
			// gives no time back to its caller.
			androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call("fetchServerTimeSec", new object[0]);
		}
		catch (Exception ex)
		{
			Logger.D(ex);
		}
	}

	public static void ClearNotification()
	{
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call("clearNotification", new object[0]);
		}
		catch (Exception ex)
		{
			Logger.D(ex);
		}
	}

	public static void ShowQuests()
	{
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call("showQuests", new object[0]);
		}
		catch (Exception ex)
		{
			Logger.D(ex);
		}
	}

	public static void UpdateQuest(string eventId, int incr)
	{
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			// The arguments go in the order (String, int), and the Java updateQuest signature must
			// match that order.
			androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call("updateQuest", new object[]
			{
				eventId,
				incr
			});
		}
		catch (Exception ex)
		{
			Logger.D(ex);
		}
	}

	public static void showTotast(string message)
	{
		try
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			// The message string is passed as a Java String to the activity method spelled
			// showTotast.
			androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Call("showTotast", new object[]
			{
				message
			});
		}
		catch (Exception ex)
		{
			Logger.D(ex);
		}
	}
}
