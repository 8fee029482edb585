// Stand-in for the Unity engine (UnityEngine.dll): camera, colliders, renderers, meshes, textures,
// animation, audio and particles as plain state, written from the game's calls. What is played or
// emitted is logged through Debug so that a run shows it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Orthographic, looking along +z, ignoring its rotation.</summary>
	public class Camera : Behaviour
	{
		/// <summary>
		/// This starts at 1, where a new Unity camera has an orthographic size of 5.
		/// </summary>
		public float orthographicSize = 1f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public static Camera main
		{
			get
			{
				foreach (var c in allCameras) if (c.tag == "MainCamera") return c;
				return null;
			}
		}

		public static Camera[] allCameras
		{
			get
			{
				var list = new List<Camera>();
				foreach (var go in Engine.LiveObjects())
					foreach (var c in go.GetComponents(typeof(Camera)))
						if (go.activeInHierarchy && ((Camera)c).enabled) list.Add((Camera)c);
				return list.ToArray();
			}
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (v.x * 2 - 1) * orthographicSize * aspect, c.y + (v.y * 2 - 1) * orthographicSize, c.z + v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z)); }
		public Ray ViewportPointToRay(Vector3 v) { return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, 0)), Vector3.forward); }
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward); }
	}

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		/// <summary>
		/// This tests the ray against the collider's axis-aligned bounds, not its shape as Unity
		/// does. A rotated box is hit wherever the box enclosing it is, and a plain Collider only
		/// at its exact position.
		/// </summary>
		public bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			hit = new RaycastHit();
			float d;
			if (!enabled || !bounds.IntersectRay(ray, out d) || d > distance) return false;
			hit = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		/// <summary>The box's corners in world space, enclosed in an axis-aligned box.</summary>
		public override Bounds bounds
		{
			get
			{
				var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3(i % 2 * 2 - 1, i / 2 % 2 * 2 - 1, i / 4 * 2 - 1))));
				return b;
			}
		}
	}

	public class Collision { }

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture { get; set; }
		public Color color = Color.white;
		public Material(Shader shader) { this.shader = shader; }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public enum TextureFormat { ARGB32, RGB24, RGBA32, DXT1, DXT5 }

	public class Texture2D : Texture
	{
		/// <summary>
		/// The format and mipmap arguments are ignored.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }

		/// <summary>Takes the size from a PNG's header; false for anything else.</summary>
		public bool LoadImage(byte[] data)
		{
			// JPEG data, which Unity decodes, gives false here, and no pixels are kept, only the
			// width and height.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		public Vector3[] vertices
		{
			get { return _vertices; }
			set
			{
				_vertices = value;
				bounds = new Bounds(value.Length > 0 ? value[0] : Vector3.zero, Vector3.zero);
				foreach (var v in value) bounds.Encapsulate(v);
			}
		}
		public int[] triangles { get; set; }
		public Vector2[] uv { get; set; }
		public Color[] colors { get; set; }
		public int vertexCount { get { return _vertices.Length; } }
		public Bounds bounds;
	}

	public class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		/// <summary>
		/// An empty mesh is made when none is set, where Unity gives null.
		/// </summary>
		public Mesh sharedMesh { get { return m_Mesh ?? (m_Mesh = new Mesh()); } set { m_Mesh = value; } }
		/// <summary>
		/// This gives the shared mesh itself, whereas Unity's mesh property makes a copy of a
		/// shared mesh on first read.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Renderer : Component
	{
		[SerializeField] Material m_Material;
		public bool enabled = true;
		public bool castShadows, receiveShadows;
		public Material material
		{
			// Unity's material property copies the shared material for this renderer; here every
			// read gives the same stored one.
			get { return m_Material ?? (m_Material = new Material(null)); }
			set { m_Material = value; }
		}

		/// <summary>The mesh's bounds in world space, or a unit square at an object without a mesh filter.</summary>
		public Bounds bounds
		{
			get
			{
				var filter = GetComponent<MeshFilter>();
				Bounds local = filter != null ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, new Vector3(1, 1, 0));
				var b = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
				b.Encapsulate(transform.TransformPoint(local.max));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class AnimationClip : Object { }

	public class AnimationState
	{
		public string name;
		public float speed = 1, time;
	}

	/// <summary>Keeps which clip plays; Play logs it.</summary>
	public class Animation : Behaviour
	{
		public AnimationClip clip = new AnimationClip { name = "Take 001" };
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string playing;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name };
				return s;
			}
		}

		public bool Play() { return Play(clip.name); }
		public bool Play(string name)
		{
			playing = name;
			Debug.Log("Animation: " + gameObject.name + " plays " + name);
			return true;
		}
		public void PlayQueued(string name) { if (playing == null) Play(name); }
		public bool IsPlaying(string name) { return playing == name; }
		public void Stop() { playing = null; }
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public AudioClip clip;
		public void Play() { Debug.Log("Audio: play " + (clip != null ? clip.name : "(no clip)") + " on " + gameObject.name); }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			Debug.Log(clip != null ? "Audio: play one shot " + clip.name : "Error: PlayOneShot was called with a null AudioClip");
		}
	}

	public class ParticleEmitter : Component
	{
		public int emitted;
		public void Emit(int count) { emitted += count; Debug.Log("Particles: " + gameObject.name + " emits " + count); }
	}

	public class ParticleAnimator : Component
	{
		public Color[] colorAnimation = new Color[5];
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public int emitted;
		public void Emit(int count) { emitted += count; }
	}
}
