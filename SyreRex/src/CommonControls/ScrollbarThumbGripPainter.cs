/*
 * Paints the ridged grip on a scroll bar thumb: four short strokes, centered in the painter's
 * bounds. Each stroke is three one-pixel lines side by side: a fixed highlight, the painter's back
 * color, and a fixed shadow. In horizontal orientation the strokes run across and stack downward,
 * and the vertical case is the mirror image. Nothing is drawn when the bounds are empty or too
 * small to hold the whole group.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyreRex.CommonControls
{
    /// <summary>
    /// The grip painter for scroll bar thumb.
    /// </summary>
    public class ScrollbarThumbGripPainter : PainterBase
    {
        /// <summary>
        /// The highlight and shadow colors are fixed; only the middle line follows the painter's
        /// state colors.
        /// </summary>
        private Color gripHightlightColor = Color.WhiteSmoke;
        private Color gripShadowColor = Color.DimGray;

        /// <summary>
        /// The fraction of the thumb's long side that each stroke spans.
        /// </summary>
        private const float gripWidth = 0.5f;
        private const int gripStrokePixels = 1;
        private const int gripShadowPixels = 1;
        private const int gripStrokePitch = 2;
        private const int gripStrokeCount = 4;

        /// <summary>
        /// Paint the element.
        /// </summary>
        /// <param name="graphics"></param>
        public override void Paint(Graphics graphics)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException();
            }

            Rectangle backBound = Bounds;
            if (backBound.IsEmpty)
            {
                return;
            }

            // In the pressed state both the middle line color and the alpha switch to their
            // pressed values. The highlight and shadow lines share the same alpha.
            Color fore = (Pressed) ? BackPressedColor : BackColor;
            byte alpha = (Pressed) ? AlphaPressed : Alpha;

            // Strokes start 5 pixels apart, so with four strokes the group spans 5*4-2 = 18
            // pixels: starts at 0, 5, 10 and 15, and the last three-pixel stroke ends at 17.
            int strokeGroupPitch = 5;
            int length = strokeGroupPitch * gripStrokeCount - gripStrokePitch;

            int suggestedWidth, lineStartX, lineStartY;
            /* drawing horinzontal grip */
            if (Orientation == Orientation.Horizontal)
            {
                // A horizontal thumb shorter than 18 pixels gets no grip at all.
                if (length > backBound.Height)
                {
                    return;
                }

                // For example, with bounds at (0,0) of size 40x30, the strokes are 20 pixels long,
                // start at x=10, and the group starts at y = (30-18)/2 = 6.
                suggestedWidth = (int)(backBound.Width * gripWidth);
                lineStartX = backBound.Left + (backBound.Width - suggestedWidth) / 2;
                lineStartY = backBound.Top + (backBound.Height - length) / 2;

                PainterBase.DrawParalelLines(graphics, new Point(lineStartX, lineStartY), new Point(lineStartX + suggestedWidth, lineStartY), 0, strokeGroupPitch, gripHightlightColor, alpha, gripStrokePixels, gripStrokeCount);
                // Each +1 moves the next pass down by one pixel, which stacks highlight, back
                // color and shadow into one three-pixel ridge per stroke.
                lineStartY += 1;
                PainterBase.DrawParalelLines(graphics, new Point(lineStartX, lineStartY), new Point(lineStartX + suggestedWidth, lineStartY), 0, strokeGroupPitch, fore, alpha, gripStrokePixels, gripStrokeCount);
                lineStartY += 1;
                PainterBase.DrawParalelLines(graphics, new Point(lineStartX, lineStartY), new Point(lineStartX + suggestedWidth, lineStartY), 0, strokeGroupPitch, gripShadowColor, alpha, gripStrokePixels, gripStrokeCount);
            }
            /* drawing vertical grip */
            else
            {
                if (length > backBound.Width)
                {
                    return;
                }

                // Here the stroke length comes from the height and the 18-pixel group is centered
                // across the width.
                suggestedWidth = (int)(backBound.Height * gripWidth);
                lineStartX = backBound.Left + (backBound.Width - length) / 2;
                lineStartY = backBound.Top + (backBound.Height - suggestedWidth) / 2;

                PainterBase.DrawParalelLines(graphics, new Point(lineStartX, lineStartY), new Point(lineStartX, lineStartY + suggestedWidth), strokeGroupPitch, 0, gripHightlightColor, alpha, gripStrokePixels, gripStrokeCount);
                // Each +1 moves the next pass one pixel to the right, giving the same highlight,
                // color, shadow order from left to right.
                lineStartX += 1;
                PainterBase.DrawParalelLines(graphics, new Point(lineStartX, lineStartY), new Point(lineStartX, lineStartY + suggestedWidth), strokeGroupPitch, 0, fore, alpha, gripStrokePixels, gripStrokeCount);
                lineStartX += 1;
                PainterBase.DrawParalelLines(graphics, new Point(lineStartX, lineStartY), new Point(lineStartX, lineStartY + suggestedWidth), strokeGroupPitch, 0, gripShadowColor, alpha, gripStrokePixels, gripStrokeCount);
            }
        }
    }
}
