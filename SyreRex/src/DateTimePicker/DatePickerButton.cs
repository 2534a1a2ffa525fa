namespace SyreRex.DateTimePicker
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using CommonControls;

    /// <summary>
    /// This is the button used for adjusting date in the datepicker control.
    /// </summary>
    class DatePickerButton : SimpleButton
    {
        public DatePickerButton()
        {
            // Not selectable, so clicking the button does not move focus away from the picker's
            // other controls.
            SetStyle(ControlStyles.Selectable, false);
        } 
    }

    public class ArrowButtonPainter : SimpleButtonPainter
    {
        float triangleWidthFactor = 0.58f;
        Color arrowOuterColor = Color.SlateGray;
        Color arrowInnerColor = Color.WhiteSmoke;

        public ArrowDirection ArrowDirection { get; set; }
    
        /// <summary>
        /// Paint the triangle at the center of the bounds.
        /// </summary>
        protected override void PaintText(Graphics graphics)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException();
            }
            Rectangle bounds = Bounds;

            // The arrow is a square sized from the shorter side of the bounds, rounded up; for 20
            // by 30 bounds that gives ceil(20 * 0.58) = 12.
            int triangleWidth = (int)Math.Ceiling(Math.Min(bounds.Width, bounds.Height) * triangleWidthFactor);
            // Centers the square in both axes; integer division drops an odd leftover pixel.
            Rectangle triangleBounds = new Rectangle(bounds.Left + (bounds.Width - triangleWidth) / 2, bounds.Top + (bounds.Height - triangleWidth) / 2,
                triangleWidth, triangleWidth);
            PainterBase.DrawTriangle(graphics, triangleBounds, ArrowDirection, 255, arrowOuterColor, arrowInnerColor);
        }

        /// <summary>
        /// Left empty so no layout work runs for this painter.
        /// </summary>
        protected override void LayoutControl()
        {
        }
    }

    /// <summary>
    /// This is the button used for adjusting date in the datepicker control.
    /// </summary>
    class DatePickerButtonYearMonth : SimpleButtonTemplate<ArrowButtonPainter>
    {
        /// <summary>
        /// Passes straight through to the painter, which reads it when drawing the triangle.
        /// </summary>
        public ArrowDirection ArrowDirection
        {
            get { return myPainter.ArrowDirection; }
            set { myPainter.ArrowDirection = value; }
        }

        public DatePickerButtonYearMonth()
        {
            // Same as DatePickerButton: clicks must not take focus.
            SetStyle(ControlStyles.Selectable, false);
        }
    }
}
