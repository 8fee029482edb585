/*
 * Drives one paintable item in the colouring game. The caller first calls Init with a start
 * colour, the index of the target palette entry and a callback, then sends colour presses through
 * AddColor. AddColor moves the sprite colour one step toward the pressed colour on each call and
 * snaps to the target once the colour comes close enough. AddColorInHsl is a second path: it blends
 * in HSL space, plays a sound graded by how close the colour is, and then checks for the nearest
 * palette entry. Both paths fire the callback on a match, and tapping the item's collider replays
 * its animation.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ColoringGameItem : MonoBehaviour
{
    /// <summary>
    /// Colour vectors here hold 0–255 per channel. A rule applies only when the added colour equals
    /// toc, and it then steers mixing that starts near 'from' toward 'via' first.
    /// </summary>
    class Rule
    {
        public Vector3 from;
        public Vector3 to;
        public Vector3 via;
        public Color32 toc;

        public Rule(Color32 cFrom, Color32 cTo, Color32 cVia)
        {
            toc = cTo;
            from = ctov(cFrom);
            to = ctov(cTo);
            via = ctov(cVia);
        }

        /// <summary>
        /// Unity Color channels run from 0 to 1, so they are scaled to the 0–255 range that the
        /// Color32 overload yields; both overloads must agree before their vectors are subtracted.
        /// </summary>
        public static Vector3 ctov(Color clr)
        {
            return new Vector3(clr.r*255, clr.g*255, clr.b*255);
        }

        public static Vector3 ctov(Color32 clr)
        {
            return new Vector3(clr.r, clr.g, clr.b);
        }

        public static bool ceqc(Color32 c1, Color32 c2)
        {
            return c1.r == c2.r && c1.g == c2.g && c1.b == c2.b;
        }

        /// <summary>
        /// Truncates toward zero before clamping: 254.9 gives 254, -3.2 gives 0, and 300 gives 255.
        /// </summary>
        public static byte clampToByte(float f)
        {
            int i = (int)f;
            if (i < 0)
                return 0;
            if (i > 255)
                return 255;

            return (byte)i;
        }

        public static Color32 vtoc32(Vector3 v)
        {
            return new Color32(clampToByte(v.x), clampToByte(v.y), clampToByte(v.z), 255);
        }
    }

    /// <summary>
    /// Squared RGB distance limit used by MatchColor; it equals the first band in colorDistances.
    /// </summary>
    const int minColorDistance = 1800;

    /// <summary>
    /// Stays -1 until Init runs. RightItemColor indexes the palette with it, so the palette lookups
    /// fail before Init.
    /// </summary>
    int rightColorIndex = -1;

    tk2dSprite sprite;

    /// <summary>
    /// Ascending squared-distance bands for GetSoundIndex; the position of a band is the sound
    /// number.
    /// </summary>
    int[] colorDistances = { minColorDistance, 2000, 4000, 8000, 16000, 32000, 64000 };

    System.Action onRightColor;

    Color32 itemColor;

    int lastSoundIndex = -1;

    Collider myCollider;

    List<Rule> rules = new List<Rule>()
    {
        new Rule (GameColors.Blue, GameColors.Red, GameColors.Magenta),
        new Rule (GameColors.Red, GameColors.Blue, GameColors.Magenta),
        new Rule (GameColors.Blue, GameColors.Green, GameColors.Cyan),
        new Rule (GameColors.Green, GameColors.Blue, GameColors.Cyan),
        new Rule (GameColors.Green, GameColors.Red, GameColors.BrownDark),
        new Rule (GameColors.Red, GameColors.Green, GameColors.BrownDark),
        new Rule (GameColors.Blue, GameColors.White, GameColors.Cyan),
        new Rule (GameColors.White, GameColors.Blue, GameColors.Cyan),
    };

    public GameColors.ColoringColor RightItemColor
    {
        get{ return GameColors.coloringColors[rightColorIndex]; }
    }

    public int RightColorIndex
    {
        get{ return rightColorIndex; }
    }

    public float ColorSoundLength
    {
        get{ return AudioManager.Instance.GetAudioClipLength(RightItemColor.SoundColor); }
    }

    /// <summary>
    /// Init has to run before Start, for example right after instantiation. Otherwise the item
    /// shows the default colour and never matches.
    /// </summary>
    void Start()
    {
        sprite = GetComponent<tk2dSprite>();
        myCollider = collider;
        InputDetector.OnTouch += OnTouch;
        UpdateItemColor();
    }

    public void Init(Color32 startColor, int _rightColorIndex, System.Action _onRightColor)
    {
        rightColorIndex = _rightColorIndex;
        onRightColor = _onRightColor;
        itemColor = startColor;
    }

    public void SayPaintColor()
    {
        AudioManager.Instance.PlayClip(RightItemColor.SoundPaint);
    }

    public void SayRightColor()
    {
        AudioManager.Instance.PlayClip(RightItemColor.SoundColor);
    }

    /// <summary>
    /// The byte differences are promoted to int, so negative differences square correctly:
    /// (255,0,0) against (200,0,0) gives 55² = 3025.
    /// </summary>
    public float GetColorSquaredDistance(Color32 c1, Color32 c2)
    {
        float distance = Mathf.Pow(c1.r-c2.r, 2)+Mathf.Pow(c1.g-c2.g, 2)+Mathf.Pow(c1.b-c2.b, 2);
        return distance;
    }

    /// <summary>
    /// With exactly two indexes, the first palette entry whose ColorParts holds both is added as a
    /// single colour. In every other case each index is added in turn, and an empty list changes
    /// nothing.
    /// </summary>
    public void AddColor(List<int> colorIndexes)
    {
        if (colorIndexes.Count == 2)
        {
            var firstColor = (GameColors.ColoringColors)colorIndexes.First();
            var secondColor = (GameColors.ColoringColors)colorIndexes.Last();

            var simpleColor = GameColors.coloringColors.Where(
                it => it.ColorParts.Contains(firstColor) && it.ColorParts.Contains(secondColor));

            if (simpleColor.Count() > 0)
            {
                AddColor(simpleColor.First().ColorRGB);
            }
            else
            {
                AddAllColors(colorIndexes);
            }
        }
        else
        {
            AddAllColors(colorIndexes);
        }
    }

    void AddAllColors(List<int> colorIndexes)
    {
        for (int i = 0; i < colorIndexes.Count; i++)
        {
            AddColor(GameColors.coloringColors[colorIndexes[i]].ColorRGB);
        }
    }
     
    /// <summary>
    /// Moves the sprite colour one step toward the added colour at 150 units per second, with frame
    /// time floored at 1/50 s. If the colour is already closer than one step, it stays where it is.
    /// Whenever the result lands within 30 of the target, it snaps to the target and fires the
    /// callback, so the callback can fire again on every later call.
    /// </summary>
    void AddColor(Color32 color)
    {

        var cv = Rule.ctov(sprite.color);
        var newcv = Rule.ctov(color);

        var difference = newcv  - cv;
        var speed = 150f;

        Vector3 testColor;

        var frame = Mathf.Max(Time.deltaTime, 1/50f);

        // For example, a deltaTime of 0.01 is raised to 0.02 s, giving a step of 3, so any
        // difference under 3 counts as low.
        bool lowStep = difference.magnitude < frame * speed;

        if (lowStep)
        {
            testColor = cv;
        }
        else
        {
            //region direct
            var dv = difference.normalized;

            var relatedRules = rules.Where(it => Rule.ceqc(it.toc, color));

            // The cross product of the offset from 'from' with the unit from→via direction has the
            // length of the perpendicular distance to that line. When the colour is within 15 of
            // the line and more than 20 from via, the step follows the line. A later matching rule
            // overrides an earlier one.
            foreach (var rule in relatedRules)
            {
                var c1 = rule.via - rule.from;
                c1.Normalize();

                var c2 = cv - rule.from;

                var c3 = Vector3.Cross(c2, c1);

                var calt = c3.magnitude;

                var c4 = rule.via - cv;

                var dst = c4.magnitude;

                if (calt < 15f && dst > 20f)
                {
                    dv = c1;
                }
            }
            //endregion

            //region simple
            testColor = cv + dv.normalized * frame * speed;
            //endregion
        }

        var c4v = Rule.ctov(GameColors.coloringColors[rightColorIndex].ColorRGB);

        if (Vector3.Distance(c4v, testColor) < 30)
        {
            sprite.color = GameColors.coloringColors[rightColorIndex].ColorRGB;
            itemColor = GameColors.coloringColors[rightColorIndex].ColorRGB;

            if (onRightColor != null)
            {
                onRightColor();
            }
        }
        else
        {
            sprite.color = Rule.vtoc32(testColor);
        }

    }

    public void AddColorInHsl(Color32 color)
    {
        // Saturation and lightness move 10% of the way toward the added colour, and hue moves by 6
        // degrees (see NewColor).
        itemColor = NewColor(sprite.color, color, 0.1f, 6f);///сравнивать цвет после замеса

        float d = GetColorSquaredDistance(itemColor, RightItemColor.ColorRGB);
        // A sound plays only when the band index changes, so repeated presses within one band stay
        // silent.
        int soundIndex = GetSoundIndex(d);

        if (lastSoundIndex != soundIndex)
        {
            if (soundIndex == 0)
            {
                AudioManager.Instance.PlayClip("new_train");
            }
            else
            {
                AudioManager.Instance.PlayClip(string.Format("coloring_sound_{0}", soundIndex));
            }
            lastSoundIndex = soundIndex;
        }

        UpdateItemColor();
    }

    void OnTouch(Ray ray, TouchPhase phase)
    {
        RaycastHit hit;
        // Physics.Raycast reports the nearest hit, so an item hidden behind another collider does
        // not react.
        if (phase == TouchPhase.Began && Physics.Raycast(ray, out hit) && hit.collider == myCollider)
        {
            animation.Stop();
            animation.Play();
        }
    }

    /// <summary>
    /// Returns the first band the distance falls below: 1900 gives 1, 50000 gives 6, and 64000 or
    /// more gives -1.
    /// </summary>
    int GetSoundIndex(float d)
    {
        for (int i = 0; i < colorDistances.Length; i++)
        {
            if (d < colorDistances[i])
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Hue steps k2 degrees the short way round toward b and lands on b's hue once within k2; white
    /// and black keep a's hue. For example, hue 10 toward 200 gives delta1 190 and delta2 170, so
    /// the hue becomes 4. Saturation 0.2 toward 0.8 with k1 0.1 gives 0.26.
    /// </summary>
    Color NewColor(Color a, Color b, float k1, float k2)
    {
        float[] hslA = GameColors.RGBToHSL(a);
        float[] hslB = GameColors.RGBToHSL(b);

        float hue = hslA[0];
        float saturation = hslA[1] + ((hslB[1] - hslA[1]) * k1);
        float lightness = hslA[2] + ((hslB[2] - hslA[2]) * k1);

        if (b != Color.white && b != Color.black)
        {
            float delta1 = hslB[0] - hslA[0];
            if (delta1 < 0)
            {
                delta1 += 360f;
            }

            float delta2 = 360f - delta1;

            if (Mathf.Abs(delta1) < k2 || Mathf.Abs(delta2) < k2)
            {
                hue = hslB[0];
            }
            else if (Mathf.Abs(delta1) < Mathf.Abs(delta2))
            {
                hue = hslA[0] + k2;
            }
            else
            {
                hue = hslA[0] - k2;
            }
        }
        Debug.Log(string.Format("H {0} s {1} l {2}", hue, saturation, lightness));
        return GameColors.HSLToRGB(hue, saturation, lightness);
    }

    /// <summary>
    /// Shows itemColor first. When MatchColor succeeds, it replaces that with the exact target
    /// colour and fires the callback.
    /// </summary>
    void UpdateItemColor()
    {
        sprite.color = itemColor;
        if (MatchColor())
        {
            sprite.color = RightItemColor.ColorRGB;
            if (onRightColor != null)
            {
                onRightColor();
            }
        }
    }

    /// <summary>
    /// A match needs two things: the target entry must be the nearest palette colour, and its
    /// squared distance must be under minColorDistance. Ties keep the lower index.
    /// </summary>
    bool MatchColor()
    {
        float[] distances = new float[GameColors.coloringColors.Count];
        for (int i = 0; i < distances.Length; i++)
        {
            distances[i] = GetColorSquaredDistance(sprite.color, GameColors.coloringColors[i].ColorRGB);
        }

        float minDistance = distances[0];
        int minDistanceIndex = 0;
        for (int i = 1; i < distances.Length; i++)
        {
            if (distances[i] < minDistance)
            {
                minDistance = distances[i];
                minDistanceIndex = i;
            }
        }

        if (minDistanceIndex == rightColorIndex && distances[minDistanceIndex] < minColorDistance)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The touch event is static, so without this it would keep calling into the destroyed item.
    /// </summary>
    void OnDestroy()
    {
        InputDetector.OnTouch -= OnTouch;
    }
}
