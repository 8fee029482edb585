/*
 * Makes the locomotive answer taps. A touch that begins on its own collider puffs steam and plays
 * the whistle. The next flag blocks another whistle until the clip length has passed. The train
 * controller starts and stops the wheel animations.
 */
using UnityEngine;
using System.Collections;

public class ColoringLocoController : MonoBehaviour
{
	public GameObject[] wheels;
	public BgGeneratorController steamGenerator;
	private Collider myCollider;
	private bool next = true;

	void Start()
	{
		myCollider = collider;
		// The handler is added to a static event here and removed in OnDestroy, so a destroyed
		// locomotive is not called.
		InputDetector.OnTouch += OnTouch;
	}

	public void StartMovingAnimation()
	{
		foreach (var item in wheels) {
			item.animation.Play ();
		}
	}

	public void StopMovingAnimation()
	{
		foreach (var item in wheels) {
			item.animation.Stop ();
		}
	}

	private void OnTouch(Ray ray, TouchPhase phase)
	{
		RaycastHit hit;
		if (phase == TouchPhase.Began && Physics.Raycast(ray, out hit) && hit.collider == myCollider) {
			steamGenerator.GenerateNow();
			if (next) {
			AudioManager.Instance.PlayClip("gudok");
			StartCoroutine(WaitNext());
			}
		}
	}

	private IEnumerator WaitNext()
	{
		next = false;
		yield return new WaitForSeconds(AudioManager.Instance.GetAudioClipLength("gudok"));
		next = true;
	}

	void OnDestroy()
	{
		InputDetector.OnTouch -= OnTouch;
	}
}
