/*
 * Spawns background decoration prefabs, each with a random sprite name, a random scale and an
 * optional horizontal flip. Start can first place three of them at fixed x positions. A coroutine
 * then adds one at the generator's position after each random wait between timeMin and timeMax,
 * and GenerateNow adds one at once.
 */
using UnityEngine;
using System.Collections;

public class BgGeneratorController : MonoBehaviour {

	public GameObject background;
	public string[] spriteNames;
	public float scaleMin = 0.8f;
	public float scaleMax = 1f;

	public float timeMin;
	public float timeMax;
	
	public bool startGenerate = true;
	public bool rndHFlip;

	Transform myTransform;

	int count;

	// Use this for initialization
	void Start ()
	{
		myTransform = transform;
		
		if(startGenerate) {
			for (int i = 0; i < 3; i++) {
				NewSprite (i);
			}
		}
		
		StartCoroutine (CoUpdate ());
	}
	
	IEnumerator CoUpdate ()
	{
		while(true) {
			yield return new WaitForSeconds (Random.Range (timeMin, timeMax));
			NewSprite (-1);
		}
	}
	
	public void GenerateNow ()
	{
		NewSprite (-1);
	}

	public float speed = 1f;

	void NewSprite (int i)
	{
		// Index i picks one of these x values for the three initial sprites; -1 keeps the
		// generator's own x.
		float[] xPosition = new float[]{ -1.2f, 0.4f ,2.0f };

		string sprite = spriteNames [Random.Range (0, spriteNames.Length)];

		Vector3 pos = myTransform.position;

		if(i != -1) {
			pos.x = xPosition [i];
		}
		
		// Every second spawn is moved 0.1 back in z, so consecutive sprites never share a depth.
		if(count % 2 == 1) { 
			pos.z += 0.1f;
		}
		
		GameObject spriteObj = (GameObject)Instantiate (background, pos, Quaternion.identity);

		// Sets the speed of the prefab's default animation clip, so the prefab needs an Animation
		// component with a clip.
		spriteObj.animation [spriteObj.animation.clip.name].speed = speed;


		float scale = Random.Range (scaleMin, scaleMax);
		
		tk2dSprite spr = spriteObj.GetComponentInChildren<tk2dSprite> ();
		
		spr.scale = new Vector3 (scale, scale, scale);
		spr.SetSprite (sprite);
		
		// The integer Random.Range excludes its upper bound, so this yields 0 or 1 and flips about
		// half the sprites.
		if(rndHFlip && Mathf.RoundToInt (Random.Range (0, 2)) == 1) {
			spr.FlipX = true;
		}
		
		count++;
	}
}
