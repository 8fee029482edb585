/*
 * Makes a colored item that plays a sound when tapped. Start reads ItemColor, which must be set
 * first, and tints the first child sprite with backgroundColors at that index; SpriteClick plays a
 * clip and enlarges the button when it plays.
 */
using UnityEngine;

public class ColorGameItem : MonoBehaviour
{
    private tk2dButton button;

    public GameColors.Colors ItemColor { get; set; }
    public int Id { get; set; }
    
    void Start()
    {
        button = GetComponent<tk2dButton>();

        transform.GetChild(0).GetComponent<tk2dSprite>().color = GameColors.backgroundColors[(int)ItemColor];
    }

    public void SpriteClick()
    {
        // The clip key joins the enum name and Id, so ItemColor gr with Id 2 asks for "gr_2"; a
        // false return resets the button scale to 1.
        if (AudioManager.Instance.PlayClip(string.Format("{0}_{1}", ItemColor, Id), 1))
        {
            button.targetScale = 1.1f;
            animation.Play("ColorSpriteLight");
        }
        else
        {
            button.targetScale = 1;
        }
    }
}
