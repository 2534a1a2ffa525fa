/*
 * Paints a control's text and image over a background drawn by a TBackgroundPainter, taking text,
 * font and colors from the associated control. Attaching a control copies its colors and client
 * bounds and hooks its events, so later size, font, text, color, mouse and enabled changes flow
 * back into the painter. A bounds change recomputes the text and image rectangles. A fitted font
 * is built lazily during text painting and is dropped whenever text, font, layout or fitting
 * settings change, so the next paint rebuilds it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;

namespace SyreRex.CommonControls
{
	public class ControlPainterTemplate<TBackgroundPainter, TControl> : PainterTemplate1<TBackgroundPainter> where TBackgroundPainter : PainterBase, new() where TControl : Control
	{
		/// <summary>
		/// Cached fitted font owned by this painter; null until PaintText builds it or after
		/// DisposeControlFont.
		/// </summary>
		protected Font myFont;

		public ControlPainterTemplate()
		{
		}

		protected override void OnBoundsChanged()
		{
			// A changed text rectangle also drops the cached font, so the next paint refits to the
			// new size.
			LayoutControl();
			base.OnBoundsChanged();
		}

		public override void Dispose()
		{
			DisposeControlFont();
			base.Dispose();
		}

		/// <summary>
		/// Reads the property by name through TypeDescriptor, so any control type works. Without a
		/// control or such a property it falls back to Control.DefaultBackColor. A property with
		/// that name must hold a Color, or the cast throws.
		/// </summary>
		protected virtual Color GetControlBackColor()
		{
			object obj = GetObjectProperty(AssociatedControl, "BackColor");
			if (obj == null)
			{
				return Control.DefaultBackColor;
			}
			return (Color)obj;
		}

		protected virtual Color GetControlBackPressedColor()
		{
			// Controls with no BackPressedColor, such as CheckBoxControl, get the default back
			// color here.
			object obj = GetObjectProperty(AssociatedControl, "BackPressedColor");
			if (obj == null)
			{
				return Control.DefaultBackColor;
			}
			return (Color)obj;
		}

		protected object GetObjectProperty(object o, string propertyName)
		{
			if (o == null)
			{
				return null;
			}
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(o);
			if (properties == null || properties.Count == 0 || properties[propertyName] == null)
			{
				return null;
			}
			return properties[propertyName].GetValue(o);
		}

		/// <summary>
		/// The AssociatedControl setter accepts a control only once, so these handlers are attached
		/// a single time. The Disposed handler ties the painter's lifetime to the control's.
		/// </summary>
		protected virtual void OnAssociatedControlChanged()
		{
			if (AssociatedControl == null)
			{
				return;
			}
			UpdatePainterBounds();
			ForeColor = AssociatedControl.ForeColor;
			BackColor = GetControlBackColor();
			BackPressedColor = GetControlBackPressedColor();
			AssociatedControl.Disposed += delegate
			{
				Dispose();
			};
			AssociatedControl.TextChanged += delegate
			{
				ControlTextChanged();
			};
			AssociatedControl.FontChanged += delegate
			{
				ControlFontChanged();
			};
			AssociatedControl.SizeChanged += delegate
			{
				UpdatePainterBounds();
			};
			AssociatedControl.ForeColorChanged += delegate
			{
				ForeColor = AssociatedControl.ForeColor;
			};
			// Both colors are re-read because the button template raises BackColorChanged for
			// either one.
			AssociatedControl.BackColorChanged += delegate
			{
				BackColor = GetControlBackColor();
				BackPressedColor = GetControlBackPressedColor();
			};
			AssociatedControl.MouseDown += delegate(object sender, MouseEventArgs e)
			{
				ControlMouseDown(e);
			};
			AssociatedControl.MouseUp += delegate(object sender, MouseEventArgs e)
			{
				ControlMouseUp(e);
			};
			AssociatedControl.EnabledChanged += delegate
			{
				ControlEnabledChanged();
			};
		}

		/// <summary>
		/// Uses the client rectangle less one pixel in width and height. A 100×30 control gives
		/// bounds 0,0,99,29. An empty client area passes through unchanged.
		/// </summary>
		protected virtual void UpdatePainterBounds()
		{
			if (AssociatedControl == null)
			{
				return;
			}
			Rectangle clientRectangle = AssociatedControl.ClientRectangle;
			if (!clientRectangle.IsEmpty)
			{
				clientRectangle.Width--;
				clientRectangle.Height--;
			}
			Bounds = clientRectangle;
		}

		protected virtual void ControlFontChanged()
		{
			DisposeControlFont();
		}

		protected virtual void ControlTextChanged()
		{
			DisposeControlFont();
		}

		/// <summary>
		/// Only a left press on an enabled control counts as pressed. The release clears the state
		/// only if it was set, and both invalidate the control to redraw it.
		/// </summary>
		protected virtual void ControlMouseDown(MouseEventArgs e)
		{
			if (AssociatedControl.Enabled && e.Button == MouseButtons.Left)
			{
				MouseDown = true;
				AssociatedControl.Invalidate();
			}
		}

		protected virtual void ControlMouseUp(MouseEventArgs e)
		{
			if (MouseDown && e.Button == MouseButtons.Left)
			{
				MouseDown = false;
				AssociatedControl.Invalidate();
			}
		}

		protected virtual void ControlEnabledChanged()
		{
		}

		/// <summary>
		/// The image is painted after the text, so it lies on top where they overlap.
		/// </summary>
		protected override void PaintForeground(Graphics graphics)
		{
			PaintText(graphics);
			PaintImage(graphics);
		}

		protected virtual void PaintText(Graphics graphics)
		{
			// With FitTextToSize on, the fitted font is created on first paint. If fitting gives
			// no font, the control's own font is used.
			if (graphics == null || string.IsNullOrEmpty(Text) || textLayoutRectangle.IsEmpty)
			{
				return;
			}
			if (FitTextToSize && myFont == null)
			{
				CreateFont(graphics);
			}
			DrawText(graphics, Text, (FitTextToSize && myFont != null) ? myFont : Font, ForeColor, ContentAlignmentToStringFormat(TextAlign), TextEffect, textLayoutRectangle);
		}

		/// <summary>
		/// For a non-None effect, two offset copies are drawn first, at (-1,-1) and then (+1,+1),
		/// and the real text goes on top. Emboss puts the lighter copy up-left and the darker one
		/// down-right, and other effects swap them. Black text uses White and DarkGray for the
		/// copies; other colors use Black and DarkGray.
		/// </summary>
		private void DrawText(Graphics graphics, string text, Font textFont, Color textColor, StringFormat textFormat, VisualEffect textEffect, Rectangle layoutRectangle)
		{
			if (graphics == null || string.IsNullOrEmpty(text) || textFont == null || layoutRectangle.IsEmpty)
			{
				return;
			}
			using (Brush brush = new SolidBrush(textColor))
			{
				if (textColor == Color.Black)
				{
					if (textEffect != VisualEffect.None)
					{
						Rectangle rectangle = layoutRectangle;
						rectangle.Offset(-1, -1);
						graphics.DrawString(text, textFont, (TextEffect == VisualEffect.Emboss) ? Brushes.White : Brushes.DarkGray, rectangle, textFormat);
						rectangle.Offset(2, 2);
						graphics.DrawString(text, textFont, (TextEffect == VisualEffect.Emboss) ? Brushes.DarkGray : Brushes.White, rectangle, textFormat);
					}
				}
				else if (textEffect != VisualEffect.None)
				{
					Rectangle shadowRectangle = layoutRectangle;
					shadowRectangle.Offset(-1, -1);
					graphics.DrawString(text, textFont, (TextEffect == VisualEffect.Emboss) ? Brushes.Black : Brushes.DarkGray, shadowRectangle, textFormat);
					shadowRectangle.Offset(2, 2);
					graphics.DrawString(text, textFont, (TextEffect == VisualEffect.Emboss) ? Brushes.DarkGray : Brushes.Black, shadowRectangle, textFormat);
				}
				graphics.DrawString(text, textFont, brush, layoutRectangle, textFormat);
			}
		}

		/// <summary>
		/// The first switch sets the vertical alignment and the second the horizontal one. Values
		/// not listed keep the StringFormat defaults.
		/// </summary>
		protected StringFormat ContentAlignmentToStringFormat(ContentAlignment align)
		{
			StringFormat stringFormat = new StringFormat();
			switch (align)
			{
			case ContentAlignment.TopLeft:
			case ContentAlignment.TopCenter:
			case ContentAlignment.TopRight:
				stringFormat.LineAlignment = StringAlignment.Near;
				break;
			case ContentAlignment.MiddleLeft:
			case ContentAlignment.MiddleCenter:
			case ContentAlignment.MiddleRight:
				stringFormat.LineAlignment = StringAlignment.Center;
				break;
			case ContentAlignment.BottomLeft:
			case ContentAlignment.BottomCenter:
			case ContentAlignment.BottomRight:
				stringFormat.LineAlignment = StringAlignment.Far;
				break;
			}
			switch (align)
			{
			case ContentAlignment.TopLeft:
			case ContentAlignment.MiddleLeft:
			case ContentAlignment.BottomLeft:
				stringFormat.Alignment = StringAlignment.Near;
				break;
			case ContentAlignment.TopCenter:
			case ContentAlignment.MiddleCenter:
			case ContentAlignment.BottomCenter:
				stringFormat.Alignment = StringAlignment.Center;
				break;
			case ContentAlignment.TopRight:
			case ContentAlignment.MiddleRight:
			case ContentAlignment.BottomRight:
				stringFormat.Alignment = StringAlignment.Far;
				break;
			}
			return stringFormat;
		}

		protected virtual void PaintImage(Graphics graphics)
		{
			if (graphics == null || Image == null || imageLayoutRectangle.IsEmpty)
			{
				return;
			}
			Rectangle rectangle = ContentAlignmentToImageBounds(Image.Size, ImageAlign, imageLayoutRectangle);
			// Draws the image at its own size, clipped to the computed rectangle.
			graphics.DrawImageUnscaledAndClipped(Image, rectangle);
		}

		/// <summary>
		/// Insets the layout by imageMargin, caps the image size to the inset area and places it by
		/// alignment. Example: a 0,0,200,50 layout gives an inset area of 8,8,184,34. A 32×32 image
		/// at MiddleLeft then lands at 8, 8+(34-32)/2 = 9, giving 8,9,32,32.
		/// </summary>
		protected Rectangle ContentAlignmentToImageBounds(Size imageSize, ContentAlignment align, Rectangle layoutRectangle)
		{
			Rectangle rectangle = layoutRectangle;
			rectangle.X += imageMargin.Left;
			rectangle.Y += imageMargin.Top;
			rectangle.Width -= imageMargin.Left + imageMargin.Right;
			rectangle.Height -= imageMargin.Top + imageMargin.Bottom;
			int width = Math.Min(imageSize.Width, rectangle.Width);
			int height = Math.Min(imageSize.Height, rectangle.Height);
			Rectangle result = new Rectangle(0, 0, width, height);
			switch (align)
			{
			case ContentAlignment.TopLeft:
			case ContentAlignment.TopCenter:
			case ContentAlignment.TopRight:
				result.Y = rectangle.Top;
				break;
			case ContentAlignment.MiddleLeft:
			case ContentAlignment.MiddleCenter:
			case ContentAlignment.MiddleRight:
				result.Y = rectangle.Top + (rectangle.Height - height) / 2;
				break;
			case ContentAlignment.BottomLeft:
			case ContentAlignment.BottomCenter:
			case ContentAlignment.BottomRight:
				result.Y = rectangle.Bottom - height;
				break;
			}
			switch (align)
			{
			case ContentAlignment.TopLeft:
			case ContentAlignment.MiddleLeft:
			case ContentAlignment.BottomLeft:
				result.X = rectangle.Left;
				break;
			case ContentAlignment.TopRight:
			case ContentAlignment.MiddleRight:
			case ContentAlignment.BottomRight:
				result.X = rectangle.Right - width;
				break;
			case ContentAlignment.TopCenter:
			case ContentAlignment.MiddleCenter:
			case ContentAlignment.BottomCenter:
				result.X = rectangle.Left + (rectangle.Width - width) / 2;
				break;
			}
			return result;
		}

		/// <summary>
		/// The target is the text rectangle scaled by TextFillingFactor and truncated. A 100×40
		/// rectangle with 0.8 by 0.65 gives 80×26. The cached font is replaced only when a positive
		/// size comes back.
		/// </summary>
		protected void CreateFont(Graphics graphics)
		{
			Size layoutSize = new Size((int)(textLayoutRectangle.Width * TextFillingFactor.Width), (int)(textLayoutRectangle.Height * TextFillingFactor.Height));
			if (layoutSize.IsEmpty)
			{
				return;
			}
			Font font = ((Font != null) ? Font : Control.DefaultFont);
			float fontSize = GetFontSize(graphics, font, Text, layoutSize);
			if (fontSize > 0f)
			{
				DisposeControlFont();
				myFont = new Font(font.FontFamily, fontSize, font.Style);
			}
		}

		/// <summary>
		/// Subscribers to CalculatingFontSize may supply NewFontSize. It is used only within
		/// minimumFontSize..maximumFontSize, and otherwise the size is computed by
		/// PainterBase.CalculateFontSize.
		/// </summary>
		protected virtual float GetFontSize(Graphics graphics, Font baseFont, string text, Size layoutSize)
		{
			if (graphics == null || baseFont == null || string.IsNullOrEmpty(text) || layoutSize.IsEmpty)
			{
				return 0f;
			}
			CalcualtingFontSizeEventArgs calcualtingFontSizeEventArgs = new CalcualtingFontSizeEventArgs(graphics, baseFont, text, layoutSize);
			OnCalculatingFontSize(this, calcualtingFontSizeEventArgs);
			if (calcualtingFontSizeEventArgs.NewFontSize >= minimumFontSize && calcualtingFontSizeEventArgs.NewFontSize <= maximumFontSize)
			{
				return calcualtingFontSizeEventArgs.NewFontSize;
			}
			return CalculateFontSize(graphics, baseFont, text, layoutSize);
		}

		public float CalculateFontSize(Graphics graphics, Font baseFont, string text, Size layoutSize)
		{
			return PainterBase.CalculateFontSize(graphics, baseFont, text, layoutSize, minimumFontSize, maximumFontSize);
		}

		/// <summary>
		/// Nulls the field after disposing, so repeated calls do nothing and the next paint
		/// rebuilds the font.
		/// </summary>
		protected void DisposeControlFont()
		{
			if (myFont != null)
			{
				myFont.Dispose();
				myFont = null;
			}
		}

		protected virtual void LayoutControl()
		{
			if (!Bounds.IsEmpty)
			{
				CalculateLayout(Bounds, Text, Image, TextImageRelation);
			}
		}

		/// <summary>
		/// Both rectangles take the whole layout rectangle. The finally block stores each and runs
		/// its change hook only when it differs, so an unchanged layout keeps the cached font.
		/// </summary>
		protected void CalculateLayout(Rectangle layoutRectangle, string text, Image image, TextImageRelation textImageRelation)
		{
			if (layoutRectangle.IsEmpty)
			{
				return;
			}
			Rectangle textRectangle = Rectangle.Empty;
			Rectangle imageRectangle = Rectangle.Empty;
			try
			{
				textRectangle = layoutRectangle;
				imageRectangle = layoutRectangle;
			}
			finally
			{
				if (textRectangle != textLayoutRectangle)
				{
					textLayoutRectangle = textRectangle;
					OnTextLayoutRectangleChanged();
				}
				if (imageRectangle != imageLayoutRectangle)
				{
					imageLayoutRectangle = imageRectangle;
					OnImageLayoutRectangleChanged();
				}
			}
		}

		protected virtual void OnTextLayoutRectangleChanged()
		{
			DisposeControlFont();
		}

		protected virtual void OnImageLayoutRectangleChanged()
		{
		}

		/// <summary>
		/// With no control attached, these defaults apply: no font, empty text (so PaintText draws
		/// nothing), MiddleCenter text, Overlay, no image and MiddleLeft image. Subclasses override
		/// them to read the control.
		/// </summary>
		protected virtual Font Font
		{
			get
			{
				if (AssociatedControl == null)
				{
					return null;
				}
				return AssociatedControl.Font;
			}
		}

		protected virtual string Text
		{
			get
			{
				if (AssociatedControl == null)
				{
					return "";
				}
				return AssociatedControl.Text;
			}
		}

		protected virtual ContentAlignment TextAlign
		{
			get
			{
				return ContentAlignment.MiddleCenter;
			}
		}

		protected virtual TextImageRelation TextImageRelation
		{
			get
			{
				return TextImageRelation.Overlay;
			}
		}

		protected virtual Image Image
		{
			get
			{
				return null;
			}
		}

		protected virtual ContentAlignment ImageAlign
		{
			get
			{
				return ContentAlignment.MiddleLeft;
			}
		}

		/// <summary>
		/// Only the first non-null assignment is kept; later assignments, including null, are
		/// ignored.
		/// </summary>
		public TControl AssociatedControl
		{
			get
			{
				return associatedControl;
			}
			set
			{
				if (associatedControl == null && value != null)
				{
					associatedControl = value;
					OnAssociatedControlChanged();
				}
			}
		}

		public bool FitTextToSize
		{
			get
			{
				return fitTextToSize;
			}
			set
			{
				if (fitTextToSize != value)
				{
					fitTextToSize = value;
					DisposeControlFont();
				}
			}
		}

		/// <summary>
		/// Fractions of the text rectangle's width and height that fitted text may fill; a change
		/// drops the cached font.
		/// </summary>
		public SizeF TextFillingFactor
		{
			get
			{
				return textFillingFactor;
			}
			set
			{
				if (textFillingFactor != value)
				{
					textFillingFactor = value;
					DisposeControlFont();
				}
			}
		}

		/// <summary>
		/// Unlike the fitting settings, a change neither drops the font nor repaints; it shows on
		/// the next paint.
		/// </summary>
		public VisualEffect TextEffect
		{
			get
			{
				return textEffect;
			}
			set
			{
				textEffect = value;
			}
		}

		public bool MouseDown { get; private set; }

		protected void OnCalculatingFontSize(object sender, CalcualtingFontSizeEventArgs e)
		{
			if (CalculatingFontSize != null)
			{
				CalculatingFontSize(sender, e);
			}
		}

		/// <summary>
		/// Limits both the accepted event answers and the computed fitted size.
		/// </summary>
		protected int minimumFontSize = 5;

		protected int maximumFontSize = 72;

		/// <summary>
		/// Inset on each side of the image area before the image is placed.
		/// </summary>
		protected Padding imageMargin = new Padding(8);

		protected Rectangle textLayoutRectangle = Rectangle.Empty;

		protected Rectangle imageLayoutRectangle = Rectangle.Empty;

		private TControl associatedControl = default(TControl);

		private bool fitTextToSize = true;

		private SizeF textFillingFactor = new SizeF(0.8f, 0.65f);

		private VisualEffect textEffect = VisualEffect.Emboss;

		public EventHandler<CalcualtingFontSizeEventArgs> CalculatingFontSize;
	}
}
