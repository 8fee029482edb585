/*
 * Holds the game's shared color tables and color-space math. Colors indexes backgroundColors
 * one-to-one. coloringColors describes paint colors whose ColorParts list the ColoringColors
 * values mixed to make them, and SimpleColor marks the single-part ones. CurrentColor is a static
 * selection visible to all callers. The conversion helpers are independent static functions:
 * RGBToXYZ then ToLab takes sRGB to CIE Lab, LabToXYZ then XyzToRGB goes back, RGBToCMYK/CMYKToRGB
 * work in 0-255 units, and RGBToHSL/HSLToRGB use hue in degrees with saturation and lightness as
 * 0-1 fractions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameColors : MonoBehaviour
{
	public enum Colors : int
	{
		re = 0,
		yl = 1,
		gr = 2,
		bl = 3,
		or = 4,
		lb = 5,
		pu = 6,
		br = 7,
		wh = 8,
		bk = 9,
	}

	/// <summary>
	/// Numbered in a different order from Colors, so a value cannot be cast from one enum to the
	/// other: wh is 8 in Colors but 4 here.
	/// </summary>
	public enum ColoringColors : int
	{
		re = 0,
		yl = 1,
		gr = 2,
		bl = 3,
		wh = 4,
		bk = 5,
		or = 6,
		br = 7,
		lb = 8,
		gray = 9,
		pink = 10,
		pu = 11,
		burgundy =12
	}

	public static Color32 Brown = new Color32(127, 63, 0, 255);
	public static Color32 BrownDark = new Color32(115, 57, 0, 255);
	public static Color32 Red = new Color32(240, 15, 15, 255);
	public static Color32 Yellow = new Color32(240, 240, 15, 255);
	public static Color32 Green = new Color32(15, 240, 15, 255);
	public static Color32 Blue = new Color32(15, 15, 240, 255);
	public static Color32 White = new Color32(240, 240, 240, 255);
	public static Color32 Black = new Color32(31, 31, 31, 255);
	public static Color32 Magenta = new Color32(240, 15, 240, 255);
	public static Color32 Cyan = new Color32(15, 240, 240, 255); 

    /// <summary>
    /// Read by (int)Colors, so the ten entries must stay in enum order, and a new Colors value
    /// needs a matching entry here or the lookup runs past the end.
    /// </summary>
    public static Color32[] backgroundColors = new[]
    {
		new Color32(204, 6, 19, 255),
		new Color32(252, 227, 16, 255),
		new Color32(89, 163, 33, 255),
		new Color32(29, 113, 184, 255),
		new Color32(234, 146, 0, 255),
		new Color32(134, 203, 237, 255),
		new Color32(102, 36, 131, 255),
		new Color32(147, 96, 55, 255), 
		new Color32(237, 237, 237, 255),
		new Color32(60, 60, 59, 255),
    };

    public class ColoringColor
    {
		public string ColorName { get; set; }
		/// <summary>
		/// Both sound keys are lower-cased, so ColorName "Red" gives "mix_red" and "mix_paint_red".
		/// </summary>
		public string SoundColor { get { return string.Format("mix_{0}", ColorName).ToLower(); } }
		public string SoundPaint { get { return string.Format("mix_paint_{0}", ColorName).ToLower(); } }
		public Color32 ColorRGB { get; set; }
		public bool SimpleColor { get; set; }
		/// <summary>
		/// Values mixed to produce this color: one for SimpleColor entries, two for the others.
		/// </summary>
		public ColoringColors[] ColorParts;
    }

    /// <summary>
    /// The thirteen entries follow the same order as the thirteen ColoringColors values, so
    /// position i lines up with value i; the six simple colors come first, then the two-part mixes.
    /// </summary>
    public static readonly List<ColoringColor> coloringColors = new List<ColoringColor>
        {
            new ColoringColor { ColorName = "Red", ColorRGB = GameColors.Red, SimpleColor = true, ColorParts = new ColoringColors[]{ColoringColors.re}},
            new ColoringColor { ColorName = "Yellow", ColorRGB = GameColors.Yellow, SimpleColor = true, ColorParts = new ColoringColors[]{ColoringColors.yl}},
            new ColoringColor { ColorName = "Green", ColorRGB = GameColors.Green, SimpleColor = true, ColorParts = new ColoringColors[]{ColoringColors.gr}},
            new ColoringColor { ColorName = "Blue", ColorRGB = GameColors.Blue, SimpleColor = true, ColorParts = new ColoringColors[]{ColoringColors.bl}},
            new ColoringColor { ColorName = "White", ColorRGB = GameColors.White, SimpleColor = true, ColorParts = new ColoringColors[]{ColoringColors.wh}},
            new ColoringColor { ColorName = "Black", ColorRGB = GameColors.Black, SimpleColor = true, ColorParts = new ColoringColors[]{ColoringColors.bk}},
            new ColoringColor { ColorName = "Orange", ColorRGB = new Color32(255, 127, 0, 255), SimpleColor = false, ColorParts = new ColoringColors[]{ColoringColors.re, ColoringColors.yl}},
            new ColoringColor { ColorName = "Brown", ColorRGB = GameColors.Brown, SimpleColor = false, ColorParts = new ColoringColors[]{ColoringColors.re, ColoringColors.gr}},
            new ColoringColor { ColorName = "Cyan", ColorRGB = GameColors.Cyan, SimpleColor = false, ColorParts = new ColoringColors[]{ColoringColors.bl, ColoringColors.wh}},
            new ColoringColor { ColorName = "Gray", ColorRGB = new Color32(127, 127, 127, 255), SimpleColor = false, ColorParts = new ColoringColors[]{ColoringColors.wh, ColoringColors.bk}},
            new ColoringColor { ColorName = "Pink", ColorRGB = new Color32(255, 127, 127, 255), SimpleColor = false, ColorParts = new ColoringColors[]{ColoringColors.re, ColoringColors.wh}},
            new ColoringColor { ColorName = "Violet", ColorRGB = GameColors.Magenta, SimpleColor = false, ColorParts = new ColoringColors[]{ColoringColors.re, ColoringColors.bl}},
            new ColoringColor { ColorName = "Burgundy", ColorRGB = new Color32(127, 0, 0, 255), SimpleColor = false, ColorParts = new ColoringColors[]{ColoringColors.re, ColoringColors.bk}},
        };

    /// <summary>
    /// Static and shared by every caller; until something sets it, it holds the enum default, re
    /// (0).
    /// </summary>
    public static Colors CurrentColor { get; set; }

	#region colors convert

    /// <summary>
    /// Each channel is scaled to 0-1, passed through the inverse sRGB curve (linear below 0.04045,
    /// power 2.4 above), scaled to 0-100 and multiplied by the sRGB-to-XYZ matrix for a D65 white.
    /// White (255,255,255) gives c = 100 for every channel and XYZ of about (95.05, 100, 108.9),
    /// the same white point that ToLab divides by.
    /// </summary>
    public static float[] RGBToXYZ(Color32 color)
    {
        float[] c = new float[3];
        c[0] = (float)color.r/255;
        c[1] = (float)color.g/255;
        c[2] = (float)color.b/255;
        for (int i = 0; i < 3; i++)
        {
            if (c[i] > 0.04045f)
            {
                c[i] = Mathf.Pow((c[i] + 0.055f) / 1.055f, 2.4f);
            }
            else
            {
                c[i] = c[i] / 12.92f;
            }
            c[i] *= 100;
        }

        float[] xyz = new float[3];
        xyz[0] = c[0] * 0.4124f + c[1] * 0.3576f + c[2] * 0.1805f;
        xyz[1] = c[0] * 0.2126f + c[1] * 0.7152f + c[2] * 0.0722f;
        xyz[2] = c[0] * 0.0193f + c[1] * 0.1192f + c[2] * 0.9505f;

        return xyz;
    }

    /// <summary>
    /// Inverse of ToLab: L sets Y, and a and b offset X and Z from it. Each value is cubed when its
    /// cube passes 0.008856, otherwise the linear segment is undone. L=100, a=0, b=0 gives var_Y =
    /// 1 and XYZ of (95.047, 100, 108.883).
    /// </summary>
    public static float[] LabToXYZ(float[] lab)
    {
        float var_Y = (lab[0] + 16) / 116;
        float var_X = lab[1] / 500 + var_Y;
        float var_Z = var_Y - lab[2] / 200;

        if (Mathf.Pow(var_Y, 3) > 0.008856f)
        {
            var_Y = Mathf.Pow(var_Y, 3f);
        }
        else
        {
            var_Y = (var_Y - 16f / 116) / 7.787f;
        }
        if (Mathf.Pow(var_X, 3) > 0.008856f)
        {
            var_X = Mathf.Pow(var_X, 3f);
        }
        else
        {
            var_X = (var_X - 16f / 116) / 7.787f;
        }
        if (Mathf.Pow(var_Z, 3) > 0.008856f)
        {
            var_Z = Mathf.Pow(var_Z, 3f);
        }
        else
        {
            var_Z = (var_Z - 16f / 116) / 7.787f;
        }

        // Multiplies by the same D65 reference white that ToLab divides by, so the two functions
        // are inverses.
        var_X = var_X * 95.047f;
        var_Y = var_Y * 100;
        var_Z = var_Z * 108.883f;

        float[] xyz = new float[3];
        xyz[0] = var_X;
        xyz[1] = var_Y;
        xyz[2] = var_Z;

        return xyz;
    }

    /// <summary>
    /// Normalizes by the D65 white, applies a cube root above 0.008856 and the linear segment
    /// 7.787·t + 16/116 below it, then forms L from Y alone and a and b from the differences. The
    /// reference white comes out as L=100, a=0, b=0.
    /// </summary>
    public static float[] ToLab(float[] xyz)
    {
        float var_X = xyz[0] / 95.047f;
        float var_Y = xyz[1] / 100f;
        float var_Z = xyz[2] / 108.883f;

        if (var_X > 0.008856f)
        {
            // 0.33333334f is 1/3 in float, so this is a cube root; 0.13793103 in the other branch
            // is 16/116.
            var_X = Mathf.Pow(var_X, 0.33333334f);
        }
        else
        {
            var_X = 7.787f * var_X + 0.13793103f;
        }
        if (var_Y > 0.008856f)
        {
            var_Y = Mathf.Pow(var_Y, 0.33333334f);
        }
        else
        {
            var_Y = 7.787f * var_Y + 0.13793103f;
        }
        if (var_Z > 0.008856f)
        {
            var_Z = Mathf.Pow(var_Z, 0.33333334f);
        }
        else
        {
            var_Z = 7.787f * var_Z + 0.13793103f;
        }
        float CieL = 116 * var_Y - 16;
        float CieA = 500 * (var_X - var_Y);
        float CieB = 200 * (var_Y - var_Z);

        float[] lab = new float[] {CieL, CieA, CieB};

        return lab;
    }

    /// <summary>
    /// Divides XYZ back to 0-1, applies the inverse matrix, then the sRGB curve (exponent
    /// 0.41666666 = 1/2.4, linear ×12.92 near zero), and scales to 0-255.
    /// </summary>
    public static Color32 XyzToRGB(float[] xyz)
    {
        float var_X = xyz[0] / 100.0f;
        float var_Y = xyz[1] / 100.0f; ;
        float var_Z = xyz[2] / 100.0f; ;

        float[] rgb = new float[3];
        rgb[0] = var_X * 3.2406f + var_Y * -1.5372f + var_Z * -0.4986f;
        rgb[1] = var_X * -0.9689f + var_Y * 1.8758f + var_Z * 0.0415f;
        rgb[2] = var_X * 0.0557f + var_Y * -0.204f + var_Z * 1.057f;

        for (int i = 0; i < 3; i++)
        {
            if (rgb[i] > 0.0031308f)
            {
                rgb[i] = 1.055f * Mathf.Pow(rgb[i], 0.41666666f) - 0.055f;
            }
            else
            {
                rgb[i] *= 12.92f;
            }

            rgb[i] *= 255;
        }
        // Colors outside the sRGB gamut come out below 0 or above 255 here, and a float outside
        // 0-255 does not saturate when cast to byte, so the clamp must come before the cast.
        rgb[0] = Mathf.Min(Mathf.Max(0.0f, rgb[0]), 255);
        rgb[1] = Mathf.Min(Mathf.Max(0.0f, rgb[1]), 255);
        rgb[2] = Mathf.Min(Mathf.Max(0.0f, rgb[2]), 255);

        // The byte cast truncates instead of rounding, so 254.9 becomes 254 and a round trip can
        // lose one step per channel.
        return new Color32((byte)rgb[0], (byte)rgb[1], (byte)rgb[2], 255);
    }

    /// <summary>
    /// K is 255 minus the brightest channel, and each of C, M and Y is that channel's remaining
    /// shortfall rescaled by 255/(255-K). Orange (255,127,0) gives K=0, C=0, M=128 and Y=255, all
    /// in 0-255 units.
    /// </summary>
    public static float[] RGBToCMYK(Color32 rgb)
    {
        float[] cmyk = new float[4];
        cmyk[3] = Mathf.Min(255 - rgb.r, Mathf.Min(255 - rgb.g, 255 - rgb.b));
        cmyk[0] = Mathf.Max(255 * (255 - rgb.r - cmyk[3]) / (255 - cmyk[3]), 0);
        cmyk[1] = Mathf.Max(255 * (255 - rgb.g - cmyk[3]) / (255 - cmyk[3]), 0);
        cmyk[2] = Mathf.Max(255 * (255 - rgb.b - cmyk[3]) / (255 - cmyk[3]), 0);

        return cmyk;
    }

    /// <summary>
    /// Reverses RGBToCMYK: channel = 255 − k − c·(255−k)/255. With c=0, m=128, y=255, k=0 it gives
    /// (255,127,0), the input of the RGBToCMYK example.
    /// </summary>
    public static Color32 CMYKToRGB(float c, float m, float y, float k)
    {
        float[] rgb = new float[3];
        rgb[0] = -(c * (255 - k) / 255 + k - 255);
        rgb[1] = -(m * (255 - k) / 255 + k - 255);
        rgb[2] = -(y * (255 - k) / 255 + k - 255);
        return new Color32((byte)rgb[0], (byte)rgb[1], (byte)rgb[2], 255);
    }

    /// <summary>
    /// Hue is measured in degrees from whichever channel is largest, and grey gives 0. Lightness is
    /// the midpoint of the largest and smallest channels, and saturation divides their spread by a
    /// term that depends on which half the lightness falls in. (255,127,0) gives roughly h=29.9,
    /// s=1, l=0.5.
    /// </summary>
    public static float[] RGBToHSL(Color32 rgb)
    {
        float h = 0;
        float s = 0;
        float l = 0;
        float cmax, cmin;
        float r = (float)rgb.r / 255;
        float g = (float)rgb.g / 255;
        float b = (float)rgb.b / 255;
        cmax = Mathf.Max(r, Mathf.Max(g, b));
        cmin = Mathf.Min(r, Mathf.Min(g, b));
        if (cmax == cmin)
        {
            h = 0;
        }
        else if (cmax == r && g >= b)
        {
            h = 60 * (g - b) / (cmax - cmin);
        }
        else if (cmax == r && g < b)
        {
            // When red is largest but blue beats green the raw hue is negative, and adding 360
            // keeps it in 0-360.
            h = 60 * (g - b) / (cmax - cmin) + 360;
        }else if (cmax == g)
        {
            h = 60 * (b - r) / (cmax - cmin) + 120;
        }
        else if (cmax == b)
        {
            h = 60 * (r - g) / (cmax - cmin) + 240;
        }
        l = (cmax + cmin) / 2;
        // Black or any grey takes s = 0 here, so the divisions below never see cmax + cmin = 0 or
        // a zero spread.
        if (l == 0 || cmax == cmin)
        {
            s = 0;
        }
        else if ((0 < l) && (l <= 0.5f))
        {
            s = (cmax - cmin) / (cmax + cmin);
        }else if (l > 0.5f)
        {
            s = (cmax - cmin) / (2 - (cmax + cmin));
        }
        float[] hsl = new float[3];
        hsl[0] = h;
        hsl[1] = s;
        hsl[2] = l;
        return hsl;
    }

    public static Color32 HSLToRGB(float h, float s, float l)
    {
        // Zero saturation is grey, so every channel is just the lightness scaled to 0-255.
        if (s == 0f)
        {
			return new Color32((byte)(l * 255), (byte)(l * 255), (byte)(l * 255), 255);
        }

        float temp2 = 0;
        // temp2 and temp1 are the upper and lower channel levels; each channel ends up between
        // them, depending on its offset hue.
        temp2 = l < 0.5f ? l * (1.0f + s) : l + s - l * s;

        float temp1 = 2.0f * l - temp2;

        float hue = h / 360.0f;

        float[] rgb = new float[3];
        // Red and blue sample the hue a third of a turn either side of green.
        rgb[0] = hue + (1.0f / 3.0f); //red
        rgb[1] = hue; //green
        rgb[2] = hue - (1.0f / 3.0f); //blue

        for(int i = 0; i < 3; i++)
        {
            // For h within 0-360 the offsets lie between -1/3 and 4/3, so a single add or subtract
            // of 1 brings each into 0-1.
            if (rgb[i] < 0)
            {
                rgb[i] += 1;
            }
            if (rgb[i] > 1)
            {
                rgb[i] -= 1;
            }
            // Piecewise ramp over one turn: rising from temp1 in the first sixth, holding temp2
            // until one half, falling until two thirds, then holding temp1. With h=0, s=1, l=0.5
            // the result is (255,0,0).
            if (6.0f * rgb[i] < 1.0f)
            {
                rgb[i] = temp1 + ((temp2 - temp1) * 6.0f * rgb[i]);
            }
            else if (2.0f * rgb[i] < 1.0f)
            {
                rgb[i] = temp2;
            }
            else if (3.0f * rgb[i] < 2.0f)
            {
                rgb[i] = temp1 + ((temp2 - temp1) * ((2.0f / 3.0f) - rgb[i]) * 6.0f);
            }
            else 
            {
                rgb[i] = temp1;
            }
        }
		return new Color32((byte)(rgb[0] * 255), (byte)(rgb[1] * 255), (byte)(rgb[2] * 255), 255);
    }
    #endregion
}
