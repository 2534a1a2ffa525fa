/*
 * A check box drawn as a push button by a ButtonPainter. The constructor binds the painter to this
 * control and turns on owner drawing over a transparent base background. Each paint shows the
 * button pressed while the mouse is held down or while it is checked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SyreRex.CommonControls
{
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(Button))]
	public class CheckBoxControl : CheckBox
	{
		protected ButtonPainter myPainter = new ButtonPainter();

		public CheckBoxControl()
		{
			myPainter.AssociatedControl = this;
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.Opaque, false);
			base.BackColor = Color.Transparent;
			Appearance = Appearance.Button;
		}

		protected override void OnPaint(PaintEventArgs pevent)
		{
			myPainter.Pressed = myPainter.MouseDown || Checked;
			myPainter.Paint(pevent.Graphics);
		}

		[Browsable(true)]
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "WhiteSmoke")]
		public Color BackColor
		{
			get
			{
				return backColor;
			}
			// Hides the inherited BackColor so the transparent base color set in the constructor
			// stays apart. Raising BackColorChanged lets the painter re-read the color before the
			// repaint.
			set
			{
				backColor = value;
				OnBackColorChanged(EventArgs.Empty);
				Invalidate();
			}
		}

		private Color backColor = Color.WhiteSmoke;
	}
}
