using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SyreRex.CommonControls
{
    /// <summary>
    /// Base class for back/frore combination for scroll thumb painter;
    /// </summary>
    /// <typeparam name="Tb">Template based plate/background painter</typeparam>
    /// <typeparam name="Tf">Template based foreground painter</typeparam>
    public class ScrollBarThumbPainter<Tb, Tf> : PainterTemplate2<Tb, Tf> where Tb : PainterBase, new()
                                                                    where Tf : PainterBase, new()
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ScrollBarThumbPainter()
            : base()
        {
        }
    }

    /// <summary>
    /// 3D scroll bar thumb painter.
    /// </summary>
    public class ScrollBarThumbPainter3D : ScrollBarThumbPainter<Painter3DBackground, ScrollbarThumbGripPainter>
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ScrollBarThumbPainter3D()
        {
            // A 4 pixel radius on all four corners rounds the thumb.
            CornerRadiuses = new Padding(4);
        }

        /// <summary>
        /// OnBackColorChanged
        /// </summary>
        protected override void OnBackColorChanged()
        {
            base.OnBackColorChanged();
            // The grip is derived from the back colour at brightness 0.5, so grip colours set
            // before the back colour are overwritten when it changes.
            ForeColor = ColorSpaceConverter.HsbToRgb(BackColor.GetHue(), BackColor.GetSaturation(), 0.5f);
            // The pressed grip is 65% of the back colour's brightness, e.g. brightness 0.8 gives
            // 0.52, so it darkens with the thumb.
            ForePressedColor = ColorSpaceConverter.HsbToRgb(BackColor.GetHue(), BackColor.GetSaturation(), 0.65f * BackColor.GetBrightness());
        }
    }

    /// <summary>
    /// Flat scroll thumb painter
    /// </summary>
    public class ScrollBarThumbPainterFlat : ScrollBarThumbPainter<PainterGradientBackground, ScrollbarThumbGripPainter>
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ScrollBarThumbPainterFlat()
        {
            // Same corner rounding as the 3D thumb, with a thin half-pixel border.
            CornerRadiuses = new Padding(4);
            BorderWidth = 0.5f;
        }
    }
}
