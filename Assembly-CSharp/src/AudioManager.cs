/*
 * Plays game sound effects through one persistent AudioManager and sets the music volume on the
 * main camera. Awake and each scene load run Init, which applies the volumes and, in the two game
 * scenes, preloads every clip under Sounds/game. The play methods resolve a clip name through
 * Preload, which caches clips by name and falls back to language folders. UpdateSounds empties
 * that cache after a language change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour {

	private static AudioManager instance;
	
	public static AudioManager Instance
	{
		get
		{
			if (instance == null)
			{ 
				// Lazily finds an existing manager; if there is none, creates one on a new object
				// together with the AudioSource it plays through.
				instance = FindObjectOfType(typeof(AudioManager)) as AudioManager;

				if (instance == null)
				{
					GameObject newInstanceObject = new GameObject("AudioManager");
					newInstanceObject.AddComponent<AudioSource>();
					instance = newInstanceObject.AddComponent<AudioManager>();
				}
			}
			return instance;
		}
		
		set 
		{ 
			instance = value; 
		}
	}
	
	private AudioSource _audio;
	
	private Dictionary<string, AudioClip> soundsDict = new Dictionary<string, AudioClip>();
	
	public AudioSource audio {
		get {
			if(_audio == null) {
				_audio = GetComponent<AudioSource>();
			}
			return _audio;
		}
	}
	
	string lng;
	
	/// <summary>
	/// Gate for the delayed PlayClip overload; it is false while a clip started by that overload is
	/// within its delay.
	/// </summary>
	bool playNext = true;
	
	float soundVol {
		get {
			return 1f;
		}
	}
	
	float musicVol {
		get {
			// Stored in PlayerPrefs under "music", defaulting to 0.5.
			return PlayerPrefs.GetFloat ("music", 0.5f);
		}
		
		set {
			PlayerPrefs.SetFloat ("music", value);
			PlayerPrefs.Save ();
		}
	}

	
	void Awake ()
	{
		Init ();

		DontDestroyOnLoad (this.gameObject);
	}
	
	void OnLevelWasLoaded (int level)
	{
		Init ();
	}

	public void Init ()
	{
		audio.volume = soundVol;
		if(Camera.main.audio){
			Camera.main.audio.volume = musicVol;
		}
		
		lng = Localization.Instance.GetLanguageStringUs ();
		
		// Fills the cache for these two scenes; names that are already cached keep their existing
		// entry.
		if(Application.loadedLevelName == "TrainGame" || Application.loadedLevelName == "FindGame") {
			Object [] clips = Resources.LoadAll("Sounds/game", typeof(AudioClip));

			foreach (Object m in clips) {
				if(!soundsDict.ContainsKey (m.name)){
					soundsDict.Add (m.name, (AudioClip)m);
				}
			}
		}
		
		SharedConfig.Instance.FMP.LogView ("Scene", Application.loadedLevelName);
	}
	
	public void UpdateSounds ()
	{
		lng = Localization.Instance.GetLanguageStringUs ();
		
		// After clearing, later Preload calls look up clips again under the new language folder.
		soundsDict.Clear ();
		
		Resources.UnloadUnusedAssets ();
	}
	
	/// <summary>
	/// Lookup order is Sounds/game/name, then Sounds/&lt;lng&gt;/name, then Sounds/us/name, the
	/// last only when lng is "en". The entry is added even when every lookup fails, so a missing
	/// clip is cached as null and not searched for again.
	/// </summary>
	void Preload (string name)
	{
		if (soundsDict.ContainsKey (name)) {
			return;
		}
		
		AudioClip clip = (AudioClip)Resources.Load(string.Format("Sounds/game/{0}", name), typeof(AudioClip));
		
		soundsDict.Add (name, clip);
		
		if(soundsDict [name] == null) {
			soundsDict [name] = (AudioClip)Resources.Load(string.Format("Sounds/{0}/{1}", lng, name), typeof(AudioClip));
			
			if(soundsDict [name] == null && lng == "en") {
				soundsDict [name] = (AudioClip)Resources.Load(string.Format("Sounds/{0}/{1}", "us", name), typeof(AudioClip));
			}
		}
	}

	public float GetAudioClipLength (string name)
	{
		Preload (name);

		if (soundsDict.ContainsKey (name) && soundsDict [name] != null) {
			return soundsDict [name].length;
		}
		// Returns 1 second when no clip was found.
		return 1;
	}
	
	public void PlayClip (string name)
	{
		Preload (name);
		
		if (soundsDict.ContainsKey (name)) {
			audio.PlayOneShot (soundsDict [name]);
		}
	}
	
	public void PlayClipWithVolumeScale (string name, float volume = 1)
	{
		Preload (name);
		
		if (soundsDict.ContainsKey (name)) {
			audio.PlayOneShot (soundsDict [name], volume);
		}
	}
	
	/// <summary>
	/// Returns whether the gate was open at the call. Example with delay 0.5: a call at t=0 plays
	/// and returns true; a call at t=0.2 returns false and plays nothing; a call at t=0.6 plays
	/// again. The one-argument PlayClip ignores this gate.
	/// </summary>
	public bool PlayClip (string name, float delay)
	{
		bool result = playNext;
		StartCoroutine (Play (name, delay));
		return result;
	}
	
	IEnumerator Play (string name, float delay)
	{
		Preload (name);
		
		if(soundsDict.ContainsKey (name) && playNext) {
			audio.PlayOneShot (soundsDict [name]);
			
			playNext = false;
			yield return new WaitForSeconds (delay);
			playNext = true;
		}
	}
}
