/*
 * Fills the whole bounds rectangle with the normal or pressed back color, ignoring corner radii,
 * and then draws an optional border chosen by BorderStyle.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SyreRex.CommonControls
{
    /// <summary>
    /// Provides painting for solid colored background
    /// </summary>
    public class PainterSolidBackground : PainterBase
    {
        #region Properties

        public BorderStyle BorderStyle { get; set; }

        #endregion //Properties

        #region Methods

        #region Constructor

        public PainterSolidBackground() { BorderStyle = BorderStyle.None; }

        #endregion //Constructor

        #region Overridden Painter Methods

        protected override void PaintBackground(Graphics graphics)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException();
            }
            if (Bounds.IsEmpty)
            {
                return;
            }
            Color color = Pressed ? BackPressedColor : BackColor;
            // The brush is disposed in finally so it is released even if FillRectangle throws.
            Brush brush = new SolidBrush(color);
            try
            {
                graphics.FillRectangle(brush, Bounds);
            }
            finally
            {
                if (brush != null)
                {
                    brush.Dispose();
                }
            }
        }

        protected override void DrawBorder(Graphics graphics)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException();
            }
            if (Bounds.IsEmpty)
            {
                return;
            }
            // None is the default set in the constructor, so by default no border is drawn. Only
            // Fixed3D draws one here, a sunken outer 3D edge around Bounds; other styles leave the
            // border undrawn.
            if (BorderStyle == BorderStyle.None)
            {
                return;
            }
            if (BorderStyle == BorderStyle.Fixed3D)
            {
                ControlPaint.DrawBorder3D(graphics, Bounds, Border3DStyle.SunkenOuter);
                return;
            }
        }

        #endregion //Overridden Painter Methods

        #endregion //Methods
    }
}
