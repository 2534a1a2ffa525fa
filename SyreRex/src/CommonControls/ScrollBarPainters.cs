/*
 * Defines the painters that draw a scroll bar's background, arrow buttons and track, each as a
 * generic class over the background painter type it wraps. The 3D and flat variants only preset
 * corner radii, border widths, paint flags and arrow size. The button painter draws a centered
 * arrow triangle over its background. The track painter keeps its inner background painter to the
 * middle third of its bounds along its orientation. The 3D track also recomputes its highlight and
 * pressed colors whenever its back color changes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SyreRex.CommonControls
{
	// 通用滚动条绘制器
	public class ScrollBarBackgroundPainter<TBackgroundPainter> : PainterTemplate1<TBackgroundPainter>
		where TBackgroundPainter : PainterBase, new()
	{
		public ScrollBarBackgroundPainter()
		{
		}
	}

	// 三维样式滚动条绘制器
	public class ScrollBarBackgroundPainter3D : ScrollBarBackgroundPainter<PainterBase>
	{
		public ScrollBarBackgroundPainter3D()
		{
			bkPainter.PaintFlag = PainterBase.PaintFlags.None;
		}
	}

	// 通用滚动条按钮绘制器
	public class ScrollBarButtonPainter<TBackgroundPainter> : PainterTemplate1<TBackgroundPainter>
		where TBackgroundPainter : PainterBase, new()
	{
		public Color ArrowOuterColor
		{
			get
			{
				return arrowOuterColor;
			}
			set
			{
				arrowOuterColor = value;
			}
		}

		public Color ArrowInnerColor
		{
			get
			{
				return arrowInnerColor;
			}
			set
			{
				arrowInnerColor = value;
			}
		}

		public float TriangleWidth
		{
			get
			{
				return triangleWidth;
			}
			set
			{
				triangleWidth = value;
			}
		}

		public ArrowDirection ArrowDirection
		{
			get;
			set;
		}

		Color arrowOuterColor = Color.SlateGray;
		Color arrowInnerColor = Color.WhiteSmoke;
		float triangleWidth = 0.6f;


		public ScrollBarButtonPainter()
		{
		}

		protected override void PaintForeground(Graphics graphics)
		{
			if(graphics == null)
			{
				throw new ArgumentNullException();
			}
			Rectangle bounds = Bounds;
			// draw triangle
			if(TriangleWidth > 0 && TriangleWidth < 1)
			{
				int minSize = Math.Min(bounds.Width, bounds.Height);
				int triangleSize = (int)Math.Ceiling(minSize * TriangleWidth);
				Rectangle triangleBounds = new Rectangle(
					bounds.Left + (bounds.Width - triangleSize) / 2,
					bounds.Top + (bounds.Height - triangleSize) / 2,
					triangleSize, triangleSize);
				// A pressed button draws its arrow with the pressed alpha.
				byte alphaArrow = Pressed ? AlphaPressed : Alpha;
				PainterBase.DrawTriangle(graphics, triangleBounds, ArrowDirection, alphaArrow, ArrowOuterColor, ArrowInnerColor);
			}
		}
	}

	// 三维样式滚动条按钮绘制器
	public class ScrollBarButtonPainter3D : ScrollBarButtonPainter<Painter3DBackground>
	{
		public ScrollBarButtonPainter3D()
		{
			CornerRadiuses = new Padding(4);
			TriangleWidth = 0.6f;
		}
	}

	// 通用滚动条轨迹绘制器
	public class ScrollBarTrackPainter<TBackgroundPainter> : PainterTemplate1<TBackgroundPainter>
		where TBackgroundPainter : PainterBase, new()
	{
		public ScrollBarTrackPainter()
		{
		}

		protected override void OnBoundsChanged()
		{
			// The base runs first, then the inner painter's bounds are replaced by the middle
			// third along the orientation axis. Integer division turns a horizontal width of 31 at
			// X=0 into X=10 with width 10.
			base.OnBoundsChanged();
			Rectangle bounds = Bounds;
			if(Orientation == Orientation.Horizontal)
			{
				bounds.X += bounds.Width / 3;
				bounds.Width /= 3;
			}
			else
			{
				bounds.Y += bounds.Height / 3;
				bounds.Height /= 3;
			}
			bkPainter.Bounds = bounds;
		}
	}

	// 三维样式滚动条轨迹绘制器
	public class ScrollBarTrackPainter3D : ScrollBarTrackPainter<PainterGradientBackground>
	{
		public ScrollBarTrackPainter3D()
		{
			CornerRadiuses = new Padding(2);
			BorderWidth = 0.5f;
		}

		protected override void OnBackColorChanged()
		{
			base.OnBackColorChanged();
			BackBackColorHighlight = GetBackColorHighlight(BackColor);
			// The pressed color keeps hue and saturation and cuts brightness to 65%.
			BackPressedColor = ColorSpaceConverter.HsbToRgb(BackColor.GetHue(),
				BackColor.GetSaturation(), 0.65f * BackColor.GetBrightness());
		}

		/// <summary>
		/// Bright colors (brightness at least 0.85) are darkened to 65%; others have their
		/// brightness doubled and clamped to 0.85–0.98. For example, 0.3 gives 0.85, 0.45 gives 0.9
		/// and 0.9 gives 0.585.
		/// </summary>
		protected static Color GetBackColorHighlight(Color c)
		{
			float br = c.GetBrightness();
			if(br >= 0.85f)
			{
				return ColorSpaceConverter.HsbToRgb(c.GetHue(), c.GetSaturation(), br * 0.65f);
			}
			br = Math.Min(0.98f, Math.Max(0.85f, br * 2));
			return ColorSpaceConverter.HsbToRgb(c.GetHue(), c.GetSaturation(), br);
		}
	}

	// 滚动背景绘制器
	public class ScrollBarBackgroundPainterFlat : ScrollBarBackgroundPainter<PainterGradientBackground>
	{
		public ScrollBarBackgroundPainterFlat()
		{
			CornerRadiuses = new Padding(4);
			BorderWidth = 0.5f;
			BorderColor = Color.Silver;
			AlphaBorder = 120;

			// Unlike the 3D background, which clears all flags, this inner painter keeps the
			// border flag.
			bkPainter.PaintFlag = PainterBase.PaintFlags.Border;
		}
	}

	// 滚动条按钮绘制器
	public class ScrollBarButtonPainterFlat : ScrollBarButtonPainter<PainterGlassBackground>
	{
		public Color BackGlassBackColorBaseline
		{
			get
			{
				// Reads and writes go straight through to the wrapped glass background painter.
				return bkPainter.BackGlassBackColorBaseline;
			}
			set
			{
				bkPainter.BackGlassBackColorBaseline = value;
			}
		}

		public ScrollBarButtonPainterFlat()
		{
			CornerRadiuses = new Padding(4);
			BorderWidth = 1;
			TriangleWidth = 0.6f;
		}
	}

	// 滚动条轨迹绘制器
	public class ScrollBarTrackPainterFlat : ScrollBarTrackPainter<PainterGradientBackground>
	{
		public ScrollBarTrackPainterFlat()
		{
			CornerRadiuses = new Padding(2);
			BorderWidth = 0.5f;
		}
	}
}
