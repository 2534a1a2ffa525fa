using System;
using System.Drawing;

namespace SyreRex.CommonControls
{
    /// <summary>
    /// The handler reads the graphics, font, text and layout size, which are fixed at construction,
    /// and writes NewFontSize back.
    /// </summary>
    public class CalcualtingFontSizeEventArgs : EventArgs
    {

        #region Properties

        /// <summary>
        /// Used to measure the layout which about to be drawn, do not otherwise use.
        /// </summary>
        public Graphics Graphics { get; private set; }

        /// <summary>
        /// Base font to be scaled
        /// </summary>
        public Font BaseFont { get; private set; }

        /// <summary>
        /// Text to measure
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Size of the layout
        /// </summary>
        public Size LayoutSize { get; private set; }

        /// <summary>
        /// Newly calculated font's size - to be set - Must be in range betwen 0.1 and 100
        /// </summary>
        public float NewFontSize { get; set; }

        #endregion //Properties

        #region Methods

        #region Constructor

        /// <summary>
        /// Arguments are stored as given, without null checks. NewFontSize stays 0 unless a handler
        /// sets it.
        /// </summary>
        public CalcualtingFontSizeEventArgs(Graphics graphics, Font baseFont, string text, Size layoutSize)
            : base()
        {
            this.Graphics = graphics;
            this.BaseFont = baseFont;
            this.Text = text;
            this.LayoutSize = layoutSize;
        }

        #endregion //Constructor

        #endregion //Methods
    }
}
