// Stand-in for Android itself (the parts the scripts reach through AndroidJavaClass): storage folders and logcat.
using System.Collections.Generic;
using System.IO;

namespace android.os
{
	public class Environment
	{
		public static string DIRECTORY_DOWNLOADS = "Download";
		// The device's shared storage: a folder on this machine.
		public static string ExternalStorage = Path.Combine(Path.GetTempPath(), "android-sdcard");

		public static java.io.File getExternalStoragePublicDirectory(string type)
		{
			return new java.io.File(Directory.CreateDirectory(Path.Combine(ExternalStorage, type)).FullName);
		}
	}
}

namespace java.io
{
	public class File
	{
		readonly string path;
		public File(string path) { this.path = path; }
		public string getPath() { return path; }
	}
}

namespace android.util
{
	// logcat: every line the Java side logs is kept here and printed.
	public static class Log
	{
		public static readonly List<string> Lines = new List<string>();

		public static void i(string tag, string msg)
		{
			Lines.Add(tag + ": " + msg);
			System.Console.WriteLine(tag + ": " + msg);
		}
	}
}
