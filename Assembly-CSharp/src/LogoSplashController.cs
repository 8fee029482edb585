/*
 * Logo splash that survives the next scene load. After that load it animates the splash sprite
 * through ColorAnimators, passing a delegate that destroys this object. The background sprite is
 * animated the same way if it is assigned; otherwise the object's own Animation plays.
 */
using UnityEngine;

public class LogoSplashController : MonoBehaviour
{
    public tk2dSprite splash;
    public tk2dSprite bizSparkLogo;
    public tk2dSprite background;
    private float animationTime = 1f;

    void Awake()
    {
        bizSparkLogo.gameObject.SetActive(false);
        DontDestroyOnLoad(gameObject);
    }

    void OnLevelWasLoaded(int level)
    {
        ColorAnimators.StartSpriteAnimation(splash, 0, animationTime, 0, delegate()
        {
            Destroy(gameObject);
        });

        if (background)
        {
            ColorAnimators.StartSpriteAnimation(background, 0, animationTime, 0, null);
        }
        else
        {
            animation.Play();
        }
    }
}
