/*
 * Makes a logo bubble bob around its start height. A touch that hits its collider hides it, spawns
 * the particle prefab there, plays its animation and plays the "good" clip.
 */
using System;
using UnityEngine;

public class LogoBubblesController : MonoBehaviour
{
	public GameObject particle;
	
	private float dy = 0.01f;
	private float speed = 0.01f;
	
	private Vector3 oldPos;
	private Vector3 newPos;
	
	private Transform myTransform;
	private Collider myCollider;
	
	void Start () 
	{
		myTransform = transform;
		myCollider = collider;
		
		oldPos = myTransform.position;
		newPos = myTransform.position;
		
		InputDetector.OnTouch += OnTouch;
	}
	
	void Update () 
	{
		// A new target is chosen only after the last one is reached. It lies within dy (0.01) of
		// the start y and is approached at 0.01 units per second.
		if(myTransform.position == newPos)
		{
			newPos = myTransform.position;
			newPos.y = oldPos.y + UnityEngine.Random.Range(-dy, dy);
		}
		
		myTransform.position = Vector3.MoveTowards(myTransform.position, newPos, speed * Time.deltaTime);
		
	}
	
	void OnTouch(Ray ray, TouchPhase phase)
	{
		RaycastHit hit;
		
		if(phase == TouchPhase.Began)
		{
			if(Physics.Raycast(ray, out hit))
			{
				if(hit.collider == myCollider)
				{
					myTransform.localScale = Vector3.zero;
					
					Instantiate(particle, myTransform.position, Quaternion.identity);
					
					animation.Play();
					AudioManager.Instance.PlayClip("good");
				}
			}
		}
	}
	
	void OnDestroy()
	{
		// Removes the handler from the static event so it no longer fires for a destroyed object.
		InputDetector.OnTouch -= OnTouch;
	}
}
