/*
 * Shows native alerts through a Java object that is looked up once from a class's static Instance
 * field and then cached. The backup-attribute methods do nothing here, and
 * AddSkipBackupAttributeToDocuments always returns false.
 */
using UnityEngine;

public class MNativeManager {
	private static MNativeManager _instance = null;
	public static MNativeManager instance {
		get {
			if (_instance == null) _instance = new MNativeManager();
			return _instance;
		}
	}

	private static AndroidJavaObject _nativeBinder;
	private static AndroidJavaObject nativeBinder {
		get {
			if (_nativeBinder == null) {
				var cls = new AndroidJavaClass("kr.m.NativeBinder");
				_nativeBinder = cls.GetStatic<AndroidJavaObject>("Instance");
			}
			return _nativeBinder;
		}
	}

	public static void ShowAlert (string title, string message, string button) {
		// The alert is skipped silently when the binder lookup yields null.
		if (nativeBinder != null)
			nativeBinder.Call("showAlert", new object[]{ title, message, button });
	}

	public static bool AddSkipBackupAttributeToDocuments ()
	{
		bool bSuccess = false;
		return bSuccess;
	}
	
	public static void AddSkipBackupAttributeToItemAtURL(string url)
	{
	}
}
