/*
 * Reports storage folder paths: the persistent data and temporary cache folders are read from
 * Unity on every access, while the Android public downloads folder is looked up through Java calls
 * and kept in a static field.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

public static class UnityPath
{
	public static string DocumentPath{ get { return Application.persistentDataPath; } }
	public static string TempPath{ get { return Application.temporaryCachePath; } }
	private static string _PublicDownloadsPath;
	public static string PublicDownloadsPath
	{
		get {
			try
			{
				// The lookup repeats on each get until it yields a non-empty path.
				if (string.IsNullOrEmpty(_PublicDownloadsPath))
				{
					AndroidJavaClass environment = new AndroidJavaClass("android.os.Environment");
					string type = environment.GetStatic<string>("DIRECTORY_DOWNLOADS");
					AndroidJavaObject javaObject = environment.CallStatic<AndroidJavaObject>("getExternalStoragePublicDirectory", new object[] { type });
					_PublicDownloadsPath = javaObject.Call<string>("getPath", new object[] { });
				}
			}
			catch (Exception)
			{

			}	
			// Any exception from the Java calls is swallowed, so this returns null until a lookup
			// succeeds.
			return _PublicDownloadsPath;
		}
	}
}
