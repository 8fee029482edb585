/*
 * Runs a level countdown from the "timer" preference in minutes, which defaults to 2. A nonzero
 * value tints the timer sprite green, scales its animation speed and loads FindScore after that
 * many minutes. A value of 0 deactivates the timer object instead.
 */
using UnityEngine;
using System.Collections;

public class Timer : MonoBehaviour 
{
  public tk2dSprite sprTimer;

  private int gameTimer
  {
    get { return PlayerPrefs.GetInt("timer", 2); }
  }

  private void Start()
  {
    if (gameTimer != 0)
    {
      sprTimer.color = Color.green;
      // Speed is 1 / minutes: a 2-minute timer plays the clip at 0.5, taking twice its normal
      // length.
      sprTimer.animation[sprTimer.animation.clip.name].speed = 1.0f / gameTimer;
      StartCoroutine(EndLevel(gameTimer));
    }
    else
    {
      gameObject.SetActive(false);
    }
  }
  
  private IEnumerator EndLevel(int time)
  {
    yield return new WaitForSeconds(time * 60);
    Application.LoadLevel("FindScore");
  }
}
