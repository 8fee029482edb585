/*
 * Wanders an object toward random targets inside the box from minBounds to maxBounds, using world
 * or local coordinates as localPosition selects. Update picks a new target when the object has
 * reached the current one and steps toward it with SmoothDamp. It can also mirror the sprite while
 * it moves right.
 */
using UnityEngine;

public class SpriteMovement : MonoBehaviour 
{
  public float maxSpeed = 0.5f;
  public bool flipWhenMoveRight;
  public bool localPosition;
  
  public Vector3 minBounds;
  public Vector3 maxBounds;
  
  private Vector3 currentPosition;
  private Vector3 newPosition;
  
  private void Start()
  {
    
    // The first target is the current position, so the object holds still until Update sees the
    // two as equal and draws a random target.
    newPosition = localPosition ? transform.localPosition : transform.position;
  }
  
  private void Update()
  {
    // Unity's Vector3 == treats nearly equal vectors as equal, so the target is replaced once the
    // object has effectively arrived.
    if (currentPosition == newPosition)
    {
      newPosition = new Vector3(
        UnityEngine.Random.Range(minBounds.x, maxBounds.x), 
        UnityEngine.Random.Range(minBounds.y, maxBounds.y), 
        UnityEngine.Random.Range(minBounds.z, maxBounds.z));
    }
    
    // With smoothTime equal to deltaTime, SmoothDamp caps each step at maxSpeed * deltaTime, so
    // maxSpeed acts as units per second.
    Vector3 vel = Vector3.zero;
    
    if (!localPosition)
    {
      transform.position = Vector3.SmoothDamp(transform.position, newPosition, ref vel, Time.deltaTime, maxSpeed);
      currentPosition = transform.position;
    }  
    else
    {
      transform.localPosition = Vector3.SmoothDamp(transform.localPosition, newPosition, ref vel, Time.deltaTime, maxSpeed);
      currentPosition = transform.localPosition;
    }
    
    if (flipWhenMoveRight)
    {
      Vector3 localScale = transform.localScale;
      // vel holds this frame's velocity from SmoothDamp; a positive x gives a negative x scale,
      // and any other value forces the scale positive.
      transform.localScale = new Vector3(vel.x > 0 ? -Mathf.Abs(localScale.x) : Mathf.Abs(localScale.x), localScale.y, localScale.z);
    }
  }
}
