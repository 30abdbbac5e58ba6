// Stand-in for the Unity engine (UnityEngine.dll): the Java bridge. A Java class "a.b.C" is the C# type a.b.C of the
// Java-side stand-ins (stubs/Android), reached by reflection; off Android it throws, as on a desktop.
using System;
using System.Reflection;

namespace UnityEngine
{
	public partial class AndroidJavaObject : IDisposable
	{
		internal Type type;
		internal object instance;

		internal AndroidJavaObject() { }

		internal static Type FindClass(string className)
		{
			if (Application.platform != RuntimePlatform.Android)
				throw new Exception("JNI: Unable to find class " + className + " (not running on Android)");
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(className);
				if (t != null) return t;
			}
			throw new Exception("java.lang.ClassNotFoundException: " + className);
		}

		private object Run(string methodName, bool isStatic, object[] args)
		{
			args = args ?? new object[0];
			BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			// Takes the first public method whose name and argument count match; Unity resolves a
			// JNI signature from the argument types instead.
			foreach (MethodInfo m in type.GetMethods(flags))
				if (m.Name == methodName && m.GetParameters().Length == args.Length)
				{
					try { return m.Invoke(isStatic ? null : instance, args); }
					catch (TargetInvocationException e) { throw e.InnerException; }
				}
			throw new Exception("java.lang.NoSuchMethodError: " + type.FullName + "." + methodName);
		}

		private static T Convert<T>(object value)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
				return value == null ? default(T) : (T)(object)new AndroidJavaObject { type = value.GetType(), instance = value };
			return value == null ? default(T) : (T)System.Convert.ChangeType(value, typeof(T));
		}

		public void Call(string methodName, params object[] args) { Run(methodName, false, args); }
		public T Call<T>(string methodName, params object[] args) { return Convert<T>(Run(methodName, false, args)); }
		public void CallStatic(string methodName, params object[] args) { Run(methodName, true, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return Convert<T>(Run(methodName, true, args)); }
		public T GetStatic<T>(string fieldName)
		{
			FieldInfo f = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
			if (f != null) return Convert<T>(f.GetValue(null));
			throw new Exception("java.lang.NoSuchFieldError: " + type.FullName + "." + fieldName);
		}
		/// <summary>
		/// Empty here; Unity's Dispose releases the Java reference the object holds.
		/// </summary>
		public void Dispose() { }
	}

	public partial class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { type = FindClass(className); }
	}
}
