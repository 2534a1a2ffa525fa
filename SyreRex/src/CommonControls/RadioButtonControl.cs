/*
 * A radio button drawn as a push button by a ButtonPainter bound to it in the constructor, with
 * owner drawing over a transparent base background. When painting, the button shows pressed while
 * the mouse is held down or while it is checked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SyreRex.CommonControls
{
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(Button))]
	public class RadioButtonControl : RadioButton
	{
		protected ButtonPainter myPainter = new ButtonPainter();

		public RadioButtonControl()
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

		[Category("Appearance")]
		[Browsable(true)]
		[DefaultValue(typeof(Color), "WhiteSmoke")]
		public Color BackColor
		{
			get
			{
				return backColor;
			}
			// Kept apart from the transparent base color. BackColorChanged is raised so the
			// painter picks up the new value before the control redraws.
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
