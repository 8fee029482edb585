/*
 * Reveals the current color's pictures one at a time in shuffled slots, playing a clip for each,
 * and then switches on every tk2dButton in the scene. Start shuffles the slot order and schedules
 * the first reveal after the color-name clip. ShowNextSprite then chains itself, placing one
 * picture through ShowSprite each time and advancing the shared counter n. A NextColor or
 * BackColor press made before the sequence ends reveals all remaining pictures at once. Only a
 * later press, or any press after all pictures are shown, loads ColorGame with the new color.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class SpriteGeneratorController : MonoBehaviour
{
  public GameObject template;
  public tk2dSprite bg;
  
  private int[] slotOrder;
  /// <summary>
  /// Counts the pictures already placed; it is the index into slotOrder, and n + 1 is the number in
  /// the next picture's sprite name.
  /// </summary>
  private int n;
  /// <summary>
  /// Set once every picture is placed, by the timed chain or by ShowAllSprites; it stops a pending
  /// ShowNextSprite and lets SelectScene change scene.
  /// </summary>
  private bool showAllSprites;
  private bool buttonPressedOnce;
  
  public int SpriteCount = 5;
  /// <summary>
  /// Pause in seconds added after each clip before the next picture appears.
  /// </summary>
  private float constTime = 0.3f;
  
  /// <summary>
  /// Five fixed slot centres; ShowSprite overwrites each slot's z with this object's z before use.
  /// </summary>
  private Vector3[] positions = new Vector3[] {
    new Vector3(-0.83f, 0.2f, 0),
    new Vector3(-0.83f, -0.65f, 0),
    new Vector3(0, -0.2f, 0),
    new Vector3(0.83f, 0.2f, 0),
    new Vector3(0.83f, -0.65f, 0),
  };
  
  private IEnumerator Start()
  {
    bg.color = GameColors.backgroundColors[(int)GameColors.CurrentColor];
    
    // slotOrder maps reveal order to slot: picture n goes to positions[slotOrder[n]], so SpriteCount
    // must not exceed the five positions.
    slotOrder = new int[SpriteCount];
    for (int i = 0; i < SpriteCount; i++) 
    {
      slotOrder[i] = i;
    }
    Shuffle(slotOrder);
    
    float sayColorTime = AudioManager.Instance.GetAudioClipLength(GameColors.CurrentColor.ToString());
    // The first picture waits for the name clip's length plus constTime, but the clip itself
    // starts 0.5 s later; with a 1 s clip, it plays from 0.5 to 1.5 s and the first picture
    // appears at 1.3 s.
    StartCoroutine(ShowNextSprite(sayColorTime + constTime));
    
    yield return new WaitForSeconds(0.5f);
    AudioManager.Instance.PlayClip(GameColors.CurrentColor.ToString());
  }
  
  public void SayColor()
  {
    AudioManager.Instance.PlayClip(GameColors.CurrentColor.ToString(), 1);
  }
  
  public void ScenePalette()
  {
    Application.LoadLevel("ColorSelect");
  }
  
  public void NextColor()
  {
    // Wraps forward among the first diffLevel colors: with diffLevel 5 and current color 4, (4 +
    // 1) % 5 gives 0.
    int num = ((int)GameColors.CurrentColor + 1) % MenuController.diffLevel;
    SelectScene(num);
  }
  
  public void BackColor()
  {
    // Adding diffLevel before the modulo keeps the result non-negative: current 0 with diffLevel 5
    // gives (0 - 1 + 5) % 5 = 4.
    int num = ((int)GameColors.CurrentColor - 1 + MenuController.diffLevel) % MenuController.diffLevel;
    SelectScene(num);
  }
  
  private IEnumerator ShowNextSprite(float delay)
  {
    yield return new WaitForSeconds(delay);
    // If ShowAllSprites ran during the wait, the remaining pictures are already placed, so the
    // chain stops here.
    if (showAllSprites) yield break;
    
    var sprite = ShowSprite();
    AudioManager.Instance.PlayClip(string.Format("{0}_{1}", sprite.ItemColor, sprite.Id));
    
    // ShowSprite has already incremented n, so this name matches the clip just played, and the
    // next picture comes constTime after that clip ends.
    float nextTime = AudioManager.Instance.GetAudioClipLength(string.Format("{0}_{1}", GameColors.CurrentColor, n)) + constTime;
    
    // After the last picture (n equals SpriteCount), no reveal is scheduled; buttons are enabled
    // once the last clip plus constTime has passed.
    if (n >= SpriteCount) 
    {
      showAllSprites = true;
      StartCoroutine(Wait(nextTime));
    }
    else 
    {
      StartCoroutine(ShowNextSprite(nextTime));
    }
  }

  private ColorGameItem ShowSprite()
  {
    // Writing z into the shared positions array keeps each new picture at this object's depth.
    positions[slotOrder[n]].z = transform.position.z;
    var go = (GameObject) Instantiate(template, positions[slotOrder[n]], Quaternion.identity);
    var s = go.GetComponent<tk2dSprite>();
    var c = go.GetComponent<ColorGameItem>();
    // Sprite names are 1-based: with n at 0, the first picture uses "<color>_1".
    s.SetSprite(string.Format("{0}_{1}", GameColors.CurrentColor, n + 1));
    c.ItemColor = GameColors.CurrentColor;
    c.Id = n + 1;
    n++;
    return c;
  }
  
  private void ShowAllSprites()
  {
    showAllSprites = true;
    // Starts at n so shown pictures are not duplicated; these are placed without clips, and the
    // buttons are enabled at once.
    for (int i = n; i < SpriteCount; i++) 
    {
      ShowSprite();
    }
    EnableButtons();
  }
  
  private IEnumerator Wait(float delay)
  {
    yield return new WaitForSeconds(delay);
    EnableButtons();
  }
  
  private void EnableButtons()
  {
    var allButtons = FindObjectsOfType(typeof(tk2dButton)).Cast<tk2dButton>().ToList();
    
    foreach (var button in allButtons)
    {
      if (!button.enabled) button.enabled = true;
    }
  }
  
  private void Shuffle(int[] arr)
  {
    // Fisher–Yates shuffle: walking from the end, each index swaps with a random index at or below
    // it, so every ordering is equally likely.
    for (int i = arr.Length-1; i > 0; i--)
    {
      // Range(int, int) excludes its upper bound, so j runs from 0 to i.
      int j = UnityEngine.Random.Range(0, i + 1);
      int t = arr[i];
      arr[i] = arr[j];
      arr[j] = t;
    }
  }
  
  private void SelectScene(int color)
  {
    // The first press during the reveal only completes it; changing scene needs a second press or
    // a finished reveal.
    if (buttonPressedOnce || showAllSprites)
    {
      GameColors.CurrentColor = (GameColors.Colors)color;
      Application.LoadLevel("ColorGame");
    }
    else
    {
      buttonPressedOnce = true;
      ShowAllSprites();
    }
  }
}
