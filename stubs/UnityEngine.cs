// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI): only the members the game calls,
// and Engine, the player loop that Unity runs, which the host program drives frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Position and rotation are ignored, unlike Unity, which places the clone there; the
			// clone keeps the original's anchoredPosition.
			return ((GameObject)original).Clone();
		}

		public static void Destroy(Object obj, float t = 0f)
		{
			Engine.destroys.Add((obj, Engine.time + t));
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		public bool activeSelf { get; private set; }
		public Transform transform { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			activeSelf = true;
			transform = AddComponent<RectTransform>();
			Engine.objects.Add(this);
		}

		internal bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T GetComponentInChildren<T>()
		{
			T found = GetComponent<T>();
			// Inactive children are searched too, while Unity's GetComponentInChildren skips
			// inactive objects by default.
			foreach (Transform child in transform.children)
			{
				if (found == null)
				{
					found = child.gameObject.GetComponentInChildren<T>();
				}
			}
			return found;
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
		}

		// Calls the method on every MonoBehaviour of this object
		public void SendMessage(string methodName, object value = null)
		{
			// An object with no receiving method is passed over silently, while Unity's
			// SendMessage logs an error by default when no component receives it.
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
			{
				Engine.Call(behaviour, methodName, value == null ? new object[0] : new[] { value });
			}
		}

		public static GameObject Find(string name)
		{
			return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		// A copy with its components and children, as Instantiate makes it
		internal GameObject Clone()
		{
			GameObject copy = new GameObject(name + "(Clone)");
			copy.activeSelf = activeSelf;
			copy.transform.localScale = transform.localScale;
			copy.GetComponent<RectTransform>().anchoredPosition = GetComponent<RectTransform>().anchoredPosition;
			foreach (Component component in components.Skip(1))
			{
				copy.components.Add(component.CopyTo(copy));
			}
			foreach (Transform child in transform.children)
			{
				child.gameObject.Clone().transform.SetParent(copy.transform);
			}
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return gameObject.GetComponentInChildren<T>();
		}

		public void SendMessage(string methodName, object value = null)
		{
			gameObject.SendMessage(methodName, value);
		}

		internal Component CopyTo(GameObject owner)
		{
			Component copy = (Component)MemberwiseClone();
			copy.gameObject = owner;
			return copy;
		}
	}

	public class Transform : Component
	{
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Transform parent { get; private set; }
		public List<Transform> children = new List<Transform>();

		public void SetParent(Transform newParent)
		{
			if (parent != null)
			{
				parent.children.Remove(this);
			}
			parent = newParent;
			if (parent != null)
			{
				parent.children.Add(this);
			}
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
	}

	public class MonoBehaviour : Component
	{
		public void StartCoroutine(IEnumerator routine)
		{
			Engine.Step(routine);
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public static readonly Vector3 zero = new Vector3(0, 0, 0);
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Quaternion
	{
		public static readonly Quaternion identity = new Quaternion();
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class Sprite : Object
	{
	}

	// Reads the files under Resources/ beside the assembly
	public static class Resources
	{
		static string FullPath(string path)
		{
			return Path.Combine(AppContext.BaseDirectory, "Resources", path);
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			// A missing file throws here, where Unity's Resources.Load returns null; the result is
			// always a TextAsset whatever type is asked for.
			string file = Directory.GetFiles(Path.GetDirectoryName(FullPath(path)), Path.GetFileName(path) + ".*")[0];
			return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
		}

		// One asset a file, in name order
		public static T[] LoadAll<T>(string path) where T : Object, new()
		{
			// Each asset gets only a name taken from the file name, with no content loaded.
			return Directory.GetFiles(FullPath(path)).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => new T { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
		}
	}

	// Kept in PlayerPrefs.txt in the working directory, one key=value a line
	public static class PlayerPrefs
	{
		const string file = "PlayerPrefs.txt";

		static IEnumerable<string> Lines()
		{
			return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
		}

		public static int GetInt(string key)
		{
			string line = Lines().FirstOrDefault(l => l.StartsWith(key + "="));
			return line == null ? 0 : int.Parse(line.Substring(key.Length + 1));
		}

		public static void SetInt(string key, int value)
		{
			File.WriteAllLines(file, Lines().Where(l => !l.StartsWith(key + "=")).Append(key + "=" + value).ToList());
		}

		public static void DeleteAll()
		{
			File.Delete(file);
		}
	}

	public static class Random
	{
		static System.Random random = new System.Random();

		public static float Range(float min, float max)
		{
			return min + (float)random.NextDouble() * (max - min);
		}
	}

	public static class Screen
	{
		public static int height
		{
			// Fixed at 1280, where Unity gives the real screen height.
			get { return 1280; }
		}
	}

	public enum RuntimePlatform { OSXPlayer, IPhonePlayer, LinuxPlayer }

	public static class Application
	{
		public static int loadedLevel
		{
			// Always 0, where Unity gives the loaded scene's index.
			get { return 0; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static void LoadLevel(int index)
		{
			// The index is ignored and the stored scene is rebuilt within this call, while Unity
			// loads the scene with that build index.
			Engine.Load(Engine.scene);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	// The player loop: the host loads the scene and advances game time one frame at a time
	public static class Engine
	{
		public const float frameTime = 1f / 30f;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<(Object obj, float due)> destroys = new List<(Object, float)>();
		static List<(IEnumerator routine, float due)> routines = new List<(IEnumerator, float)>();
		static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
		static int frame;
		internal static Action scene;

		public static float time
		{
			get { return frame * frameTime; }
		}

		// Drops every object and builds the scene anew; Application.LoadLevel calls it again
		public static void Load(Action loadScene)
		{
			scene = loadScene;
			objects.Clear();
			destroys.Clear();
			routines.Clear();
			started.Clear();
			loadScene();
		}

		public static void Frame()
		{
			frame++;
			List<MonoBehaviour> behaviours = objects.Where(o => o.activeInHierarchy)
				.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (started.Add(behaviour))
				{
					Call(behaviour, "Start");
				}
			}
			foreach (MonoBehaviour behaviour in behaviours)
			{
				Call(behaviour, "Update");
			}
			var dueRoutines = routines.FindAll(r => r.due <= time + 0.001f);
			routines.RemoveAll(dueRoutines.Contains);
			dueRoutines.ForEach(r => Step(r.routine));
			var dueDestroys = destroys.FindAll(d => d.due <= time + 0.001f);
			destroys.RemoveAll(dueDestroys.Contains);
			dueDestroys.ForEach(d => Remove((GameObject)d.obj));
		}

		// Frames of game time for the given seconds
		public static void Wait(float seconds)
		{
			for (int i = 0; i < Math.Round(seconds / frameTime); i++)
			{
				Frame();
			}
		}

		// Runs a coroutine up to its next yield
		internal static void Step(IEnumerator routine)
		{
			if (routine.MoveNext())
			{
				WaitForSeconds wait = routine.Current as WaitForSeconds;
				routines.Add((routine, time + (wait == null ? 0 : wait.seconds)));
			}
		}

		static void Remove(GameObject gameObject)
		{
			objects.Remove(gameObject);
			gameObject.transform.SetParent(null);
			foreach (Transform child in gameObject.transform.children.ToList())
			{
				Remove(child.gameObject);
			}
		}

		internal static void Call(object target, string methodName, object[] args = null)
		{
			MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null)
			{
				method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text;
	}

	public class Button : Component
	{
		public bool interactable = true;
	}

	public class Image : Component
	{
		public Sprite sprite;
	}
}
