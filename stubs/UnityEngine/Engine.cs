// Stand-in for the Unity engine (UnityEngine.dll): the player loop on a simulated clock — Awake, Start,
// Update, coroutines, trigger contacts, end-of-frame destroys and level loads — plus Instantiate,
// which clones a whole object tree. Host (Host.cs) is the side that a real player would not have.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly object NoMethod = new object();
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> toDestroy = new List<Object>();
		internal static List<Component> toAwake = new List<Component>();
		internal static int building, buildingAsset;
		internal static string levelToLoad;
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		internal static void Reset()
		{
			foreach (var go in objects.Where(go => go.transform.parent == null).ToList()) DestroyNow(go);
			objects.Clear(); coroutines.Clear(); toDestroy.Clear(); toAwake.Clear();
			building = buildingAsset = 0;
			levelToLoad = null;
		}

		internal static void Register(GameObject go)
		{
			go.isAsset = buildingAsset > 0;
			if (!go.isAsset) objects.Add(go);
		}

		internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(go => !go.destroyed).ToList(); }

		/// <summary>While a scene, a prefab or a clone is being built, Awake waits until it is whole.</summary>
		internal static void Build(Action build)
		{
			building++;
			try { build(); }
			finally { building--; }
			if (building > 0) return;
			var pending = toAwake.ToList();
			toAwake.Clear();
			foreach (var c in pending) Awake(c);
		}

		internal static void Added(Component c)
		{
			if (building > 0) toAwake.Add(c);
			else Awake(c);
		}

		static void Awake(Component c)
		{
			if (c.awoken || c.destroyed || c.gameObject.isAsset || !c.gameObject.activeInHierarchy) return;
			c.awoken = true;
			// Only Awake is sent here. Unity follows it with OnEnable, and sends OnDisable before
			// OnDestroy, and this engine calls neither.
			if (c is MonoBehaviour) Call(c, "Awake");
		}

		internal static void AwakeTree(GameObject go)
		{
			if (building > 0) { toAwake.AddRange(go.components); }
			else foreach (var c in go.components.ToList()) Awake(c);
			foreach (var child in go.transform.children.ToList()) AwakeTree(child.gameObject);
		}

		/// <summary>Calls a message method by name, private ones and those of base classes too.</summary>
		internal static object Call(Component c, string name, params object[] args)
		{
			MethodInfo m;
			string key = c.GetType().FullName + "." + name;
			lock (methods)
			{
				if (!methods.TryGetValue(key, out m))
				{
					for (Type t = c.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
						m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
							.FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length <= args.Length);
					methods[key] = m;
				}
			}
			if (m == null) return NoMethod;
			try
			{
				return m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(c.GetType().Name + "." + name + ": " + e.InnerException);
				return null;
			}
		}

		internal static void Destroy(Object obj)
		{
			if (!ReferenceEquals(obj, null) && !toDestroy.Contains(obj)) toDestroy.Add(obj);
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			var go = obj as GameObject;
			var c = obj as Component;
			if (go != null)
			{
				foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
				foreach (var comp in go.components.ToList()) DestroyNow(comp);
				go.transform.SetParent(null);
				objects.Remove(go);
			}
			else if (c != null)
			{
				if (c is MonoBehaviour && c.awoken) Call(c, "OnDestroy");
				c.gameObject.components.Remove(c);
			}
			obj.destroyed = true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine, frame = Time.frameCount };
			Step(co);
			if (!co.done) coroutines.Add(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (var co in coroutines.Where(co => co.owner == owner && (routine == null || co.routine == routine)).ToList())
			{
				co.done = true;
				coroutines.Remove(co);
			}
		}

		static void Step(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e)
			{
				Debug.LogError("Coroutine of " + co.owner.GetType().Name + ": " + e);
				more = false;
			}
			if (!more) { co.done = true; return; }
			var wait = co.routine.Current;
			var seconds = wait as WaitForSeconds;
			co.wait = seconds != null ? (object)(Time.time + seconds.seconds) : wait;
			co.frame = Time.frameCount;
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			if (co.wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || co.frame >= Time.frameCount) return false;
			if (co.wait is float) return Time.time >= (float)co.wait;
			var inner = co.wait as Coroutine;
			return inner == null || inner.done;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var co in coroutines.ToList())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; }
				else if (Ready(co, endOfFrame)) Step(co);
				if (co.done) coroutines.Remove(co);
			}
		}

		static List<MonoBehaviour> Behaviours()
		{
			return LiveObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>())
				.Where(b => !b.destroyed && b.awoken).ToList();
		}

		internal static void Broadcast(string message, params object[] args)
		{
			foreach (var b in Behaviours()) Call(b, message, args);
		}

		internal static void Frame()
		{
			Time.Advance();
			Triggers();
			foreach (var b in Behaviours().Where(b => !b.started && b.enabled))
			{
				b.started = true;
				var routine = Call(b, "Start") as IEnumerator;
				if (routine != null) b.StartCoroutine(routine);
			}
			foreach (var b in Behaviours().Where(b => b.started && b.enabled))
				if (!b.destroyed && b.enabled) Call(b, "Update");
			RunCoroutines(false);
			RunCoroutines(true);
			while (toDestroy.Count > 0)
			{
				var pending = toDestroy.ToList();
				toDestroy.Clear();
				foreach (var obj in pending) DestroyNow(obj);
			}
			if (levelToLoad != null) LoadLevel();
		}

		/// <summary>OnTriggerStay both ways for each trigger collider whose world bounds meet another's.</summary>
		static void Triggers()
		{
			// Only OnTriggerStay is sent, from overlapping world bounds. Unity also sends
			// OnTriggerEnter and OnTriggerExit, and needs a Rigidbody on one of the two colliders.
			var colliders = LiveObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Collider>()).Where(c => c.enabled).ToList();
			foreach (var trigger in colliders.Where(c => c.isTrigger))
				foreach (var other in colliders.Where(c => c != trigger && c.bounds.Intersects(trigger.bounds)))
				{
					foreach (var b in trigger.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(b, "OnTriggerStay", other);
					foreach (var b in other.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(b, "OnTriggerStay", trigger);
				}
		}

		static void LoadLevel()
		{
			string name = levelToLoad;
			levelToLoad = null;
			foreach (var go in LiveObjects().Where(go => go.transform.parent == null && !go.keep)) DestroyNow(go);
			var survivors = Behaviours();
			Application.loadedLevelName = name;
			Application.loadedLevel = Host.SceneIndex(name);
			Time.levelLoadTime = Time.time;
			Debug.Log("Scene loaded: " + name);
			Host.BuildScene(name);
			foreach (var b in survivors.Where(b => !b.destroyed)) Call(b, "OnLevelWasLoaded", Application.loadedLevel);
		}

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			var comp = original as Component;
			var source = comp != null ? comp.gameObject : (GameObject)original;
			var map = new Dictionary<Object, Object>();
			GameObject clone = null;
			Build(() =>
			{
				clone = CloneTree(source, map);
				clone.name = source.name + "(Clone)";
				if (position.HasValue) clone.transform.position = position.Value;
				if (rotation.HasValue) clone.transform.rotation = rotation.Value;
				foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform))) CopyFields(pair.Key, pair.Value, map);
			});
			return comp != null ? map[comp] : clone;
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name) { tag = source.tag };
			go.SetActive(source.activeSelf);
			var t = go.transform;
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			map[source] = go;
			map[source.transform] = t;
			foreach (var c in source.components.Where(c => !(c is Transform)))
			{
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				toAwake.Add(copy);
				map[c] = copy;
			}
			foreach (var child in source.transform.children)
				CloneTree(child.gameObject, map).transform.SetParent(t);
			return go;
		}

		/// <summary>Copies what Unity serialises: public and [SerializeField] fields, but no delegates;
		/// references into the cloned tree are pointed at the clones.</summary>
		static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
		{
			for (Type type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					// A List or a serialisable class is shared with the original here, where
					// Unity's clone gets its own copy. Only arrays are copied, element by element.
					f.SetValue(target, MapValue(f.GetValue(source), map));
				}
		}

		static object MapValue(object value, Dictionary<Object, Object> map)
		{
			var obj = value as Object;
			if (obj != null) return map.ContainsKey(obj) ? map[obj] : obj;
			var array = value as Array;
			if (array != null)
			{
				var copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(MapValue(copy.GetValue(i), map), i);
				return copy;
			}
			return value;
		}
	}
}
