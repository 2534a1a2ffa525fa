/*
 * Button painters on a 3D background. ControlPainter3DBackground exposes the background painter's
 * corner radius and flat look, defaults to radius 4 and a 0.8 by 0.5 text filling factor, and
 * refreshes the control when the flat look or border color changes. SimpleButtonPainter reads the
 * image and alignments from its BaseControl. It keeps the flat look on exactly while the control
 * is disabled, set on attach and on every enabled change.
 */
using System;
using System.Drawing;

namespace SyreRex.CommonControls
{
	public class ControlPainter3DBackground<TControl> : ControlPainterTemplate<Painter3DBackground, TControl> where TControl : System.Windows.Forms.Control
	{
		public int CornerRadius
		{
			get
			{
				// Padding.All is -1 when the four radii differ, so the getter then reports 0.
				return Math.Max(0, bkPainter.CornerRadiuses.All);
			}
			set
			{
				// Applies one radius to all four corners.
				bkPainter.CornerRadiuses = new System.Windows.Forms.Padding(value);
			}
		}

		public bool FlatLook
		{
			get
			{
				return bkPainter.FlatLook;
			}
			set
			{
				if (bkPainter.FlatLook != value)
				{
					bkPainter.FlatLook = value;
					// Refresh repaints at once, so a change shows even before the next paint
					// request.
					if (AssociatedControl != null)
					{
						AssociatedControl.Refresh();
					}
				}
			}
		}

		public ControlPainter3DBackground()
		{
			CornerRadius = 4;
			TextFillingFactor = new SizeF(0.8f, 0.5f);
		}

		protected override void UpdatePainterBounds()
		{
			base.UpdatePainterBounds();
		}

		protected override void OnBorderColorChanged()
		{
			base.OnBorderColorChanged();
			if (AssociatedControl != null)
			{
				AssociatedControl.Refresh();
			}
		}
	}

	public class SimpleButtonPainter : ControlPainter3DBackground<BaseControl>
	{
		protected override Image Image
		{
			get
			{
				if (AssociatedControl == null)
				{
					return null;
				}
				return AssociatedControl.Image;
			}
		}

		protected override ContentAlignment TextAlign
		{
			get
			{
				if (AssociatedControl == null)
				{
					return base.TextAlign;
				}
				return AssociatedControl.TextAlign;
			}
		}

		protected override ContentAlignment ImageAlign
		{
			get
			{
				if (AssociatedControl == null)
				{
					return base.ImageAlign;
				}
				return AssociatedControl.ImageAlign;
			}
		}

		protected override void OnAssociatedControlChanged()
		{
			base.OnAssociatedControlChanged();
			// Attaching happens once, so later enabled changes arrive through
			// ControlEnabledChanged.
			if (AssociatedControl != null)
			{
				FlatLook = !AssociatedControl.Enabled;
			}
		}

		protected override void ControlEnabledChanged()
		{
			base.ControlEnabledChanged();
			FlatLook = !AssociatedControl.Enabled;
		}
	}
}
