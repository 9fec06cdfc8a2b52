// Stand-in for the Unity engine: only the members the game's scripts call, with the host's few static fields.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine {
	public class Object {
		public string name;
		/// <summary>
		/// Only a null reference is false here; Unity also treats a destroyed object as false.
		/// </summary>
		public static implicit operator bool(Object o) => o != null;
	}

	public class GameObject : Object {
		public static List<GameObject> all = new List<GameObject>();
		public string tag;
		public Transform transform;
		List<Component> components = new List<Component>();
		public bool activeSelf { get; private set; } = true;
		public bool active { get => activeSelf; set => activeSelf = value; }
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			all.Add(this);
		}
		/// <summary>
		/// Only sets the flag; Unity's SetActive also runs OnEnable or OnDisable on the object's
		/// scripts.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;
		public T AddComponent<T>() where T : Component, new() {
			T c = new T { gameObject = this, name = name };
			components.Add(c);
			return c;
		}
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
		/// <summary>
		/// Includes components on inactive objects, which Unity's default GetComponentsInChildren
		/// leaves out.
		/// </summary>
		public T[] GetComponentsInChildren<T>() => all.Where(g => g.IsUnder(this)).SelectMany(g => g.components.OfType<T>()).ToArray();
		bool IsUnder(GameObject o) => this == o || transform.parent != null && transform.parent.gameObject.IsUnder(o);
		public static GameObject FindWithTag(string tag) => all.FirstOrDefault(g => g.tag == tag);
		/// <summary>
		/// A missing method is skipped silently and inactive objects get the message too; Unity by
		/// default logs an error when there is no receiver and sends nothing to inactive objects.
		/// </summary>
		public void SendMessage(string methodName) {
			foreach(Component c in components.ToArray()) {
				c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(c, null);
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		public static void print(object message) => Console.WriteLine(message);
	}

	public class Transform : Component {
		public Transform parent;
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 up => rotation * Vector3.up;
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 up => new Vector3(0, 1, 0);
		public float magnitude => ((N.Vector3)this).Length();
		public static float Dot(Vector3 a, Vector3 b) => N.Vector3.Dot(a, b);
		public static Vector3 operator +(Vector3 a, Vector3 b) => (N.Vector3)a + (N.Vector3)b;
		public static Vector3 operator -(Vector3 a, Vector3 b) => (N.Vector3)a - (N.Vector3)b;
		public static implicit operator N.Vector3(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
		public static implicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
		public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
	}

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Quaternion {
		N.Quaternion q;
		const float Deg = 180 / MathF.PI;
		public static Quaternion identity => new Quaternion { q = N.Quaternion.Identity };
		public static Quaternion AngleAxis(float angle, Vector3 axis) => new Quaternion { q = N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis), angle / Deg) };
		// Unity turns about Z, then X, then Y: yaw is about Y, pitch about X, roll about Z.
		public static Quaternion Euler(Vector3 e) => new Quaternion { q = N.Quaternion.CreateFromYawPitchRoll(e.y / Deg, e.x / Deg, e.z / Deg) };
		public static Quaternion Inverse(Quaternion r) => new Quaternion { q = N.Quaternion.Inverse(r.q) };
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { q = a.q * b.q };
		public static Vector3 operator *(Quaternion r, Vector3 v) => N.Vector3.Transform(v, r.q);
		public Vector3 eulerAngles {
			get {
				float x = q.X, y = q.Y, z = q.Z, w = q.W;
				float pitch = MathF.Asin(Math.Clamp(-2 * (y * z - w * x), -1, 1));
				float yaw = MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
				float roll = MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
				return new Vector3(Degrees(pitch), Degrees(yaw), Degrees(roll));
			}
		}
		static float Degrees(float radians) => (radians * Deg % 360 + 360) % 360;
	}

	public class Mesh : Object {
		Vector3[] points = new Vector3[0];
		public Vector3[] vertices { get => (Vector3[])points.Clone(); set => points = (Vector3[])value.Clone(); }
		/// <summary>
		/// Does nothing here.
		/// </summary>
		public void RecalculateNormals() { }
	}

	public class MeshFilter : Component {
		public Mesh mesh;
	}

	public class Renderer : Behaviour { }
	public class MeshRenderer : Renderer { }

	public class Rigidbody : Component {
		public bool isKinematic;
		public Vector3 velocity, angularVelocity;
	}

	public class Collider : Component {
		public Vector3 size = new Vector3(1, 1, 1);
		/// <summary>
		/// These bounds ignore rotation and scale; Unity's are the world-space box around the
		/// rotated, scaled shape.
		/// </summary>
		public Bounds bounds => new Bounds { center = transform.position, size = size };
		public Rigidbody attachedRigidbody {
			get {
				for(Transform t = transform; t != null; t = t.parent) {
					if(t.GetComponent<Rigidbody>() is Rigidbody r) {
						return r;
					}
				}
				return null;
			}
		}
	}
	public class MeshCollider : Collider { }

	public struct Bounds {
		public Vector3 center, size;
		public Vector3 min => new Vector3(center.x - size.x / 2, center.y - size.y / 2, center.z - size.z / 2);
		public Vector3 max => new Vector3(center.x + size.x / 2, center.y + size.y / 2, center.z + size.z / 2);
	}

	public class Camera : Behaviour {
		/// <summary>
		/// Throws when no object has the tag, where Unity's Camera.main gives null.
		/// </summary>
		public static Camera main => GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public float xMin => x;
		public float yMin => y;
		public float yMax => y + height;
		public Vector2 center => new Vector2(x + width / 2, y + height / 2);
		public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < yMax;
		public override string ToString() => FormattableString.Invariant($"({x:F1}, {y:F1}, {width:F1}, {height:F1})");
	}

	public struct Color {
		public float r, g, b;
		public static Color white => new Color { r = 1, g = 1, b = 1 };
		public static Color black => new Color();
	}

	public enum TextAnchor { UpperLeft, UpperCenter }
	public enum KeyCode { R, Escape }

	public static class Mathf {
		public static float Min(params float[] values) => values.Min();
	}

	public static class Screen {
		/// <summary>
		/// A fixed 1280 by 800 screen; Unity reports the real size.
		/// </summary>
		public static int width = 1280, height = 800;
	}

	public static class Time {
		public static float time;
	}

	public static class AudioListener {
		public static float volume = 1;
	}

	public static class Application {
		public static bool isEditor, quit;
		public static void Quit() {
			Console.WriteLine("Application quits");
			quit = true;
		}
	}

	public static class Input {
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
		/// <summary>
		/// True for as long as the key is in the set, like GetKeyDown; Unity's GetKeyUp is true
		/// only in the frame the key is released.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) => keys.Contains(key);
	}

	public class GUISkin {
		public GUIStyle button = new GUIStyle();
	}

	public class GUIStyleState {
		public Color textColor;
	}

	public class GUIStyle {
		public static GUIStyle none = new GUIStyle();
		public Font font;
		public int fontSize;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI {
		public static GUISkin skin = new GUISkin();
		public static Vector2? click;
		public static bool Button(Rect rect, string text) => Button(rect, text, skin.button);
		public static bool Button(Rect rect, string text, GUIStyle style) {
			Console.WriteLine($"GUI Button '{text}' {rect}");
			return click is Vector2 p && rect.Contains(p);
		}
		public static Rect Window(int id, Rect rect, Action<int> func, string title) {
			func(id);
			return rect;
		}
		public static void DrawTexture(Rect rect, Texture image) => Console.WriteLine($"GUI Texture {image.name} {rect}");
		public static void Label(Rect rect, string text, GUIStyle style) => Console.WriteLine($"GUI Label '{text}' {rect}");
	}

	public class Texture : Object {
		public int width, height;
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Material : Object {
		public Texture mainTexture;
	}

	public class Font : Object { }
}
