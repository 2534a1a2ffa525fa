/*
 * Paints a glass-style background. When the current alpha is fully opaque, it layers a glass base
 * color, the back color and a highlight; otherwise it draws a translucent gradient instead. The
 * border is a double rounded border in the back and highlight colors. Pressed selects the pressed
 * back color and the pressed alphas in both the background and the border.
 */
using System;
using System.Drawing;

namespace SyreRex.CommonControls
{
    public class PainterGlassBackground : PainterBase
    {
        #region Fields
        /// <summary>
        /// Fixed alphas for the glass base and highlight layers; pressing raises the base alpha
        /// from 127 to 204 and lowers the highlight alpha from 150 to 60.
        /// </summary>
        private byte alphaGlassBase = 127;
        private byte alphaGlassBasePressed = 204;
        private byte alphaHighlight = 150;
        private byte alphaHightlightPress = 60;
        #endregion //Fields

        #region Properties

        /// <summary>
        /// Color to be used for topmost painting in the glass effect painter, represents color of measured object
        /// </summary>
        public Color BackGlassBackColorBaseline { get; set; }
        #endregion //Properties

        #region Methods

        #region Constructor
        public PainterGlassBackground()
            : base()
        {
            this.BackGlassBackColorBaseline = Color.CornflowerBlue;
        }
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
            Color backgroundColor = this.Pressed ? this.BackPressedColor : this.BackColor;
            Color colorHighlight = this.BackBackColorHighlight;
            Color colorGlassBase = BackGlassBackColorBaseline;
            byte alphaBackground = Pressed ? this.AlphaPressed : this.Alpha;
            byte colorAlphaGlassBase = Pressed ? alphaGlassBasePressed : alphaGlassBase;
            byte colorAlphaHighlight = Pressed ? alphaHightlightPress : alphaHighlight;
            // Only a fully opaque Alpha or AlphaPressed gives the layered glass look. Any lower
            // value, such as 200, paints a gradient from the back color to the highlight color at
            // that alpha, and the glass base color and the fixed alphas go unused.
            if (alphaBackground == 255)
            {
                //100% opacity
                PaintGlassStyleBackground(graphics,
                    Bounds,
                    CornerRadiuses,
                    colorGlassBase,
                    backgroundColor,
                    colorHighlight,
                    this.Orientation,
                    colorAlphaGlassBase, colorAlphaHighlight);
            }
            else
            {
                PaintGradientBackground(graphics, Bounds, this.CornerRadiuses, backgroundColor,
                    colorHighlight, alphaBackground, this.Orientation);
            }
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
            Color backColor = this.Pressed ? this.BackPressedColor : this.BackColor;
            Color highlightColor = this.BackBackColorHighlight;
            byte alpha = Pressed ? this.AlphaPressed : this.Alpha;
            // The border reuses the background's back and highlight colors and alpha rather than
            // BorderColor.
            DrawDoubleRoundCorneredBorders(graphics,
                this.Bounds,
                this.CornerRadiuses,
                backColor,
                highlightColor,
                alpha,
                this.BorderWidth);
        }
        #endregion //Overridden Painter Methods

        #endregion //Methods
    }
}
