using UnityEngine;

/// <summary>
/// Size and parent of a scene element, set in the scene; PositionController places a child
/// against its parent's position and size.
/// </summary>
public class SceneObject : MonoBehaviour
{
    public bool IsChild;
    public SceneObject Parent;
    public float Width;
    public float Height;
}
