/*
 * Combines a background painter and a foreground painter, each created through its parameterless
 * constructor when this object is built. Every change handler runs the base handler first and then
 * copies the new value into the child painters. Painting delegates PaintBackground and
 * PaintForeground to the children. Values set on this object reach the children only through these
 * handlers.
 */
using System;
using System.Drawing;

namespace SyreRex.CommonControls
{
    public abstract class PainterTemplate2<TBackgroundPainter, TForegroundPainter> : PainterBase
        where TBackgroundPainter : PainterBase, new()
        where TForegroundPainter : PainterBase, new()
    {
        #region Fields
        /// <summary>
        /// Each instance owns its pair of children, exposed through the read-only properties below,
        /// so callers can also configure the children directly.
        /// </summary>
        protected TBackgroundPainter bkPainter = new TBackgroundPainter();
        protected TForegroundPainter fgPainter = new TForegroundPainter();
        #endregion //Fields

        #region Properties
        public TBackgroundPainter BackgroundPainter { get { return bkPainter; } }
        public TForegroundPainter ForegroundPainter { get { return fgPainter; } }
        #endregion //Properties
        #region Methods

        #region Constructor

        protected PainterTemplate2() : base() { }

        #endregion //Constructor

        #region Event Handlers

        protected override void OnOrientationChanged()
        {
            base.OnOrientationChanged();
            this.bkPainter.Orientation = this.Orientation;
            fgPainter.Orientation = this.Orientation;
        }

        protected override void OnPressedChanged()
        {
            base.OnPressedChanged();
            this.bkPainter.Pressed = this.Pressed;
            this.fgPainter.Pressed = this.Pressed;
        }

        protected override void OnBoundsChanged()
        {
            base.OnBoundsChanged();

            bkPainter.Bounds = this.Bounds;
            fgPainter.Bounds = this.Bounds;
        }

        protected override void OnCornerRadiusChanged()
        {
            base.OnCornerRadiusChanged();
            this.bkPainter.CornerRadiuses = this.CornerRadiuses;
            this.fgPainter.CornerRadiuses = this.CornerRadiuses;
        }

        /// <summary>
        /// Border width, border alphas, back colors and border colors are passed to the background
        /// painter only; the foreground painter keeps its own values for these.
        /// </summary>
        protected override void OnBorderWidthChanged()
        {
            base.OnBorderWidthChanged();
            this.bkPainter.BorderWidth = this.BorderWidth;
        }

        protected override void OnAlphaChanged()
        {
            base.OnAlphaChanged();
            this.bkPainter.Alpha = this.Alpha;
            this.fgPainter.Alpha = this.Alpha;
        }

        protected override void OnAlphaPressedChanged()
        {
            base.OnAlphaPressedChanged();
            this.bkPainter.AlphaPressed = this.AlphaPressed;
            this.fgPainter.AlphaPressed = this.AlphaPressed;
        }

        protected override void OnAlphaBorderChanged()
        {
            base.OnAlphaBorderChanged();
            this.bkPainter.AlphaBorder = this.AlphaBorder;
        }

        protected override void OnAlphaBorderPressedChanged()
        {
            base.OnAlphaBorderPressedChanged();
            this.bkPainter.AlphaBorderPressed = this.AlphaBorderPressed;
        }

        protected override void OnBackColorChanged()
        {
            base.OnBackColorChanged();
            this.bkPainter.BackColor = this.BackColor;
        }

        protected override void OnBackPressedColorChanged()
        {
            base.OnBackPressedColorChanged();
            this.bkPainter.BackPressedColor = this.BackPressedColor;
        }

        protected override void OnBackHightlightColorChanged()
        {
            base.OnBackHightlightColorChanged();
            this.bkPainter.BackBackColorHighlight = this.BackBackColorHighlight;
        }

        protected override void OnBorderColorChanged()
        {
            base.OnBorderColorChanged();
            this.bkPainter.BorderColor = this.BorderColor;
        }

        protected override void OnBorderPressedColorChanged()
        {
            base.OnBorderPressedColorChanged();
            this.bkPainter.BorderPressedColor = this.BorderPressedColor;
        }

        /// <summary>
        /// ForeColor becomes the foreground painter's BackColor, so a foreground painter that fills
        /// its background paints in this object's fore color. The background painter keeps the
        /// value as its ForeColor.
        /// </summary>
        protected override void OnForeColorChanged()
        {
            base.OnForeColorChanged();
            this.bkPainter.ForeColor = this.ForeColor;
            this.fgPainter.BackColor = this.ForeColor;
        }

        /// <summary>
        /// The pressed state uses the same mapping: ForePressedColor becomes the foreground
        /// painter's BackPressedColor.
        /// </summary>
        protected override void OnForePressedColorChanged()
        {
            base.OnForePressedColorChanged();
            this.bkPainter.ForePressedColor = this.ForePressedColor;
            this.fgPainter.BackPressedColor = this.ForePressedColor;
        }



        #endregion //Event Handlers

        #region Override Methods

        /// <summary>
        /// Drawing is handed to the background painter's Paint, which works from the child's own
        /// Bounds and colors as last pushed by the handlers above.
        /// </summary>
        protected override void PaintBackground(Graphics graphics)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException();
            }
            this.bkPainter.Paint(graphics);
        }

        protected override void PaintForeground(Graphics graphics)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException();
            }
            this.fgPainter.Paint(graphics);
        }

        #endregion //Overriden Methods

        #endregion //Methods
    }
}
