/*
 * A keyboard key button that never takes focus and answers its painter's request for a font size
 * when text is measured.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using SyreRex.CommonControls;

namespace SyreRex.Keyboard
{
    internal class KeyboardButton : SimpleButton
    {
        public KeyboardButton()
        {
            this.SetStyle(ControlStyles.Selectable, false);

            myPainter.CalculatingFontSize += new EventHandler<CalcualtingFontSizeEventArgs>(myPainter_CalculatingFontSize);
        }

        void myPainter_CalculatingFontSize(object sender, CalcualtingFontSizeEventArgs e)
        {
            e.NewFontSize = CalculateControlFontSize(e.Graphics, e.BaseFont, e.LayoutSize);
        }

        /// <summary>
        /// Returns 0 here; derived keys can override it to size their label for the given graphics,
        /// base font and layout size.
        /// </summary>
        protected virtual float CalculateControlFontSize(Graphics graphics, Font baseFont, Size layoutSize)
        {
            return 0;
        }

    }
}
