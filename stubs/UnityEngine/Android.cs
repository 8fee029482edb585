// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy,
// AndroidJavaRunnable) and the Java side behind it. There is no Java here: each call is logged
// ("Android: ...") and answered with defaults, runOnUiThread runs at once, and no ad ever loads.
// The billing class that AKAppStore names answers as a store does for a buyer who has not paid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	/// <summary>An interface implemented in C#; the Java side calls its methods by name.</summary>
	public class AndroidJavaProxy
	{
		public readonly string javaInterface;
		public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }

		public virtual object Invoke(string methodName, params object[] args)
		{
			var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return m == null ? null : m.Invoke(this, args);
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		/// <summary>What a Java class does beyond logging: (object, method, arguments) to the answer.</summary>
		public static readonly Dictionary<string, Func<AndroidJavaObject, string, object[], object>> Classes = new Dictionary<string, Func<AndroidJavaObject, string, object[], object>>();
		public readonly string className;

		internal static void Reset()
		{
			Classes.Clear();
			Classes["by.rallenex.iab.Billing"] = UnpaidBilling;
		}

		static AndroidJavaObject() { Reset(); }

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			if (!(this is AndroidJavaClass)) Answer("<init>", args);
		}

		protected object Answer(string method, object[] args)
		{
			Debug.Log("Android: " + className + "." + method + "(" + string.Join(", ", args.Select(Show)) + ")");
			Func<AndroidJavaObject, string, object[], object> java;
			if (Classes.TryGetValue(className, out java)) return java(this, method, args);
			if (method == "runOnUiThread") ((AndroidJavaRunnable)args[0])();
			return null;
		}

		static string Show(object a)
		{
			if (a == null) return "null";
			var array = a as Array;
			if (array != null) return "[" + string.Join(", ", array.Cast<object>().Select(Show)) + "]";
			var proxy = a as AndroidJavaProxy;
			if (proxy != null) return proxy.javaInterface;
			var obj = a as AndroidJavaObject;
			return obj != null ? obj.className : a.ToString();
		}

		/// <summary>Defaults: an object for an object, else the type's default.</summary>
		protected T Result<T>(string name, object answer)
		{
			if (answer is T) return (T)answer;
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaClass(name);
			return default(T);
		}

		public void Call(string method, params object[] args) { Answer(method, args); }
		public T Call<T>(string method, params object[] args) { return Result<T>(className + "." + method + "()", Answer(method, args)); }
		public T Get<T>(string field) { return Result<T>(className + "." + field, Answer("get " + field, new object[0])); }
		public T GetStatic<T>(string field) { return Result<T>(className + "." + field, Answer("get " + field, new object[0])); }
		public void CallStatic(string method, params object[] args) { Answer(method, args); }
		public T CallStatic<T>(string method, params object[] args) { return Result<T>(className + "." + method + "()", Answer(method, args)); }
		public void Dispose() { }

		/// <summary>The store knows each asked product and finds none of them paid for.</summary>
		static object UnpaidBilling(AndroidJavaObject billing, string method, object[] args)
		{
			if (method == "Init")
			{
				var products = ((string[])args[2]).ToDictionary(id => id, id => new Dictionary<string, string> { { "title", id }, { "isPurchsed", "false" } });
				((AndroidJavaProxy)args[1]).Invoke("OnPurchasesListRecieved", JsonSerializer.Serialize(products));
			}
			else if (method == "Purchase")
				((AndroidJavaProxy)args[1]).Invoke("OnAborted", "Billing unavailable: no payment was made");
			else if (method == "RestoreCompleteProducts")
				((AndroidJavaProxy)args[1]).Invoke("OnPurchasesListRecieved", "[]");
			return null;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
