/*
 * A centered button whose vertical text filling factor follows its text: 80% of the height when
 * the text holds a line feed, 45% for a single line, with the horizontal factor kept. A click also
 * moves focus to the button when it can take focus.
 */
using System;
using System.Drawing;

namespace SyreRex.CommonControls
{
	public class SimpleButton : SimpleButtonTemplate<SimpleButtonPainter>
	{
		public SimpleButton()
		{
			TextAlign = ContentAlignment.MiddleCenter;
		}

		protected override void OnTextChanged(EventArgs e)
		{
			// Set before base handling, so the repaint triggered there already uses the new
			// factor.
			SetTextFillingFactor();
			base.OnTextChanged(e);
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			if (CanSelect)
			{
				Focus();
			}
		}

		private void SetTextFillingFactor()
		{
			// Empty text leaves the previous factor in place.
			if (string.IsNullOrEmpty(Text))
			{
				return;
			}
			float verticalFillingFactor = 0f;
			if (Text.Contains("\n"))
			{
				verticalFillingFactor = multipleLineFillingFactorV;
			}
			else
			{
				verticalFillingFactor = singleLineFillingFactorV;
			}
			myPainter.TextFillingFactor = new SizeF(myPainter.TextFillingFactor.Width, verticalFillingFactor);
		}

		protected float singleLineFillingFactorV = 0.45f;

		protected float multipleLineFillingFactorV = 0.8f;
	}
}
