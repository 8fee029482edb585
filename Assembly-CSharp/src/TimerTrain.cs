/*
 * Ends a timed train round. Start turns the "timer" preference, which defaults to 2 minutes, into
 * seconds and lights this object's children one by one at even intervals. A value of 0 hides the
 * parent and clears timerEnabled. Update compares time since level load with the limit and removes
 * background generator components 5 s and 1 s before the end. At the end it clears the items,
 * parks and disables the trains, stops generation, plays the finishing animations and later
 * enables the score.
 */
using UnityEngine;
using System.Collections;

public class TimerTrain : MonoBehaviour 
{
  public GameObject rails;
  public GameObject station;
  public GameObject train;
  public TrainGeneratorController generator;
  public BgGeneratorController steamGenerator;
  public BgGeneratorController bushTopGenerator1;
  public BgGeneratorController bushTopGenerator2;
  public BgGeneratorController weedGenerator;
  public GameObject score;
  public GameObject destroyParticle;
  
  private int timer;
  /// <summary>
  /// Static so other code can read whether the round is still timed; clearing it at the end makes
  /// the ending block in Update run only once.
  /// </summary>
  public static bool timerEnabled;
  private float nextLightTime;
  private int nextLight;
  private int lightsCount;
  private GameObject[] lights;

  private int gameTimer
  {
    get { return PlayerPrefs.GetInt("timer", 2); }
  }
  
  private void Start()
  {
    if (gameTimer != 0)
    {
      timer = (gameTimer) * 60;
      timerEnabled = true;
      
      lightsCount = transform.childCount;
      lights = new GameObject[lightsCount];
      
      for (int i=0; i<lightsCount; i++)
      {
        lights[i] = transform.GetChild(i).gameObject;
      }
      
      // Integer division: a 120 s round with 7 lights gives 17 s per light, so the last light
      // turns on at 102 s.
      nextLightTime = timer / lightsCount;
      StartCoroutine(NextLight());
    }
    else
    {
      timerEnabled = false;
      transform.parent.gameObject.SetActive(false);
    }
  }
  
  private IEnumerator NextLight()
  {
    // Each call lights the next child at once, waits, then restarts itself until every child is
    // lit, so the first light is on from the start.
    lights[nextLight].SetActive(true);
    nextLight++;
    
    yield return new WaitForSeconds(nextLightTime);
    
    if (nextLight < lights.Length)
      StartCoroutine(NextLight());
  }
    
  private void Update()
  {
    if (timerEnabled)
    {
      // Destroy here removes only the BgGeneratorController components, so their objects stay but
      // stop generating.
      if (Time.timeSinceLevelLoad > timer - 5)
      {
        Destroy(bushTopGenerator1);
        Destroy(bushTopGenerator2);
        Destroy(steamGenerator);
      }
      
      if (Time.timeSinceLevelLoad > timer - 1)
      {
        Destroy(weedGenerator);
      }
      
      if (Time.timeSinceLevelLoad > timer)
      {
        timerEnabled = false;
        
        var items = (TrainGameItem[]) FindObjectsOfType(typeof(TrainGameItem));
        foreach (var item in items)
        {
          item.DestroyItem(destroyParticle);
        }
        
        var trains = (TrainController[]) FindObjectsOfType(typeof(TrainController));
        foreach (var train in trains)
        {
          // Each train snaps to its slot before being disabled, so its Update no longer moves it.
          train.DefaultPosition();
          train.enabled = false;
        }
        
        generator.enabled = false;
        
        station.transform.parent.animation.Play();
        train.animation.Play();
        transform.parent.animation.Play();
        // The weed pieces are reparented half a second later, the generators stop now, and the
        // score appears after 7 s.
        StartCoroutine(WaitWeed(0.5f));
        StopAllGenerators();
        StartCoroutine(Score(7f));
      }
    }
  }
  
  private void StopAllGenerators()
  {
    // Together with the second scaling, the music ends at 0.75 × 0.5 = 0.375 of its earlier volume
    // before the finish clip.
    Camera.main.audio.volume *= 0.75f;
    
    rails.animation.Stop();
    // Reparenting to the station makes the rails follow the station's animation instead of their
    // own.
    rails.transform.parent = station.transform;
    
    var gens = FindObjectsOfType(typeof(BgGeneratorController));
    for (int i=0; i<gens.Length; i++)
    {
      Destroy(gens[i]);
    }
    
    Camera.main.audio.volume *= 0.5f;
    AudioManager.Instance.PlayClip("finish");
  }
  
  private IEnumerator WaitWeed(float waitTime)
  {
    yield return new WaitForSeconds(waitTime);
  
    GameObject[] allWeed = GameObject.FindGameObjectsWithTag("Weed");
    foreach (GameObject weed in allWeed)
    {
      weed.animation.Stop();
      weed.transform.parent = station.transform;
    }
  }
    
  private IEnumerator Score(float waitTime)
  {
    yield return new WaitForSeconds(waitTime);
    
    score.GetComponent<ScoreController>().enabled = true;
    
    // Stops every Animation under the train once the score is enabled.
    Animation[] anim = train.GetComponentsInChildren<Animation>();
    foreach (Animation an in anim)
    {
      an.Stop();
    }
    
    AudioManager.Instance.PlayClip("gudok");
  }
}
