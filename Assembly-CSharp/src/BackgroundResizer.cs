/*
 * Scales a tk2d background sprite once at start by the visible half-width (orthographicSize times
 * aspect) over 4/3. For example, size 1 at 16:9 gives about 1.33.
 */
using UnityEngine;

public class BackgroundResizer : MonoBehaviour {
	
	const float spriteAspect = 4f / 3f;
	
	tk2dSprite bgSprite;
	
	void Start ()
	{
		ResizeBackground ();
	}
	
	void ResizeBackground ()
	{
		if(bgSprite == null) {
			bgSprite = GetComponent<tk2dSprite> ();
		}
	
		float scale = Camera.main.orthographicSize * Camera.main.aspect / spriteAspect;
		
		bgSprite.scale = new Vector3 (scale, scale, 1);
	}
}
