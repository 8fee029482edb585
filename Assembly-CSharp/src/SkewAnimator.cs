/*
 * Skews an object in 2D by placing it under a chain of five empty objects built in Start. When
 * skewAngle changes, the chain rotates by 45 degrees, scales non-uniformly and rotates back. A
 * rotation, then a non-uniform scale, then a rotation gives a shear that one transform's position,
 * rotation and scale cannot express.
 */
using UnityEngine;

public class SkewAnimator : MonoBehaviour
{

    public float skewAngle;
    /// <summary>
    /// The pivot of the skew, as an offset from the object's position.
    /// </summary>
    public Vector3 center;
    private float prevSkewAngle;

    private GameObject wrapper;
    private GameObject rotationBack;
    private GameObject scale;
    private GameObject rotation;
    private GameObject translation;
    
    void Start()
    {
        Transform parent = transform.parent;

        wrapper = new GameObject();
        rotationBack = new GameObject();
        scale = new GameObject();
        rotation = new GameObject();
        translation = new GameObject();

        // The chain runs wrapper → rotationBack → scale → rotation → translation → this object.
        // The inner rotation applies first, then the scale, then the rotation back.
        wrapper.transform.parent = parent;
        rotationBack.transform.parent = wrapper.transform;
        scale.transform.parent = rotationBack.transform;
        rotation.transform.parent = scale.transform;
        translation.transform.parent = rotation.transform;
        transform.parent = translation.transform;

        // The wrapper sits at the pivot and translation offsets back by -center, so at zero skew
        // the object stays where it was.
        wrapper.transform.position = transform.position + center;
        translation.transform.localPosition = -center;
        transform.localPosition = Vector3.zero;

        wrapper.name = name + "_wrapper";
        rotationBack.name = name + "_rotationback";
        scale.name = name + "_scale";
        rotation.name = name + "_rotation";
        translation.name = name + "_translation";
    }



    void Update()
    {
        ApplySkew();
    }

    void ApplySkew()
    {
       	// Recomputes only when the angle changes.
       	if (skewAngle == prevSkewAngle) return;
		prevSkewAngle = skewAngle;
		
		// These checks only log an error if the object has been moved out of the chain; the skew
		// is still applied.
		if (transform.parent != translation.transform) {
		    Debug.LogError("this.transform.parent != translation.transform");
		}

		if (transform.localPosition != Vector3.zero) {
		    Debug.LogError("this.transform.localPosition != Vector3.zero" + transform.localPosition);
		}
		
		// For example, with skewAngle 20, S is about (-0.707, 0.707) and TL is about (-0.819,
		// 0.574), giving a scale of about (1.158, 0.811). At a skew of 0 the scale is (1, 1, 1)
		// and the two rotations cancel.
		Vector3 S = Quaternion.Euler(0, 0, 45) * Vector3.up;
        Vector3 TL = Quaternion.Euler(0, 0, skewAngle/2) * S;

		Vector3 size_diff;
		size_diff.x = TL.x / S.x;
		size_diff.y = TL.y / S.y;
		size_diff.z = 1;

		rotation.transform.localRotation = Quaternion.Euler(0, 0, 45);
		scale.transform.localScale = size_diff;
		rotationBack.transform.localRotation = Quaternion.Euler(0, 0, -45 + skewAngle/2);
	}

}
