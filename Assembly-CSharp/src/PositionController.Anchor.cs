/*
 * Anchors an object to a screen edge or corner. SetAnchorPosition picks a screen anchor from
 * Position and an inward offset from LocalPosition, then adds the manual shifts and writes the
 * world position. The class runs in edit mode. Update calls SetPosition each frame only when
 * inUpdate is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public partial class PositionController : MonoBehaviour
{
    /// <summary>
    /// locPos adds ListLeft and ListRight for drop-down list items; these offset by a quarter of
    /// the size instead of a half.
    /// </summary>
    public enum locPos { None, UpperLeft, UpperCenter, UpperRight,
        MiddleLeft, MiddleCenter, MiddleRight,
        LowerLeft, LowerCenter, LowerRight,
        ListLeft, ListRight}
    public enum pos { None, UpperLeft, UpperCenter, UpperRight,
        MiddleLeft, MiddleCenter, MiddleRight,
        LowerLeft, LowerCenter, LowerRight}

    /// <summary>
    /// These values persist between calls, so a None choice reuses the previous value, which starts
    /// at zero.
    /// </summary>
    private Vector2 screenPosition, localPosition;

    /// <summary>
    /// The shifts are added in world units after the anchor and local offset are combined.
    /// </summary>
    public float shiftX, shiftY;                                            // смещение
    public pos Position;														// позиция экрана
    public locPos LocalPosition;												// локальная позиция

    /// <summary>
    /// When set, the half-size comes from the BoxCollider instead of localScale, so a BoxCollider
    /// must be present.
    /// </summary>
    public bool colliderSize;
    public bool inUpdate;

	void Update () 
    {
        if (inUpdate)
        {
            SetPosition();
        }
	}

    public void SetAnchorPosition()
    {
        // The screen anchor is in pixels, with the sign giving the side: x runs from -Screen.width
        // to Screen.width, and y from -Screen.height to Screen.height.
        if (Position == pos.UpperLeft)
        {
            screenPosition.x = -Screen.width;
            screenPosition.y = Screen.height;
        }

        if (Position == pos.UpperCenter)
        {
            screenPosition.x = 0;
            screenPosition.y = Screen.height;
        }

        if (Position == pos.UpperRight)
        {
            screenPosition.x = Screen.width;
            screenPosition.y = Screen.height;
        }

        if (Position == pos.MiddleLeft)
        {
            screenPosition.x = -Screen.width;
            screenPosition.y = 0;
        }

        if (Position == pos.MiddleCenter)
        {
            screenPosition.x = 0;
            screenPosition.y = 0;
        }

        if (Position == pos.MiddleRight)
        {
            screenPosition.x = Screen.width;
            screenPosition.y = 0;
        }

        if (Position == pos.LowerLeft)
        {
            screenPosition.x = -Screen.width;
            screenPosition.y = -Screen.height;
        }

        if (Position == pos.LowerCenter)
        {
            screenPosition.x = 0;
            screenPosition.y = -Screen.height;
        }

        if (Position == pos.LowerRight)
        {
            screenPosition.x = Screen.width;
            screenPosition.y = -Screen.height;
        }

        // By default the half-size comes from localScale, treating the object as a unit-sized
        // quad.
        float boundX = transform.localScale.x / 2;
        float boundY = transform.localScale.y / 2;
        if (colliderSize)
        {
            BoxCollider bx = gameObject.GetComponent<BoxCollider>();
            boundX = bx.size.x / 2;
            boundY = bx.size.y / 2;
        }

        // The local offset moves the object inward so that its edge, not its centre, meets the
        // anchor: left anchors add half the width and right anchors subtract it.
        if (LocalPosition == locPos.UpperLeft)
        {
            localPosition.x = boundX;
            localPosition.y = -boundY;
        }

        if (LocalPosition == locPos.UpperCenter)
        {
            localPosition.x = 0;
            localPosition.y = -boundY;
        }

        if (LocalPosition == locPos.UpperRight)
        {
            localPosition.x = -boundX;
            localPosition.y = -boundY;
        }

        if (LocalPosition == locPos.MiddleLeft)
        {
            localPosition.x = boundX;
            localPosition.y = 0;
        }

        if (LocalPosition == locPos.MiddleCenter)
        {
            localPosition.x = 0;
            localPosition.y = 0;
        }

        if (LocalPosition == locPos.MiddleRight)
        {
            localPosition.x = -boundX;
            localPosition.y = 0;
        }

        if (LocalPosition == locPos.LowerLeft)
        {
            localPosition.x = boundX;
            localPosition.y = boundY;
        }

        if (LocalPosition == locPos.LowerCenter)
        {
            localPosition.x = 0;
            localPosition.y = boundY;
        }

        if (LocalPosition == locPos.LowerRight)
        {
            localPosition.x = -boundX;
            localPosition.y = boundY;
        }

        // for drop down list
        if (LocalPosition == locPos.ListLeft)
        {
            localPosition.x = boundX / 2;
            localPosition.y = 0;
        }
        if (LocalPosition == locPos.ListRight)
        {
            localPosition.x = -boundX / 2;
            localPosition.y = 0;
        }

        // Both axes are divided by the screen height, and x is also multiplied by the orthographic
        // size. For example, at 800×480 with UpperRight and a size of 1, x becomes 800/480 ≈ 1.67
        // and y becomes 1.
        float multiK = 1.0f / Screen.height;

        float newX = multiK * screenPosition.x * Camera.main.orthographicSize;
        float newY = multiK * screenPosition.y;

        Vector3 v = new Vector3(newX + (localPosition.x + shiftX), newY + (localPosition.y + shiftY), transform.position.z);
        // The position is written only when it differs, so an unchanged anchor leaves the
        // transform untouched.
        if (transform.position != v)
        {
            transform.position = v;
        }
    }
}
