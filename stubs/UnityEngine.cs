// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, AOT) and the Android device, which
// can't be had here. A plain scene in Unity's order: Awake then OnEnable when a component is added,
// Start before its first frame, coroutines stepped each frame. PlayerPrefs are kept in a file in the
// working folder, WWW is a real .NET download, JsonUtility hands on to Newtonsoft.Json. The host runs
// frames with Engine.Frame and marks the packages that the Android device has installed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Engine
	{
		public static readonly HashSet<string> installedPackages = new HashSet<string>();
		internal static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

		public static bool Busy { get { return coroutines.Count > 0; } }

		// One frame: Start for the components not started yet, then each coroutine that was waiting.
		public static void Frame()
		{
			List<Coroutine> waiting = coroutines.ToList();
			List<MonoBehaviour> starting = toStart.ToList();
			toStart.Clear();
			starting.ForEach(b => b.Send("Start"));
			foreach (Coroutine c in waiting)
				c.Step();
		}
	}

	public class Object
	{
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object o) { return o != null && !o.destroyed; }

		// The host has one scene that is never unloaded.
		public static void DontDestroyOnLoad(Object target) { }

		public static void DestroyImmediate(Object obj)
		{
			obj.destroyed = true;
			GameObject g = obj as GameObject;
			if (g != null)
				g.components.ForEach(c => c.destroyed = true);
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public Transform transform { get; private set; }
		public bool activeSelf { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			activeSelf = true;
			transform = AddComponent<Transform>();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			c.name = name;
			components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null) {
				b.Send("Awake");
				if (!destroyed) {
					b.Send("OnEnable");
					Engine.toStart.Add(b);
				}
			}
			return c;
		}

		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

		public void SetActive(bool value) { activeSelf = value; }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
	}

	public class Transform : Component
	{
		readonly List<Transform> children = new List<Transform>();

		public void SetParent(Transform parent) { parent.children.Add(this); }

		// This transform's components and every descendant's; every caller asks for inactive ones too.
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			return gameObject.components.OfType<T>().Concat(children.SelectMany(t => t.GetComponentsInChildren<T>(includeInactive))).ToArray();
		}
	}

	public class MonoBehaviour : Component
	{
		bool isEnabled = true;

		public bool enabled {
			get { return isEnabled; }
			set {
				if (isEnabled != value) {
					isEnabled = value;
					Send(value ? "OnEnable" : "OnDisable");
				}
			}
		}

		internal void Send(string message)
		{
			MethodInfo m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null)
				m.Invoke(this, null);
		}

		// Runs the routine at once up to its first yield.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			c.Step();
			return c;
		}

		public void StopAllCoroutines()
		{
			Engine.coroutines.Where(c => c.owner == this).ToList().ForEach(c => c.Stop());
		}
	}

	public class Coroutine
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
		Coroutine waitFor;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			routines.Push(routine);
			Engine.coroutines.Add(this);
		}

		// A yielded IEnumerator runs nested, a yielded Coroutine is waited for, anything else
		// (null, a WWW) resumes on the next frame. An exception is logged and ends the coroutine.
		internal void Step()
		{
			try {
				while (!done && (waitFor == null || waitFor.done)) {
					waitFor = null;
					if (routines.Count == 0) {
						Stop();
					} else if (!routines.Peek().MoveNext()) {
						routines.Pop();
					} else if (routines.Peek().Current is IEnumerator) {
						routines.Push((IEnumerator)routines.Peek().Current);
					} else if (routines.Peek().Current is Coroutine) {
						waitFor = (Coroutine)routines.Peek().Current;
					} else {
						return;
					}
				}
			} catch (Exception e) {
				Debug.Log(e);
				Stop();
			}
		}

		internal void Stop()
		{
			done = true;
			Engine.coroutines.Remove(this);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Application
	{
		public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL: " + url); }
	}

	public static class PlayerPrefs
	{
		const string FILE = "PlayerPrefs.json";
		static Dictionary<string, string> prefs;

		static Dictionary<string, string> Prefs {
			get {
				if (prefs == null)
					prefs = File.Exists(FILE) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FILE)) : new Dictionary<string, string>();
				return prefs;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int value;
			return Prefs.ContainsKey(key) && int.TryParse(Prefs[key], out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value) { Prefs[key] = value.ToString(); }

		public static string GetString(string key, string defaultValue = "")
		{
			string value;
			return Prefs.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value) { Prefs[key] = value; }

		public static void Save() { File.WriteAllText(FILE, JsonConvert.SerializeObject(Prefs)); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		// From Resources/ beside the built program, by name without its extension.
		public static T Load<T>(string path) where T : TextAsset, new()
		{
			string file = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".*").FirstOrDefault();
			return file == null ? null : new T { text = File.ReadAllText(file) };
		}
	}

	public class Texture : Object { }

	public class Texture2D : Texture { }

	// Downloads at once, so a coroutine that yields it finds it done on the next frame.
	public class WWW
	{
		static readonly HttpClient client = new HttpClient();
		public string text = string.Empty;
		public string error;
		public Texture2D texture;

		public WWW(string url)
		{
			try {
				Uri uri = new Uri(url);
				byte[] bytes = uri.IsFile ? File.ReadAllBytes(uri.LocalPath) : client.GetByteArrayAsync(uri).GetAwaiter().GetResult();
				text = Encoding.UTF8.GetString(bytes);
				// The picture is named by where it came from.
				texture = new Texture2D { name = url };
			} catch (Exception e) {
				error = e.Message;
			}
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
	}

	public static class JsonUtility
	{
		public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json); }
	}

	public class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip) { }
	}

	public class HideInInspector : Attribute { }

	public class AndroidJavaObject
	{
		public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new() { return new T(); }

		// getLaunchIntentForPackage answers an intent only for a package that the device has installed.
		public T Call<T>(string methodName, params object[] args) where T : AndroidJavaObject, new()
		{
			if (methodName == "getLaunchIntentForPackage" && !Engine.installedPackages.Contains((string)args[0]))
				return null;
			return new T();
		}

		// The stand-in holds no Java reference to release.
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}

namespace UnityEngine.UI
{
	public class RawImage : Component
	{
		public Texture texture;
	}

	public class Text : Component
	{
		public string text;
	}
}

namespace AOT
{
	public class MonoPInvokeCallbackAttribute : Attribute { }
}
