/*
 * Extension methods that fade tk2d sprites and text meshes by animating alpha, or tween a sprite's
 * whole color. They run as coroutines on the target component itself. Each alpha fade moves at a
 * constant rate toward the target and stops, calling the optional callback, when the target is
 * reached or the time runs out. A startAlpha below 0 means "start from the current alpha"; the two
 * classes differ in when that alpha is read, at the call or after the delay.
 */
using System.Collections;
using UnityEngine;
using System;

public static class ColorAnimators
{

  #region Sprite
  /// <summary>
  /// Fades from the current alpha to alpha over time seconds, with no delay and no callback.
  /// </summary>
  public static void StartSpriteAnimation (this tk2dSprite self, float alpha, float time)
  {
    self.StartSpriteAnimation (alpha, -1, time, 0, null);
  }
  
  public static void StartSpriteAnimation (this tk2dSprite self, float alpha, float time, float startDelay)
  {
    self.StartSpriteAnimation (alpha, -1, time, startDelay, null);
  }
  
  public static void StartSpriteAnimation (this tk2dSprite self, float alpha, float time, float startDelay, Action onEndAnimation)
  {
    self.StartCoroutine (AlphaAnimation (self, alpha, -1, time, startDelay, onEndAnimation));
  }
  
  public static void StartSpriteAnimation (this tk2dSprite self, float alpha, float startAlpha, float time, float startDelay, Action onEndAnimation)
  {
    self.StartCoroutine (AlphaAnimation (self, alpha, startAlpha, time, startDelay, onEndAnimation));
  }
  
  /// <summary>
  /// The coroutine runs on the sprite, so disabling or destroying the sprite stops it and the
  /// callback never fires.
  /// </summary>
  static IEnumerator AlphaAnimation (tk2dSprite sprite, float alpha, float startAlpha, float time, float delay, Action onEndAnimation)
  {
    float spriteAlpha = startAlpha;

    // The current alpha is captured before the delay, so any alpha change made during the delay is
    // overwritten by the first frame of the fade.
    if(startAlpha < 0) {
      spriteAlpha = sprite.color.a;
    } else {
      Color color = sprite.color;
      color.a = startAlpha;
      sprite.color = color;
    }

    yield return new WaitForSeconds (delay);

		bool show = true;

    // The direction is fixed from the start value; an equal start and target counts as showing and
    // ends on the first frame.
    if (spriteAlpha > alpha) {
      show = false;
    }

    Color cl = sprite.color;

    // step is the alpha change per second. Example: fading from 0 to 1 over 0.5 s gives step 2,
    // about +0.033 per frame at 60 fps, ending after about 30 frames. If time is 0, the loop never
    // runs and the callback fires with the alpha unchanged.
    float step = (alpha - spriteAlpha) / time;

    float counter = 0;

    // counter advances after each yield, so the loop also ends after time seconds if the alpha is
    // still short of the target; the callback runs in that case too.
    while (counter < time) {

      spriteAlpha += step * Time.deltaTime;

      cl.a = spriteAlpha;
      sprite.color = cl;

      if (show && spriteAlpha >= alpha) {
        if (onEndAnimation != null) {
          onEndAnimation ();
        }
        yield break;
      }

      if (!show && spriteAlpha <= alpha) {
        if (onEndAnimation != null) {
          onEndAnimation ();
        }
        yield break;
      }

      yield return null;
      counter += Time.deltaTime;
    }

    if (onEndAnimation != null) {
      onEndAnimation ();
    }
  }
  
  public static void StartSpriteAnimationColor (this tk2dSprite self, Color32 color, float time, float startDelay, Action onEndAnimation)
  {
    // StopAllCoroutines halts every coroutine on this sprite, including alpha fades started by
    // these classes. The color tween therefore replaces any running animation, and those
    // animations' callbacks never run.
    self.StopAllCoroutines ();
    self.StartCoroutine (ColorAnimation (self, color, time, startDelay, onEndAnimation));
  }
  
  static IEnumerator ColorAnimation (tk2dSprite sprite, Color32 color, float time, float delay, Action onEndAnimation)
  {
		
    yield return new WaitForSeconds (delay);
		
    Color32 spriteColor = sprite.color;

		// time becomes the lerp increment per tick, giving about 3*time ticks 0.03 s apart.
		// Example: time 1 gives 1/3 per tick, reaching 1 on the third tick about 0.06 s after the
		// delay.
		time = 1f / (time * 3f);
    
		float t = 0;
    while (true) {
        
      t += time;
      sprite.color = Color32.Lerp (spriteColor, color, t);
      // Color32.Lerp clamps t, so the last tick lands exactly on the target color.
      if (t >= 1) {
        if (onEndAnimation != null) {
          onEndAnimation ();
        }
        break;
      }
			
      yield return new WaitForSeconds (0.03f);
    }
  }
  #endregion
}

/// <summary>
/// Same alpha fade for sprites with shared end checks, plus a SetAlpha helper and overloads for
/// tk2dTextMesh.
/// </summary>
public static class AlphaAnimator
{
	#region Sprite
	/// <summary>
	/// Changes alpha immediately and keeps the RGB values.
	/// </summary>
	public static void SetAlpha (this tk2dSprite self, float alpha)
	{
		Color color = self.color;
		color.a = alpha;
		self.color = color;
	}
	
	public static void StartAnimation (this tk2dSprite self, float alpha, float time)
	{
		self.StartAnimation (alpha, -1, time, 0, null);
	}
	
	public static void StartAnimation (this tk2dSprite self, float alpha, float time, float startDelay)
	{
		self.StartAnimation (alpha, -1, time, startDelay, null);
	}
	
	public static void StartAnimation (this tk2dSprite self, float alpha, float time, float startDelay, Action onEndAnimation)
	{
		self.StartAnimation (alpha, -1, time, startDelay, onEndAnimation);
	}
	
	public static void StartAnimation (this tk2dSprite self, float alpha, float startAlpha, float time, float startDelay, Action onEndAnimation)
	{
		self.StartCoroutine (AlphaAnimation (self, alpha, startAlpha, time, startDelay, onEndAnimation));
	}
	
	static IEnumerator AlphaAnimation (tk2dSprite sprite, float alpha, float startAlpha, float time, float delay, Action onEndAnimation)
	{
		float spriteAlpha = startAlpha;
		
		// A negative startAlpha leaves the sprite untouched here and reads its alpha only after
		// the delay. A change made during the delay therefore becomes the fade's starting point.
		if(startAlpha >= 0) {
			Color color = sprite.color;
			color.a = startAlpha;
			sprite.color = color;
		}
		
		yield return new WaitForSeconds (delay);
		
		if(startAlpha < 0) {
			spriteAlpha = sprite.color.a;
		}
		
		bool show = true;
		
		if (spriteAlpha > alpha) {
			show = false;
		}
		
		Color cl = sprite.color;
		
		float step = (alpha - spriteAlpha) / time;
		
		float counter = 0;
		
		while (counter < time) {
			
			spriteAlpha += step * Time.deltaTime;
			
			cl.a = spriteAlpha;
			sprite.color = cl;
			
			if(GetAlphaState (show, spriteAlpha, alpha)) {
				OnEndAnimation (onEndAnimation);
				yield break;
			}
			
			yield return null;
			counter += Time.deltaTime;
		}
		
		OnEndAnimation (onEndAnimation);
	}
	#endregion

	#region Text
	public static void StartAnimation (this tk2dTextMesh self, float alpha, float time)
	{
		self.StartAnimation (alpha, -1, time, 0, null);
	}
	
	public static void StartAnimation (this tk2dTextMesh self, float alpha, float time, float startDelay)
	{
		self.StartAnimation (alpha, -1, time, startDelay, null);
	}
	
	public static void StartAnimation (this tk2dTextMesh self, float alpha, float time, float startDelay, Action onEndAnimation)
	{
		self.StartAnimation (alpha, -1, time, startDelay, onEndAnimation);
	}
	
	public static void StartAnimation (this tk2dTextMesh self, float alpha, float startAlpha, float time, float startDelay, Action onEndAnimation)
	{
		self.StartCoroutine (AlphaAnimationText (self, alpha, startAlpha, time, startDelay, onEndAnimation));
	}
	
	/// <summary>
	/// Works like the sprite fade, but Commit is called after every color change so the text mesh
	/// is rebuilt with the new color.
	/// </summary>
	static IEnumerator AlphaAnimationText (tk2dTextMesh text, float alpha, float startAlpha, float time, float delay, Action onEndAnimation)
	{
		float textAlpha = startAlpha;
		
		if (startAlpha >= 0) {
			Color color = text.color;
			color.a = startAlpha;
			text.color = color;
			text.Commit ();
		}

		yield return new WaitForSeconds (delay);

		if (startAlpha < 0) {
			textAlpha = text.color.a;
		}

		bool show = true;
		
		if (textAlpha > alpha) {
			show = false;
		}
	
		Color cl = text.color;

		float step = (alpha - textAlpha) / time;

		float counter = 0;

		while (counter < time) {

			textAlpha += step * Time.deltaTime;

			cl.a = textAlpha;
			text.color = cl;

			text.Commit ();

			if(GetAlphaState (show, textAlpha, alpha)) {
				OnEndAnimation (onEndAnimation);
				yield break;
			}
			
			yield return null;
			counter += Time.deltaTime;
		}

		OnEndAnimation (onEndAnimation);
	}

	#endregion
	
	
	/// <summary>
	/// True once the alpha has reached or passed the target in the fade's direction. For example,
	/// fading out to 0.2, a value of 0.19 returns true.
	/// </summary>
	static bool GetAlphaState (bool show, float spriteAlpha, float alpha)
	{
		if(show && spriteAlpha >= alpha) {
			return true;
		}
		
		if(!show && spriteAlpha <= alpha) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Runs the callback only when one was given.
	/// </summary>
	static void OnEndAnimation (Action action)
	{
		if(action != null) {
			action ();
		}
	}
} // class
