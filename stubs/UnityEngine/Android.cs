// Stand-in for Unity's Java bridge (AndroidJavaClass, AndroidJavaObject, AndroidJNI): there is no Java VM here, so calls do nothing and return defaults; replaces UnityEngine's Android bridge.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }

		public void Call(string methodName, params object[] args) { }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
		public void CallStatic(string methodName, params object[] args) { }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
		public FieldType Get<FieldType>(string fieldName) { return default(FieldType); }
		public FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public sealed class AndroidJNI
	{
		public static IntPtr NewStringUTF(string bytes) { return IntPtr.Zero; }
		public static IntPtr ToByteArray(byte[] array) { return IntPtr.Zero; }
	}
}
