/*
 * Lets the child paint the current wagon item by holding a colour button or a particle emitter
 * button. While a button is held, its auto-fire event calls OnItemColoring every frame.
 * OnItemColoring emits a particle and records the held colour index. At most once per frame it
 * starts AddItemColor, which hands all held indexes to the item at the end of the frame. Pressing
 * a button speaks the colour, and releasing it drops the index. Without the full version, a
 * coroutine loop presses a random colour by itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class ColoringButtonsController : MonoBehaviour
{
	public tk2dSprite[] coloringButtons;
	public GameObject[] emitters;
	private ParticleSystem[] particleSystems;
	public ColoringTrainController train;
	
	private int gameTimer
	{
		get {
			return PlayerPrefs.GetInt ("timer", 2);
		}
	}
	void Start()
	{
		UpdateColoringButtons ();
		UpdateEmitters ();
		if (!PurchaseManager.fullVersion) {
			StartCoroutine(StartAutoColoring(7f));
		}
	}

	/// <summary>
	/// Waits, holds a random colour for three seconds, releases it through OnButtonUp, then
	/// schedules itself again with a three-second delay. The loop runs for the whole life of the
	/// object: a 7 s pause first, then a 3 s hold followed by a 3 s pause, repeating.
	/// </summary>
	IEnumerator StartAutoColoring(float delay)
	{
		yield return new WaitForSeconds(delay);
		int colorIndex = UnityEngine.Random.Range (0, coloringButtons.Length);
		IEnumerator autoColoring = AutoColoring (colorIndex);
		StartCoroutine (autoColoring);
		yield return new WaitForSeconds(3f);
		StopCoroutine (autoColoring);
		OnButtonUp (colorIndex);
		StartCoroutine(StartAutoColoring(3f));
	}

	/// <summary>
	/// Does what a held auto-fire button does, calling OnItemColoring once per frame until
	/// StopCoroutine ends it.
	/// </summary>
	IEnumerator AutoColoring(int colorIndex)
	{
		while (true) {
			OnItemColoring (colorIndex);
			yield return new WaitForEndOfFrame();
		}
	}

	public void ButtonsOnOff(bool on)
	{
		for (int i = 0; i < coloringButtons.Length; i++) {
			coloringButtons[i].GetComponent<tk2dButton>().enabled = on;
		}
		for (int i = 0; i < emitters.Length; i++) {
			emitters[i].GetComponent<tk2dButton>().enabled = on;
		}
	}

	/// <summary>
	/// Button i stands for ColoringColors value i, so the button order must match the enum. An
	/// empty array hides every marker child.
	/// </summary>
	public void SetCurrentColorParts(GameColors.ColoringColors[] colorParts)
	{
		for (int i = 0; i < coloringButtons.Length; i++) {
			if (colorParts.Contains((GameColors.ColoringColors)i)){
				coloringButtons[i].transform.GetChild(0).gameObject.SetActive(true);
			}else {
				coloringButtons[i].transform.GetChild(0).gameObject.SetActive(false);
			}
		}
	}

	private void UpdateColoringButtons()
	{
		for (int i = 0; i < coloringButtons.Length; i++) {

			tk2dButton btn = coloringButtons[i].GetComponent<tk2dButton>();
			// Each lambda needs its own copy of the index. Capturing i directly would leave every
			// handler with the final loop value.
			int idx = i;

			btn.ButtonAutoFireEvent += (source) =>
			{
				coloringButtons[idx].color = Color.grey;
				OnItemColoring(idx);				
			};
			btn.ButtonDownEvent += (source) =>
			{
				OnButtonDown(idx);
			};
			btn.ButtonUpEvent += (source) =>
			{
				coloringButtons[idx].color = Color.white;
				OnButtonUp(idx);
			};
		}
	}

	private void UpdateEmitters()
	{
		particleSystems = new ParticleSystem[emitters.Length];
		for (int i = 0; i < emitters.Length; i++) {
			particleSystems[i] = emitters[i].GetComponentInChildren<ParticleSystem>();
			// Emitter i takes colour i of GameColors.coloringColors, so emitters must be ordered
			// like the colours.
			particleSystems[i].startColor = GameColors.coloringColors[i].ColorRGB;
			tk2dSprite sprite = emitters[i].GetComponentInChildren<tk2dSprite>();
			tk2dButton btn = emitters[i].GetComponent<tk2dButton>();
			
			int idx = i;
			
			btn.ButtonAutoFireEvent += (source) =>
			{
				sprite.color = Color.grey;
				OnItemColoring(idx);				
			};

			btn.ButtonDownEvent += (source) =>
			{
				OnButtonDown(idx);
			};

			btn.ButtonUpEvent += (source) =>
			{
				sprite.color = Color.white;
				OnButtonUp(idx);
			};
		}
	}
	#region InputHandler

	/// <summary>
	/// Holds the indexes of all colours currently held down. It is a list so that several pressed
	/// buttons can be mixed.
	/// </summary>
	private List<int> paintColorIndexes = new List<int>();

	private void OnButtonUp(int index)
	{
		paintColorIndexes.Remove (index);
	}

	private void OnButtonDown(int index)
	{
		// The clip name is the enum name followed by "_s".
		AudioManager.Instance.PlayClipWithVolumeScale(string.Format("{0}_s",((GameColors.ColoringColors)index).ToString()),0.6f);
	}

	private void OnItemColoring(int index)
	{
		
		// CurrentItem is null while the train moves or waits after a success, so input in those
		// moments paints nothing.
		if (train.CurrentItem != null) {
			particleSystems[index].Emit(1);
			
			if (!paintColorIndexes.Contains(index)) {
				paintColorIndexes.Add(index);
			}
			
			// When several buttons fire in the same frame, only the first one starts AddItemColor.
			// The later ones just add their indexes before the frame ends.
			if (!isAnyPressed) {
				StartCoroutine (AddItemColor (index));
			} 
		}				
	}
	private bool isAnyPressed = false;

	/// <summary>
	/// Waits until the end of the frame so that every auto-fire call of this frame has added its
	/// index. It checks CurrentItem again because the item may have finished in the meantime.
	/// </summary>
	IEnumerator AddItemColor(int index)
	{
		isAnyPressed = true;
		yield return new WaitForEndOfFrame ();
		if (train.CurrentItem != null) {
			train.CurrentItem.AddColor (paintColorIndexes);
		}
		isAnyPressed = false;
	}
	
	#endregion
}
