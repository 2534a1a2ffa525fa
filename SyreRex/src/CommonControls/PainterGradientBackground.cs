/*
 * Fills the rounded bounds with a gradient from the normal or pressed back color to the highlight
 * color along Orientation, then draws a one-color rounded border. The fill and the border each
 * take their own normal or pressed alpha.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SyreRex.CommonControls
{
    /// <summary>
    /// Providing gradient background and simple border color fill
    /// </summary>
    public class PainterGradientBackground : PainterBase
    {
        #region Methods

        #region Constructor

        public PainterGradientBackground() { }

        #endregion //Constructor

        #region Overridden Painter Methods

        protected override void PaintBackground(Graphics graphics)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException();
            }
            if (this.Bounds.IsEmpty)
            {
                return;
            }
            Color color = this.Pressed ? this.BackPressedColor : this.BackColor;
            Color colorHighlight = this.BackBackColorHighlight;
            byte alpha = Pressed ? this.AlphaPressed : this.Alpha;
            // Color and alpha switch with Pressed, while the highlight color stays the same in
            // both states.
            PainterBase.FillRoundCorneredRectangleFlipXY(graphics, Bounds, this.CornerRadiuses, this.Orientation,
                color, colorHighlight, alpha);
        }

        protected override void DrawBorder(Graphics graphics)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException();
            }
            if (this.Bounds.IsEmpty)
            {
                return;
            }
            // The border takes its color and alpha from the border-specific properties, kept
            // separate from the fill's.
            Color color = this.Pressed ? this.BorderPressedColor : this.BorderColor;
            byte alpha = Pressed ? this.AlphaBorderPressed : this.AlphaBorder;
            PainterBase.DrawBorderRoundCorneredRectangle(graphics, Bounds, this.CornerRadiuses,
                color, alpha, this.BorderWidth);
        }
        #endregion //Overridden Painter Methods

        #endregion //Methods
    }
}
