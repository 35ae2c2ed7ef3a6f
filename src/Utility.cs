/*
 * Static helpers: a seeded in-place shuffle, parsing of a wrapped vector string, and an upper-case
 * MD5 hex digest of the Android device ID read through Unity's Java bridge.
 */
using System;
using UnityEngine;
using System.Text;
using System.Security.Cryptography;
using System.Globalization;


public static class Utility {
	public static T[] ShuffleArray<T>(T[] array, int seed) {
		System.Random prng = new System.Random (seed);

		// Fisher–Yates: each slot i takes a random element from i to the end, since Next excludes
		// its upper bound; a given seed always yields the same order, and the input array itself
		// is changed and returned.
		for (int i = 0; i < array.Length - 1; i ++) {
			int randomIndex = prng.Next(i,array.Length);
			T tempItem = array[randomIndex];
			array[randomIndex] = array[i];
			array[i] = tempItem;
		}

		return array;
	}
	
	/// <summary>
	/// Expects a wrapped form such as "(1, 2, 3)". The first and last characters are dropped, and
	/// parsing uses the invariant culture, as the text is written.
	/// </summary>
	public static Vector3 StringToVector3(string Vector3string) {
		// "(1, 2, 3)" becomes parts "1", " 2", " 3", and the leading spaces parse; fewer than
		// three parts, or input under two characters, throws.
		string[] vectorArr = Vector3string.Substring (1, Vector3string.Length - 2).Split (',');
		float x = float.Parse (vectorArr[0], CultureInfo.InvariantCulture);
		float y = float.Parse (vectorArr[1], CultureInfo.InvariantCulture);
		float z = float.Parse (vectorArr[2], CultureInfo.InvariantCulture);
		Vector3 convertedVector = new Vector3 (x, y, z);
		return convertedVector;
	}
	public static string GetAndroidAdMobID()
	{
		AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
		AndroidJavaObject secure = new AndroidJavaObject("android.provider.Settings$Secure");
		// Reads the android_id secure setting through the current activity's content resolver.
		string id = secure.CallStatic<string>("getString", contentResolver, "android_id");
		return Md5Sum(id).ToUpper();
	}
	public static string Md5Sum(string strToEncrypt)
	{
		System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);
		System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);
		string hashString = "";
		for (int i = 0; i < hashBytes.Length; i++)
		{
			// Each byte becomes two lowercase hex digits; padding turns 0x0A into "0a" rather than
			// "a".
			hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}
		return hashString.PadLeft(32, '0');
	}
}
