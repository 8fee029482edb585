/*
 * Lets a finger drag this object. A began touch that hits this collider, with nothing closer in
 * front, starts Move, which keeps the object under the finger while heldDown is true. Update feeds
 * the tracked finger's position into touchPosition each frame. It clears heldDown when that finger
 * lifts or its touch is canceled, which ends Move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Dragging : MonoBehaviour
{
	public bool heldDown = false;
	private bool buttonDown = false;
	Vector3 diff = Vector3.zero;
	private Vector2 touchPosition;
	private int fId;
	private Camera mainCamera;
	private Transform myTransform;
	
	// Use this for initialization
	void Start () 
	{
		mainCamera = Camera.main;
		myTransform = transform;
	}
	
	// Update is called once per frame
	void Update () 
	{
		float rayDist = 0.01f;
		
		Dictionary<int, Vector2> beganTouches = new Dictionary<int, Vector2> ();
		Dictionary<int, Vector2> stationaryMovedTouches = new Dictionary<int, Vector2> ();
		Dictionary<int, Vector2> endedTouches = new Dictionary<int, Vector2> ();
		
		foreach (Touch t in Input.touches) {
			if (t.phase == TouchPhase.Began)
				beganTouches.Add (t.fingerId, t.position);
			
			if (t.phase == TouchPhase.Stationary || t.phase == TouchPhase.Moved)
				stationaryMovedTouches.Add (t.fingerId, t.position);
			
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				endedTouches.Add (t.fingerId, t.position);
		}
		
		//touch pressed down
		if(!buttonDown)
		{
			//handle began touches
			foreach(KeyValuePair<int,Vector2> touch in beganTouches)
			{
				Ray ray = mainCamera.ScreenPointToRay(touch.Value);
				RaycastHit hit;
				// The second raycast stops rayDist short of this collider's hit, so it only finds
				// colliders lying in front of it.
				if (collider.Raycast(ray, out hit, 100000000) && !Physics.Raycast(ray, hit.distance - rayDist))
				{
					touchPosition = touch.Value;
					heldDown = true;
					StartCoroutine(Move());
					// The first pass of Move runs inside StartCoroutine and only uses
					// touchPosition, which is already set. Later passes run after Update, so they
					// read the position set this frame.
					fId = touch.Key;
				}
			}
		}
		
		//touch moved, update target position
		Vector2 off_screen_location = new Vector2(-1000f, -1000f);
		foreach(KeyValuePair<int,Vector2> touch in stationaryMovedTouches)
		{
			if(fId == touch.Key)
			{
				off_screen_location = touch.Value;
			}
		}
		
		//when no movements, this ends up on the off-screen pos
		touchPosition = off_screen_location;
		
		//handle ended touches
		foreach(KeyValuePair<int,Vector2> touch in endedTouches)
		{
			if(fId == touch.Key)
			{
				heldDown = false;
			}
		}
	}

	IEnumerator Move()
	{
		buttonDown = true;

		// Keeps the offset between the finger and the object's pivot so the object does not jump.
		// diff.z is zero because the projection uses the object's own depth.
		diff = ProjectInputToXY(myTransform.position.z) - myTransform.position;
		while (heldDown)
		{
			// Because diff.z is zero, the dragged object sits at z = -2.
			myTransform.position = ProjectInputToXY(-2f) - diff;
			yield return 0;
		}
		
		diff = Vector3.zero;
		buttonDown = false;
	}

	Vector3 ProjectInputToXY(float z)
	{
		Ray ray = mainCamera.ScreenPointToRay (touchPosition);
		Vector3 pos = new Vector3 (ray.origin.x + ray.direction.x * (ray.origin.z - z), ray.origin.y + ray.direction.y * (ray.origin.z - z), z);
		return pos;
	}
}
