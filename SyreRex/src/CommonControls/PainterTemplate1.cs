/*
 * An abstract painter that owns one background painter of the type parameter and keeps it in step
 * with itself. Every property hook from PainterBase is overridden to call the base hook and then
 * copy the new value onto bkPainter. PaintBackground hands the whole background stage to
 * bkPainter's Paint. Only assignments are forwarded, so bkPainter starts with its own constructor
 * defaults, which need not match this painter's until each property is set.
 */
using System;
using System.Windows.Forms;

namespace SyreRex.CommonControls
{
    /// <summary>
    /// 一层背景的基础绘制器
    /// </summary>
    /// <typeparam name="TBackgroundPainter">背景绘制器类型</typeparam>
    public abstract class PainterTemplate1<TBackgroundPainter> : PainterBase
        where TBackgroundPainter : PainterBase , new()
    {
        /// <summary>
        /// Gives callers the owned background painter to set options that have no counterpart here.
        /// Any value later assigned through this painter's matching property overwrites what was
        /// set on it directly.
        /// </summary>
        public TBackgroundPainter BackgroundPainter { get { return bkPainter; } }

        protected override void OnOrientationChanged()
        {
            base.OnOrientationChanged();
            bkPainter.Orientation = this.Orientation;
        }

        protected override void OnPressedChanged()
        {
            base.OnPressedChanged();
            bkPainter.Pressed = this.Pressed;
        }

        protected override void OnBoundsChanged()
        {
            base.OnBoundsChanged();
            // Forwarding Bounds matters most: bkPainter's Paint clips and draws against its own
            // bounds, so without this copy it would keep Rectangle.Empty.
            bkPainter.Bounds = this.Bounds;
        }

        protected override void OnCornerRadiusChanged()
        {
            base.OnCornerRadiusChanged();
            bkPainter.CornerRadiuses = this.CornerRadiuses;
        }

        protected override void OnBorderWidthChanged()
        {
            base.OnBorderWidthChanged();
            bkPainter.BorderWidth = this.BorderWidth;
        }

        protected override void OnAlphaChanged()
        {
            base.OnAlphaChanged();
            bkPainter.Alpha = this.Alpha;
        }

        protected override void OnAlphaPressedChanged()
        {
            base.OnAlphaPressedChanged();
            bkPainter.AlphaPressed = this.AlphaPressed;
        }

        protected override void OnAlphaBorderChanged()
        {
            base.OnAlphaBorderChanged();
            bkPainter.AlphaBorder = AlphaBorder;
        }

        protected override void OnAlphaBorderPressedChanged()
        {
            base.OnAlphaBorderPressedChanged();
            bkPainter.AlphaBorderPressed = this.AlphaBorderPressed;
        }

        protected override void OnBackColorChanged()
        {
            base.OnBackColorChanged();
            bkPainter.BackColor = this.BackColor;
        }

        protected override void OnBackPressedColorChanged()
        {
            base.OnBackPressedColorChanged();
            bkPainter.BackPressedColor = this.BackPressedColor;
        }

        protected override void OnBackHightlightColorChanged()
        {
            base.OnBackHightlightColorChanged();
            bkPainter.BackBackColorHighlight = this.BackBackColorHighlight;
        }

        protected override void OnBorderColorChanged()
        {
            base.OnBorderColorChanged();
            bkPainter.BorderColor = BorderColor;
        }

        protected override void OnBorderPressedColorChanged()
        {
            base.OnBorderPressedColorChanged();
            bkPainter.BorderPressedColor = this.BorderPressedColor;
        }

        protected override void OnForeColorChanged()
        {
            base.OnForeColorChanged();
            bkPainter.ForeColor = this.ForeColor;
        }

        protected override void OnForePressedColorChanged()
        {
            base.OnForePressedColorChanged();
            bkPainter.ForePressedColor = ForePressedColor;
        }

        /// <summary>
        /// 子类如果需要，可以在此方法的开头或结尾下配置本类
        /// </summary>
        protected override void PaintBackground(System.Drawing.Graphics graphics)
        {
            if (graphics == null) 
                throw new ArgumentNullException();
            bkPainter.Paint(graphics);
        }

        /// <summary>
        /// Field initialisers run before the base constructor body, so bkPainter already exists
        /// when any hook above first fires.
        /// </summary>
        protected TBackgroundPainter bkPainter = new TBackgroundPainter();//背景绘制器
    }
}
