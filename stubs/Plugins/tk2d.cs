// Stand-in for 2D Toolkit (tk2d): sprites, text meshes, buttons and the camera, as plain state written
// from the game's calls. Nothing is drawn: a sprite keeps its colour, scale, flip and the name last set.
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	public bool FlipX;
	/// <summary>The name last given to SetSprite.</summary>
	public string spriteName;
	Mesh mesh;

	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; UpdateMesh(); }
	}

	void Awake() { UpdateMesh(); }

	/// <summary>The mesh is a unit square times scale, so renderer bounds follow the sprite.</summary>
	void UpdateMesh()
	{
		var filter = GetComponent<MeshFilter>();
		if (filter == null) return;
		if (mesh == null) filter.sharedMesh = mesh = new Mesh();
		mesh.vertices = new[] { new Vector3(-_scale.x / 2, -_scale.y / 2, 0), new Vector3(_scale.x / 2, _scale.y / 2, 0) };
	}

	public void SetSprite(string name) { spriteName = name; }

	public Bounds GetBounds() { return new Bounds(Vector3.zero, new Vector3(_scale.x, _scale.y, 0)); }
}

public class tk2dSprite : tk2dBaseSprite { }

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
	public string text = string.Empty;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public void Commit() { }
}

public class tk2dCamera : MonoBehaviour
{
	public static tk2dCamera Instance;
	public int nativeResolutionWidth = 1024;
	void Awake() { Instance = this; }
}

/// <summary>Answers touches on its own collider through the main camera while enabled.</summary>
public class tk2dButton : MonoBehaviour
{
	public delegate void ButtonHandler(tk2dButton source);
	public GameObject targetObject;
	public string messageName = string.Empty;
	public float targetScale = 1.1f;
	public event ButtonHandler ButtonDownEvent;
	public event ButtonHandler ButtonAutoFireEvent;
	public event ButtonHandler ButtonUpEvent;
	bool pressed;

	void Update()
	{
		var camera = Camera.main;
		if (camera == null || collider == null) return;
		bool down = false, began = false;
		foreach (var touch in Input.touches)
		{
			RaycastHit hit;
			if (touch.phase == TouchPhase.Began && collider.Raycast(camera.ScreenPointToRay(touch.position), out hit, float.MaxValue)) began = true;
			if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) down = true;
		}
		if (!pressed && began)
		{
			pressed = true;
			if (ButtonDownEvent != null) ButtonDownEvent(this);
		}
		else if (pressed && down)
		{
			if (ButtonAutoFireEvent != null) ButtonAutoFireEvent(this);
		}
		else if (pressed)
		{
			pressed = false;
			if (ButtonUpEvent != null) ButtonUpEvent(this);
			if (targetObject != null && messageName.Length > 0) targetObject.SendMessage(messageName);
		}
	}
}
