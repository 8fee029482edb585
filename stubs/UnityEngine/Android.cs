// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy,
// AndroidJavaRunnable) and the Java side behind it. There is no Java here: each call is logged
// ("Android: ...") and answered as a device does: the constants the scripts read with Android's
// values, the display's size from Screen, ad sizes in pixels at density 1; anything else with
// defaults. runOnUiThread runs at once, and no ad ever loads.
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
		readonly object[] made;

		const string AdSize = "com.google.android.gms.ads.AdSize";
		static readonly Dictionary<string, object> Constants = new Dictionary<string, object>
		{
			{ "android.view.View.GONE", 8 }, { "android.view.View.VISIBLE", 0 },
			{ "android.view.ViewGroup$LayoutParams.MATCH_PARENT", -1 }, { "android.view.ViewGroup$LayoutParams.WRAP_CONTENT", -2 },
			{ AdSize + ".FULL_WIDTH", -1 }, { AdSize + ".AUTO_HEIGHT", -2 },
			{ "android.content.Intent.ACTION_SEND", "android.intent.action.SEND" }, { "android.content.Intent.EXTRA_SUBJECT", "android.intent.extra.SUBJECT" },
			{ "android.content.Intent.EXTRA_TEXT", "android.intent.extra.TEXT" }, { "android.content.Intent.EXTRA_EMAIL", "android.intent.extra.EMAIL" },
		};
		/// <summary>The named ad sizes in dp; a made one has its width and height as arguments (a full
		/// width stays -1, an auto height goes by the screen's height).</summary>
		static readonly Dictionary<string, object[]> AdSizes = new Dictionary<string, object[]>
		{
			{ AdSize + ".BANNER", new object[] { 320, 50 } }, { AdSize + ".LEADERBOARD", new object[] { 728, 90 } },
		};

		internal static void Reset()
		{
			Classes.Clear();
			Classes["by.rallenex.iab.Billing"] = UnpaidBilling;
		}

		static AndroidJavaObject() { Reset(); }

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			made = args;
			if (!(this is AndroidJavaClass)) Answer("<init>", args);
		}

		protected object Answer(string method, object[] args)
		{
			Debug.Log("Android: " + className + "." + method + "(" + string.Join(", ", args.Select(Show)) + ")");
			Func<AndroidJavaObject, string, object[], object> java;
			if (Classes.TryGetValue(className, out java)) return java(this, method, args);
			return Device(method, args);
		}

		object Device(string method, object[] args)
		{
			object constant;
			if (method.StartsWith("get ") && Constants.TryGetValue(className + "." + method.Substring(4), out constant)) return constant;
			if (method == "get widthPixels") return Screen.width;
			if (method == "get heightPixels") return Screen.height;
			object[] dp;
			if (!AdSizes.TryGetValue(className, out dp)) dp = className == AdSize ? made : null;
			if (dp != null && method == "getWidthInPixels") return dp[0];
			if (dp != null && method == "getHeightInPixels")
				return (int)dp[1] != -2 ? dp[1] : Screen.height <= 400 ? 32 : Screen.height <= 720 ? 50 : 90;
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
