/*
 * Ties painting to BaseControl-based labels. LabelPainter reads the image and its text and image
 * alignment from the attached control, falling back to the template defaults when none is
 * attached. LabelControl lets fitted text fill 95% of the label's width and height.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SyreRex.CommonControls
{
	public class LabelPainter<TBackgroundPainter> : ControlPainterTemplate<TBackgroundPainter, BaseControl> where TBackgroundPainter : PainterBase, new()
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
	}

	public class LabelControl : LabelTemplate<PainterSolidBackground>
	{
		public LabelControl()
		{
			myPainter.TextFillingFactor = new SizeF(0.95f, 0.95f);
		}
	}
}
