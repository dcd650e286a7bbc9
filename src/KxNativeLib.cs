/*
 * Returns a device identifier, and a non-empty one only on Android. It tries the advertising ID
 * through the Java bridge first, then the Settings.Secure android_id, and finally a random
 * 32-digit hex string. That hex string is kept in PlayerPrefs under CUSTOM_ADID, so later runs
 * return the same value. Each lookup swallows any exception, so a failing step just leaves the
 * string empty and hands over to the next.
 */
using System;
using UnityEngine;

public class KxNativeLib {
	public const string CUSTOM_ADID = "custom_adid";

	public KxNativeLib () {
	}

	/// <summary>
	/// On any platform other than Android, the empty string is returned unchanged.
	/// </summary>
	public static string GetAdvertisingID () {
		string adid = string.Empty;

		// get android advertising id
		if (Application.platform == RuntimePlatform.Android) {
			try {
				AndroidJavaClass unityPlayerActivityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
				AndroidJavaObject currentActivity = unityPlayerActivityClass.GetStatic<AndroidJavaObject> ("currentActivity");
				AndroidJavaClass googlePlayClass = new AndroidJavaClass ("com.google.android.gms.ads.identifier.AdvertisingIdClient");
				AndroidJavaObject adInfo = googlePlayClass.CallStatic<AndroidJavaObject> ("getAdvertisingIdInfo", currentActivity);
				adid = adInfo.Call<string> ("getId").ToString ();
			} catch (Exception) {
			}

			// get android android_id
			if (string.IsNullOrEmpty (adid)) {
				try {
					AndroidJavaClass unityPlayerActivityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
					AndroidJavaObject currentActivity = unityPlayerActivityClass.GetStatic<AndroidJavaObject> ("currentActivity");
					AndroidJavaObject cr = currentActivity.Call<AndroidJavaObject> ("getContentResolver");
					AndroidJavaClass secure = new AndroidJavaClass ("android.provider.Settings$Secure");
					adid = secure.CallStatic<string> ("getString", cr, "android_id");
				} catch (Exception) {
				}
			}
			// create own and store in playerprefs
			if (string.IsNullOrEmpty (adid)) {
				adid = CreateCustomAdId ();
			}
		}

		return adid;
	}

	private static string CreateCustomAdId () {
		string adid = string.Empty;
		try {
			adid = PlayerPrefs.GetString (CUSTOM_ADID, string.Empty);
			if (string.IsNullOrEmpty (adid)) {
				// A stored value is reused, so generation only happens when the entry is missing
				// or empty. Each digit is Range(0, 16), which gives 0 to 15, formatted with "X";
				// for example, 10 becomes "A".
				for (int i = 0; i < 32; i++) {
					adid += UnityEngine.Random.Range (0, 16).ToString ("X");
				}
				PlayerPrefs.SetString (CUSTOM_ADID, adid);
			}
		} catch (Exception) {
		}
		return adid;
	}
}
