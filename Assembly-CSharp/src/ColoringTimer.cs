/*
 * Fires onTimerEvent once, when seconds since level load reach the PlayerPrefs "timer" minutes
 * (default 2). A stored 0 disables it.
 */
using UnityEngine;
using System;

public class ColoringTimer : MonoBehaviour {

	private int timer;
	private int gameTimer
	{
		get {
			return PlayerPrefs.GetInt ("timer", 2);
		}
	}

	private bool timerEnabled;

	public event Action onTimerEvent;

	// Use this for initialization
	void Start () {
		if (gameTimer != 0) {
			timer = gameTimer * 60;
			timerEnabled = true;
		} else {
			timerEnabled = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Measures from level load, not from Start.
		if (timerEnabled && Time.timeSinceLevelLoad >= timer) {
			timerEnabled = false;
			if (onTimerEvent != null) {
				onTimerEvent.Invoke();
			}
		}
	}
}
