/*
 * Destroys its object, or its parent when destroyParent is set and a parent exists. This happens
 * after TheTime seconds, on a collision, or on leaving every camera's view, depending on which of
 * the three flags are set.
 */
using UnityEngine;
using System.Collections;

public class AutoDestroy : MonoBehaviour {
	
	public bool ByTime;
	public float TheTime = 1f;
	public bool ByCollision;
	public bool onInvisible;
	public bool destroyParent;
	// Use this for initialization
	void Start () {
		if(ByTime){
			StartCoroutine (DestroyByTime());
		}
	}

	IEnumerator DestroyByTime ()
	{	
		yield return new WaitForSeconds(TheTime);
		DestroyObject ();
	}

	void OnCollisionEnter (Collision collision)
	{
		if(ByCollision){
			DestroyObject ();
		}
	}

	void OnBecameInvisible()
	{
		if(onInvisible){
			DestroyObject ();
		}
	}

	public void DestroyObject ()
	{
		if(destroyParent && transform.parent) {
			Destroy (transform.parent.gameObject);
		} else if(gameObject) {
			Destroy(gameObject);
		}
	}
}
