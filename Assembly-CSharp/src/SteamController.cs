/*
 * Runs two ColorAnimators sprite animations back to back, using showTime and then hideTime,
 * starting the second from the first's callback and destroying the game object when the second
 * finishes.
 */
using UnityEngine;

public class SteamController : MonoBehaviour
{
  public tk2dSprite sprite;
  public float showTime = 2f;
  public float hideTime = 2f;
  
  private void Start()
  {
    ColorAnimators.StartSpriteAnimation(sprite, 0.8f, showTime, 0, () => 
    {
      ColorAnimators.StartSpriteAnimation(sprite, 0, hideTime, 0.05f, () => 
      {
        Destroy(gameObject);
      });
    });
  }
}
