/*
 * Base for owner-drawn buttons built on BaseControl. It creates a TPainter, attaches it to the
 * button and turns on user painting over a transparent base background. Each paint hands the
 * Graphics to the painter, shown pressed while the mouse is down or while Checked holds. The
 * button keeps its own BackColor and BackPressedColor apart from the base color, while BorderColor
 * and BorderWidth live on the painter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SyreRex.CommonControls
{
	public class SimpleButtonTemplate<TPainter> : BaseControl where TPainter : SimpleButtonPainter, new()
	{
		/// <summary>
		/// Created at field initialization, so the painter exists before the constructor body
		/// attaches it.
		/// </summary>
		protected TPainter myPainter = Activator.CreateInstance<TPainter>();

		public SimpleButtonTemplate()
		{
			myPainter.AssociatedControl = this;
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.Opaque, false);
			base.BackColor = Color.Transparent;
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
		}

		protected override void OnPaint(PaintEventArgs pevent)
		{
			myPainter.Pressed = myPainter.MouseDown || Checked;
			myPainter.Paint(pevent.Graphics);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}

		/// <summary>
		/// Shifts the drawing origin by the button's position and has the parent paint its
		/// background and content into that area. For a button at (20,10), the graphics is
		/// translated by (-20,-10) and the clip rectangle is 20,10,Width,Height in parent
		/// coordinates. Without a Graphics or a parent it throws ArgumentNullException.
		/// </summary>
		protected void PaintTransparentBackground(Graphics graphics)
		{
			if (graphics == null || Parent == null)
			{
				throw new ArgumentNullException();
			}
			graphics.TranslateTransform(-Left, -Top);
			Rectangle clipRectangle = new Rectangle(Location, Size);
			PaintEventArgs paintEventArgs = new PaintEventArgs(graphics, clipRectangle);
			InvokePaintBackground(Parent, paintEventArgs);
			InvokePaint(Parent, paintEventArgs);
		}

		[Browsable(true)]
		[DefaultValue(typeof(Color), "WhiteSmoke")]
		[Category("Appearance")]
		public Color BackColor
		{
			get
			{
				return backColor;
			}
			set
			{
				backColor = value;
				OnBackColorChanged(EventArgs.Empty);
				Invalidate();
			}
		}

		[DefaultValue(typeof(Color), "DarkSlateGray")]
		[Browsable(true)]
		[Category("Appearance")]
		public Color BackPressedColor
		{
			get
			{
				return backPressedColor;
			}
			set
			{
				backPressedColor = value;
				// Raises BackColorChanged because the painter's handler for that event re-reads
				// both colors.
				OnBackColorChanged(EventArgs.Empty);
				Invalidate();
			}
		}

		[Browsable(true)]
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "White")]
		public Color BorderColor
		{
			get
			{
				return myPainter.BorderColor;
			}
			set
			{
				// Repaints only on a real change.
				if (myPainter.BorderColor != value)
				{
					myPainter.BorderColor = value;
					Invalidate();
				}
			}
		}

		[DefaultValue(1f)]
		[Category("Appearance")]
		[Browsable(true)]
		public float BorderWidth
		{
			get
			{
				return myPainter.BorderWidth;
			}
			set
			{
				if (myPainter.BorderWidth != value)
				{
					myPainter.BorderWidth = value;
					Invalidate();
				}
			}
		}

		private Color backColor = Color.WhiteSmoke;

		private Color backPressedColor = Color.DarkSlateGray;
	}
}
