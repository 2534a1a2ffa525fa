/*
 * Converts hue, saturation and brightness to an RGB Color using integer math on a 0–240 scale. The
 * public overload clamps float input and scales it to that range, then the private overload builds
 * two levels and samples HueToRGB at three hue offsets. Adding 120 (half of 240) or 20 (half of
 * 40) before dividing rounds to nearest instead of truncating.
 */
using System.Drawing;

namespace SyreRex.CommonControls
{
	internal class ColorSpaceConverter
	{
		public static Color HsbToRgb(float hue, float saturation, float brightness)
		{
			// Any negative component yields Color.Empty rather than a color.
			if (hue < 0f || saturation < 0f || brightness < 0f)
			{
				return Color.Empty;
			}
			if (hue > 360f)
			{
				hue = 360f;
			}
			if (saturation > 1f)
			{
				saturation = 1f;
			}
			if (brightness > 1f)
			{
				brightness = 1f;
			}
			// For example, hue 0, saturation 1 and brightness 0.5 become 0, 240 and 120.
			int hueValue = (int)(hue * HLSMAX / 360f);
			int saturationValue = (int)(saturation * HLSMAX);
			int brightnessValue = (int)(brightness * HLSMAX);
			return ColorSpaceConverter.HsbToRgb(hueValue, saturationValue, brightnessValue);
		}

		private static Color HsbToRgb(int hue, int saturation, int brightness)
		{
			if (hue < 0 || saturation < 0 || brightness < 0)
			{
				return Color.Empty;
			}
			if (hue > HLSMAX)
			{
				hue = HLSMAX;
			}
			if (saturation > HLSMAX)
			{
				saturation = HLSMAX;
			}
			if (brightness > HLSMAX)
			{
				brightness = HLSMAX;
			}
			int red;
			int green;
			int blue;
			if (saturation == 0)
			{
				int gray = brightness * RGBMAX / HLSMAX;
				blue = gray;
				green = gray;
				red = gray;
			}
			else
			{
				int magic2;
				// With 0, 240, 120: magic2 = (120*480+120)/240 = 240 and magic1 = 0. Red samples
				// hue 80 and gets 240, then (240*255+120)/240 = 255. Green and blue get 0, giving
				// pure red.
				if (brightness <= 120)
				{
					magic2 = (brightness * (HLSMAX + saturation) + 120) / HLSMAX;
				}
				else
				{
					magic2 = brightness + saturation - (brightness * saturation + 120) / HLSMAX;
				}
				int magic1 = 2 * brightness - magic2;
				// Offsets of ±80 are a third of the 240-step hue circle, spacing the three
				// channels apart.
				red = (ColorSpaceConverter.HueToRGB(magic1, magic2, hue + 80) * RGBMAX + 120) / HLSMAX;
				green = (ColorSpaceConverter.HueToRGB(magic1, magic2, hue) * RGBMAX + 120) / HLSMAX;
				blue = (ColorSpaceConverter.HueToRGB(magic1, magic2, hue - 80) * RGBMAX + 120) / HLSMAX;
			}
			return Color.FromArgb(red, green, blue);
		}

		private static int HueToRGB(int n1, int n2, int hue)
		{
			if (hue < 0)
			{
				hue += HLSMAX;
			}
			if (hue > HLSMAX)
			{
				hue -= HLSMAX;
			}
			// A piecewise ramp: it rises from n1 to n2 over 0–40, holds n2 until 120, falls back
			// over 120–160 and stays n1 after that.
			if (hue < 40)
			{
				return n1 + ((n2 - n1) * hue + 20) / 40;
			}
			if (hue < 120)
			{
				return n2;
			}
			if (hue < 160)
			{
				return n1 + ((n2 - n1) * (160 - hue) + 20) / 40;
			}
			return n1;
		}

		private const int HLSMAX = 240;

		private const int RGBMAX = 255;
	}
}
