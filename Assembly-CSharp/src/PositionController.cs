/*
 * Lays out its object relative to the screen when it starts and whenever CameraController resizes
 * the view. With side set, one coordinate is computed from screen pixel sizes and the offsets, or
 * from the parent's size when the object is a SceneObject child. centerX and centerY then override
 * x or y. Left and right set y from the screen width; top and bottom set x from the screen height.
 */
using UnityEngine;

public partial class PositionController : MonoBehaviour {

	public string side;
	public bool centerX;
	public float offsetX;
	public bool centerY;
	public float offsetY;

	void Start ()
	{
		SetPosition ();
	}

	/// <summary>
	/// With side set, the side and centre layout below; without it, the anchor layout of SetAnchorPosition.
	/// </summary>
	public void SetPosition ()
	{
		if (string.IsNullOrEmpty (side)) {
			SetAnchorPosition ();
			return;
		}

		// -Screen.width / 2 is integer division done before the float multiply, so an odd width
		// drops half a pixel.
		float cYPos = (-Screen.width / 2) * Camera.main.aspect;
		float cXPos = (-Screen.height / 2);

		SceneObject obj = GetComponent<SceneObject> ();
		if ((obj != null) && (obj.IsChild) && (obj.Parent != null)) {
			cYPos = obj.Parent.transform.localPosition.y + (-obj.Parent.Width / 2) * Camera.main.aspect;
			cXPos = obj.Parent.transform.localPosition.x + (-obj.Parent.Height / 2);
		}

		Vector3 v1 = new Vector3 (50, 0, 5);
		Vector3 v2 = new Vector3 (-50, 0, 5);
		// Rays through the bottom-left and top-right viewport corners. Each offset vector is
		// projected onto its ray to get a distance, which gives points p1 and p2 whose y values
		// feed the centerY position.
		Ray r1 = Camera.main.ViewportPointToRay (Vector3.zero);
		Ray r2 = Camera.main.ViewportPointToRay (Vector3.one);
		float d1 = Vector3.Project (v1, r1.direction).magnitude;
		float d2 = Vector3.Project (v2, r2.direction).magnitude;
		Vector3 p1 = r1.origin + r1.direction.normalized * d1;
		Vector3 p2 = r2.origin + r2.direction.normalized * d2;

		float rz = Screen.width / tk2dCamera.Instance.nativeResolutionWidth;
		float cYPos1 = p2.y + p1.y * Camera.main.aspect;

		Vector3 position = transform.localPosition;
		// An unknown side leaves the position unchanged.
		switch (side.ToLower ()) {
		case "left":
			// Example: a 1024x768 screen (aspect ≈ 1.333) gives cYPos ≈ -682.7, so y ≈ -682.7 +
			// 910.2 + offsetY ≈ 227.6 + offsetY; right adds 1024 to that.
			position.y = cYPos - cYPos * Camera.main.aspect + offsetY;
			break;
		case "right":
			position.y = cYPos - cYPos * Camera.main.aspect + offsetY + Screen.width;
			break;
		case "top":
			// With height 768, cXPos is -384, so bottom gives x = offsetX + 384 and top adds 768.
			// centerX also gives offsetX + 384.
			position.x = offsetX - cXPos + Screen.height;
			break;
		case "bottom":
			position.x = offsetX - cXPos;
			break;
		default:
			break;
		}

		if (centerX) {
			position.x = offsetX + Screen.height / 2;
		}
		if (centerY) {
			position.y = offsetY + cYPos1;
		}
		transform.localPosition = position;
	}
}
